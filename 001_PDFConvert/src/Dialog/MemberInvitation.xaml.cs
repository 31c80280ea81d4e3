/*
 * Invitation dialog whose button publishes the 购买VIP user action and closes with DialogResult
 * true.
 */
using System.Windows;
using ValdeLia.Utility.SoftUtility;
using ValdeLia.Enums;

namespace PDFConvert.Dialog
{
	public partial class MemberInvitation : Window
	{
		public MemberInvitation()
		{
			InitializeComponent();
		}

		private void ImagesButton_Click(object sender, RoutedEventArgs e)
		{
			SoftUtility.ActionPublisher.OnUserAction(UserActionsEnum.购买VIP);
			this.DialogResult = true;
		}
	}
}
