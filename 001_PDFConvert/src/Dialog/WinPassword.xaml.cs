/*
 * Asks the user for a file password in one of two modes chosen by isEncrypt, which the constructor
 * stores boxed in Tag. In encrypt mode a non-empty password is saved as the item's OwnPassword.
 * Otherwise the password is checked by asking the converter for the page count, and a result of -1
 * keeps the dialog open. DialogResult tells the caller whether the item's password fields were
 * filled.
 */
using ValdeLia.UserControls;
using PDFConvert.Common;
using PDFConvert.Common.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PDFConvert.Dialog
{
    /// <summary>
    /// WinPassword.xaml 的交互逻辑
    /// </summary>
    public partial class WinPassword : Window
    {
        private AbstractConvert m_Convert;
        private ItemInfomation m_Item;
        public WinPassword(AbstractConvert convert, ItemInfomation info, bool isEncrypt = false)
        {
            InitializeComponent();
            Tag = isEncrypt;
            m_Convert = convert;
            m_Item = info;
            txtFileName.Text = info.DisplayFileName;
            txtFileName.ToolTip = info.DisplayFileName;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Trimmed, so a stored password never has leading or trailing spaces, and an all-space
            // entry counts as empty.
            string pwd = txtPassword.Password.Trim();

            if ((bool)Tag)
            {
                if (string.IsNullOrWhiteSpace(pwd))
                {
                    FileConvertChannel.ShowMessage("密码不能为空，请重新输入", false);
                    return;
                }
                m_Item.OwnPassword = pwd;
                DialogResult = true;
                return;
            }
            m_Item.Password = pwd;
            // GetPageCount is given m_Item right after its Password is set, and a result of -1 is
            // treated as a wrong password.
            int totalPages = m_Convert.GetPageCount(m_Item);
            if (totalPages == -1)
            {
                FileConvertChannel.ShowMessage("密码错误，请重新输入", false);
                return;
            }
            m_Item.TotalPages = totalPages;
            m_Item.TotalPagesStr = totalPages.ToString();
            // A correct password also resets the convertible range to the whole document.
            m_Item.MaxConvertPages = m_Item.TotalPages;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (SystemInfos.Singleton.CurrentConverter != Common.Enums.ConvertFormat.PDF)
            {
                FileConvertChannel.ShowMessage("文件已被加密码，取消密码，此文件将移除!", false);
            }

            // Setting DialogResult on a modal window closes it, and ShowDialog then returns false.
            DialogResult = false;
            this.Close();
        }
    }
}
