using System.Windows;
using ValdeLia.Enums;

namespace ValdeLia.Dialog
{
    /// <summary>
    /// 非会员提示弹窗的按钮：继续试用或购买时返回 true，关闭时返回 false
    /// </summary>
    public class DlgNonmemberTipsBase : Window
    {
        protected void BtnContinue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        protected void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            Utility.SoftUtility.SoftUtility.ActionPublisher.OnUserAction(UserActionsEnum.购买VIP);
            DialogResult = true;
        }
    }
}
