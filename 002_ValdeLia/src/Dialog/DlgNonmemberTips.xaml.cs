namespace ValdeLia.Dialog
{
    public class DlgNonmemberTipsViewModel
    {
        public int TrialTimes { get; set; }
        public int RemainingTrialTimes { get; set; }
        public string PurchaseTips { get; set; }
    }

    /// <summary>
    /// 非会员试用提示
    /// </summary>
    public partial class DlgNonmemberTips : DlgNonmemberTipsBase
    {
        public DlgNonmemberTips(DlgNonmemberTipsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
