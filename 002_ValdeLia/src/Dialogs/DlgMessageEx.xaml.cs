using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace ValdeLia.Dialogs
{
    /// <summary>
    /// 提示弹窗：成功或警告标志、消息、确定按钮和可选的取消按钮，确定时返回 true
    /// </summary>
    public partial class DlgMessageEx : Window
    {
        public DlgMessageEx()
        {
            InitializeComponent();
        }

        public static bool OkCancel(string msg, string title, bool isSuccess, bool isWarning, string okText, string cancelText, bool isShowOk, bool isShowClose)
        {
            var dlg = new DlgMessageEx();
            dlg.SetInitValue(title, new List<Inline> { new Run(msg) }, okText, cancelText, isSuccess, isWarning, isShowOk, isShowClose);
            return dlg.ShowDialog() == true;
        }

        /// <param name="okText">空时为"确定"</param>
        /// <param name="cancelText">空时不显示取消按钮</param>
        /// <param name="isSuccess">显示成功标志</param>
        /// <param name="isWarning">显示警告标志</param>
        /// <param name="isShowOk">显示确定按钮</param>
        /// <param name="isShowClose">显示标题栏的关闭按钮</param>
        public void SetInitValue(string title, List<Inline> inlines, string okText, string cancelText, bool isSuccess, bool isWarning, bool isShowOk, bool isShowClose)
        {
            DialogTitlebox.WinTitleText = title;
            txtMessage.Inlines.Clear();
            txtMessage.Inlines.AddRange(inlines);
            btnOK.Content = string.IsNullOrEmpty(okText) ? "确定" : okText;
            btnOK.Visibility = isShowOk ? Visibility.Visible : Visibility.Collapsed;
            btnCancel.Content = cancelText;
            btnCancel.Visibility = string.IsNullOrEmpty(cancelText) ? Visibility.Collapsed : Visibility.Visible;
            SuccessSign.Visibility = isSuccess ? Visibility.Visible : Visibility.Collapsed;
            WarningSign.Visibility = isWarning ? Visibility.Visible : Visibility.Collapsed;
            DialogTitlebox.IsShowClose = isShowClose;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
