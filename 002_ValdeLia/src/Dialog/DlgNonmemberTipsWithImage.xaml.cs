using System.Windows;
using System.Windows.Media;
using ValdeLia.Enums;

namespace ValdeLia.Dialog
{
    public class DlgNonmemberTipsWithImageViewModel
    {
        public string VipImageTips { get; set; }
        public string TrialImageTips { get; set; }
        public string CancelButtonText { get; set; }
        public string TrialTipsBeforeBuyMembership { get; set; }
        public ImageSource TrialImage { get; set; }
        public ImageSource VipImage { get; set; }
    }

    /// <summary>
    /// 非会员试用提示(试用与会员效果图)：继续试用或购买时返回 true，关闭时返回 false
    /// </summary>
    public partial class DlgNonmemberTipsWithImage : Window
    {
        public DlgNonmemberTipsWithImage(DlgNonmemberTipsWithImageViewModel viewModel)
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
