/*
 * Shows a modal dialog that lists the files whose conversion failed and resets the files that did
 * not fail. The constructor creates the native window handle early so it can set the window class
 * background to the system window brush before showing. It also hooks Loaded and Closed so that
 * FileConvertChannel.Singleton is told when the dialog opens and closes. ShowMessage builds the
 * failure text, empties the caller's list and then blocks in ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace PDFConvert.Dialog
{
    /// <summary>
    /// WinConvertShowResult.xaml 的交互逻辑
    /// </summary>
    public partial class WinConvertShowResult : Window
    {
        #region Windows API
        //正常显示系统背景色
        private const int GCL_HBRBACKGROUND = -10;
        //设置系统背景颜色值
        private const int COLOR_WINDOW = 5;
        /// <summary>
        /// SetClassLong is the 32-bit entry point, and only 64-bit user32 exports SetClassLongPtr,
        /// so the SetClassLong helper below picks one by pointer size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetClassLong")]
        public static extern uint SetClassLongPtr32(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetClassLongPtr")]
        public static extern IntPtr SetClassLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetSysColorBrush")]
        private static extern IntPtr GetSysColorBrush(int nIndex);

        #endregion
        public static DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(WinConvertShowResult), new PropertyMetadata(string.Empty));
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        public WinConvertShowResult()
        {
            InitializeComponent();
            // EnsureHandle creates the HWND without showing the window; GCL_HBRBACKGROUND replaces
            // the class background brush, which affects every window of that class.
            SetClassLong(new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle(), GCL_HBRBACKGROUND, GetSysColorBrush(COLOR_WINDOW));
            Loaded += WinConvertShowResult_Loaded;
            Closed += WinConvertShowResult_Closed;
        }

        private void WinConvertShowResult_Closed(object sender, EventArgs e)
        {
            FileConvertChannel.Singleton.OnDialogClosed();
        }

        private void WinConvertShowResult_Loaded(object sender, RoutedEventArgs e)
        {
            FileConvertChannel.Singleton.OnDialogOpened();
        }

        private void btnCloase_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public bool ShowMessage(List<PDFConvert.Common.Models.ItemInfomation> itemList)
        {
            StringBuilder sb = new StringBuilder();
            foreach (PDFConvert.Common.Models.ItemInfomation item in itemList)
            {
                // Separator goes before every reported entry but the first, so the text never
                // starts or ends with blank lines.
                if (sb.Length > 0 && item.Error != null)
                {
                    sb.Append("\r\n\r\n");
                }
                if (item.Error == null)
                {
                    // Items without an error are reset to 0 percent and the default status, and
                    // they add nothing to the text.
                    item.PersentValue = 0;
                    item.Status = Common.Enums.StatusType.默认;
                    continue;
                }
                else
                {
                    sb.Append(item.SourceFilePath + "\t转换失败，原因：" + item.Error.Message);
                }
            }
            
            // Clearing removes every item, failed or not, from the caller's list after the text
            // has been built.
            itemList.Clear();
            this.Message = sb.ToString();
            // Blocks until the dialog closes; a DialogResult of false or null both return false.
            return this.ShowDialog() == true;
        }



        public static IntPtr SetClassLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            // IntPtr.Size is 8 in a 64-bit process; on the 32-bit path the brush handle is cast to
            // uint, which is its full width there.
            if (IntPtr.Size > 4)
                return SetClassLongPtr64(hWnd, nIndex, dwNewLong);
            else
                return new IntPtr(SetClassLongPtr32(hWnd, nIndex, unchecked((uint)dwNewLong.ToInt32())));
        }
    }
}
