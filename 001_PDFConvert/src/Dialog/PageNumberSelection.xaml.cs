/*
 * Dialog for choosing which pages of one item to convert or split. The constructor restores the
 * previous choice by matching the prefix of PageRangeSaveShow. Each text edit or radio change
 * recomputes the range string in m_SelectRange and the selected-page count. OK writes the range
 * and its display text back to the item and, in split mode (Tag), sets the split pattern.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PDFConvert.Common;
using PDFConvert.Common.BllConvert;
using PDFConvert.Common.Models;
using ValdeLia.UserControls;
using System.Text.RegularExpressions;
using PDFConvert.Common.Enums;

namespace PDFConvert.Dialog
{
	public partial class PageNumberSelection : Window
	{
		#region 变量和构造	

		AbstractConvert m_Convert;
		ItemInfomation m_Item;
		string m_SelectRange;

		public PageNumberSelection(AbstractConvert convert, ItemInfomation info, bool isSplit = false)
		{
			InitializeComponent();
			Tag = isSplit;
			m_Convert = convert;
			m_Item = info;
			SelectValue.Text = $"已选中{m_Item.MaxConvertPages}页";
			if (isSplit)
			{
				DialogTitlebox.WinTitleText = "分割模式";
			}
			string range = m_Item.PageRangeSaveShow;
			m_Convert.InitPageList(m_Item, true);
			// An empty range or 全部 reopens as the first-N-pages option with N = MaxConvertPages;
			// other states are recognised by the prefixes btnOK_Click writes.
			if (string.IsNullOrWhiteSpace(range) || range == "全部")
			{
				Before.IsChecked = true;
				BeforeBox.Text = m_Item.MaxConvertPages.ToString();
			}
			else if (range.StartsWith("每"))
			{
				Every.IsChecked = true;
				EveryBox.Text = m_Item.PageRangeSave;
			}
			else if (range.StartsWith("转换前"))
			{
				Before.IsChecked = true;
				BeforeBox.Text = m_Item.PageRangeSaveShow.Replace("转换前", "").Replace("页", "");
			}
			else if (range.StartsWith("转换后"))
			{
				After.IsChecked = true;
				AfterBox.Text = m_Item.PageRangeSaveShow.Replace("转换后", "").Replace("页", "");
			}
			else if (range.StartsWith("自定义"))
			{
				Customize.IsChecked = true;
				CustomizeBox.Text = m_Item.PageRangeSave;
			}
		}
		#endregion

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// An empty or whitespace range is stored as 全部.
			m_Item.PageRangeSave = string.IsNullOrWhiteSpace(m_SelectRange) ? "全部" : m_SelectRange;
			m_Convert.InitPageList(m_Item, true);
			if (m_SelectRange == "全部")
			{
				m_Item.PageRangeSaveShow = "全部";
			}
			else if (Every.IsChecked.Value)
			{
				m_Item.PageRangeSaveShow = "每" + m_SelectRange + "页分割";
			}
			else if (Before.IsChecked.Value)
			{
				m_Item.PageRangeSaveShow = "转换前" + BeforeBox.Text + "页";
			}
			else if (After.IsChecked.Value)
			{
				m_Item.PageRangeSaveShow = "转换后" + AfterBox.Text + "页";
			}
			else if (Customize.IsChecked.Value)
			{
				m_Item.PageRangeSaveShow = $"自定义,共{m_Item.MaxConvertPages}页";
			}
			// Tag holds the split flag passed to the constructor; only the Every and Customize
			// choices change the pattern.
			if ((bool)this.Tag && Every.IsChecked.Value)
			{
				m_Item.Pattern = ConvertPattern.分割每页;
			}
			else if ((bool)this.Tag && Customize.IsChecked.Value)
			{
				m_Item.Pattern = ConvertPattern.分割指定页;
			}
			this.DialogResult = true;
			this.Close();
		}

		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			UpdateSelectValue(tb.Name, tb.Text);
		}

		//屏蔽非数字输入
		private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// The custom box accepts digits, ASCII and full-width commas, semicolons and hyphens.
			// The other boxes take digits only and refuse more input once their text already holds
			// five digits in a row.
			TextBox tb = sender as TextBox;
			if (tb.Name == "CustomizeBox")
			{
				var reg = new Regex("[^0-9,，;-]+");
				e.Handled = reg.IsMatch(e.Text);
			}
			else
			{
				var reg = new Regex("[^0-9]+");
				e.Handled = reg.IsMatch(e.Text) || new Regex("[0-9]{5,}").IsMatch(tb.Text);
			}
		}

		private void ImagesRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			// Setting IsChecked in the constructor raises this event before the window loads;
			// those calls are ignored.
			if (!IsLoaded)
			{
				return;
			}
			var rdo = sender as ImagesRadioButton;
			string name = "";
			string text = "";
			switch (rdo.Name)
			{
				case "Every":
					name = EveryBox.Name;
					text = EveryBox.Text;
					break;
				case "Before":
					name = BeforeBox.Name;
					text = BeforeBox.Text;
					break;
				case "After":
					name = AfterBox.Name;
					text = AfterBox.Text;
					break;
				case "Customize":
					name = CustomizeBox.Name;
					text = CustomizeBox.Text;
					break;
			}
			UpdateSelectValue(name, text);
		}

		#region 具体方法
		/// <summary>
		/// 根据不同的输入得到结果
		/// </summary>
		private void UpdateSelectValue(string name, string value)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(name))
				{
					string val = value.Trim();

					if (string.IsNullOrWhiteSpace(val))
					{
						m_SelectRange = "全部";
					}
					else
					{
						// A trailing hyphen means a range is still being typed, so the previous
						// range and count are kept.
						if (val.EndsWith("-"))
						{
							//输入最后一个为-的情况,不刷新
							return;
						}
						switch (name)
						{
							case "EveryBox":
								m_SelectRange = val;
								break;
							case "BeforeBox":
								m_SelectRange = "1-" + val;
								break;
							case "AfterBox":
								// Last N pages: with 10 total pages and 3 entered, index is 8 and
								// the range is "8-10".
								int index = m_Item.TotalPages - Convert.ToInt32(val) + 1;
								m_SelectRange = $"{index}-{m_Item.TotalPages}";
								break;
							case "CustomizeBox":
								m_SelectRange = val;
								break;
						}
						//特殊情况
						if (name != "CustomizeBox" && m_Item.TotalPages - Convert.ToInt32(val) <= 0)
						{
							m_SelectRange = "全部";
						}
					}
					// The shown count is the size of the page list FPageNum.GetPage returns for
					// the range.
					int selectPages = ((m_SelectRange == "全部") ? m_Item.TotalPages : FPageNum.GetPage(m_SelectRange).Count);
					SelectValue.Text = $"已选中{selectPages}页";
				}
			}
			catch (Exception)
			{
				// Any failure, such as a number Convert.ToInt32 cannot parse, falls back to all
				// pages.
				m_SelectRange = "全部";
				SelectValue.Text = $"已选中{m_Item.TotalPages}页";
			}
		}
		#endregion
	}
}
