namespace ValdeLia.Enums
{
    /// <summary>
    /// 用户操作，由宿主程序处理
    /// </summary>
    public enum UserActionsEnum
    {
        购买VIP,
    }
}
