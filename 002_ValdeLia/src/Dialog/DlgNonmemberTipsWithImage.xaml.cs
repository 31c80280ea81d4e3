using System.Windows.Media;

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
    /// 非会员试用提示(试用与会员效果图)
    /// </summary>
    public partial class DlgNonmemberTipsWithImage : DlgNonmemberTipsBase
    {
        public DlgNonmemberTipsWithImage(DlgNonmemberTipsWithImageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
