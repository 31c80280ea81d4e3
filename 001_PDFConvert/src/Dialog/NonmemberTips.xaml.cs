/*
 * Dialog telling a non-member about limits on the current converter. The remaining trial value is
 * looked up by converter name in MaxUserOtherFeaturesValue and stays 0 when absent. That value
 * decides the dialog's height and what Cancel returns. Buying opens the host VIP dialog when a
 * parent window handle is set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PDFConvert.Common.Models;
using PDFConvert.CppInteractive;

namespace PDFConvert.Dialog
{
	public partial class NonmemberTips : Window
	{
		public NonmemberTips(bool isPageSelect = false)
		{
			InitializeComponent();
			Tag = isPageSelect;
			if (SystemInfos.Singleton.MaxUserOtherFeaturesValue.ContainsKey(SystemInfos.Singleton.CurrentConverter.ToString()))
			{
				TrialTime = SystemInfos.Singleton.MaxUserOtherFeaturesValue[SystemInfos.Singleton.CurrentConverter.ToString()];
			}
			// Without page selection and with no trial left, the dialog is shrunk to a height of
			// 168.
			if (!isPageSelect && TrialTime == 0)
			{
				Height = 168;
			}
			DataContext = SystemInfos.Singleton;
			this.Closing += NonmemberTips_Closing;
		}

		bool IsCancel = false;
		int TrialTime;

		/// <summary>
		/// Closing by any route other than Cancel sets DialogResult to false; IsCancel lets
		/// Cancel's own result stand.
		/// </summary>
		private void NonmemberTips_Closing(object sender, EventArgs e)
		{
			if (!IsCancel)
			{
				DialogResult = false;
			}
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			GotoBuy();
		}

		private void Run_MouseDown(object sender, MouseButtonEventArgs e)
		{
			GotoBuy();
		}

		void GotoBuy()
		{
			if (FileConvertChannel.Singleton.MainWindowParentHwnd != IntPtr.Zero)
			{
				CppInteractiveManager.GetVipDialog(FileConvertChannel.Singleton.MainWindowParentHwnd);
			}
			DialogResult = true;
		}
		/// <summary>
		/// Re-reads the trial value, then returns true when some trial remains and false when it is
		/// 0.
		/// </summary>
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			if (SystemInfos.Singleton.MaxUserOtherFeaturesValue.ContainsKey(SystemInfos.Singleton.CurrentConverter.ToString()))
			{
				TrialTime = SystemInfos.Singleton.MaxUserOtherFeaturesValue[SystemInfos.Singleton.CurrentConverter.ToString()];
			}
			IsCancel = true;
			if (TrialTime == 0)
			{
				DialogResult = false;
			}
			else
			{
				DialogResult = true;
			}
		}
	}
}
