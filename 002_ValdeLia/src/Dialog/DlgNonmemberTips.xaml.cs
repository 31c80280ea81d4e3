using System.Windows;
using ValdeLia.Enums;

namespace ValdeLia.Dialog
{
    public class DlgNonmemberTipsViewModel
    {
        public int TrialTimes { get; set; }
        public int RemainingTrialTimes { get; set; }
        public string PurchaseTips { get; set; }
    }

    /// <summary>
    /// 非会员试用提示：继续或购买时返回 true，关闭时返回 false
    /// </summary>
    public partial class DlgNonmemberTips : Window
    {
        public DlgNonmemberTips(DlgNonmemberTipsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void BtnContinue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            Utility.SoftUtility.SoftUtility.ActionPublisher.OnUserAction(UserActionsEnum.购买VIP);
            DialogResult = true;
        }
    }
}
