namespace ValdeLia.Dialogs
{
    /// <summary>
    /// 模态提示，确定时返回 true
    /// </summary>
    public static class DlgMessage
    {
        /// <param name="okText">空时为"确定"</param>
        /// <param name="isShowCancel">false 时没有取消按钮</param>
        public static bool OkCancel(string msg, string title, string okText = "", bool isShowCancel = true)
        {
            return DlgMessageEx.OkCancel(msg, title, false, false, okText, isShowCancel ? "取消" : "", true, !isShowCancel);
        }
    }
}
