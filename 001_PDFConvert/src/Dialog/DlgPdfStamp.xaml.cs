/*
 * Hosts the watermark dialog, leaving the work to its view model, and clears the view model's
 * IsRunTask when the window closes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PDFConvert.Common.Models;

namespace PDFConvert.Dialog
{
    /// <summary>
    /// 添加水印弹窗；确定时视图模型为所有文件加水印并关闭窗口
    /// </summary>
    public partial class DlgPdfStamp : Window
    {
        private readonly DlgPdfStampViewModel m_ViewModel;

        public DlgPdfStamp(ItemInfomation[] itemInfos)
        {
            InitializeComponent();
            m_ViewModel = new DlgPdfStampViewModel(itemInfos, this);
            DataContext = m_ViewModel;
            //关闭窗口时结束预览线程
            Closed += (sender, e) => m_ViewModel.IsRunTask = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// 水印类型与单选按钮：类型等于参数时选中，选中时类型设为参数
    /// </summary>
    public class StampTypeCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Comparing strings lets an enum value match a plain text parameter from XAML; a null
            // value equals only a null parameter.
            return Equals(value?.ToString(), parameter?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source untouched when a button is cleared, so only the
            // newly checked button writes its type.
            return value is bool isChecked && isChecked ? parameter : Binding.DoNothing;
        }
    }
}
