using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ValdeLia.UserControls
{
    /// <summary>
    /// 弹窗标题栏：标题文字和关闭所在窗口的按钮
    /// </summary>
    public class DialogTitleControl : UserControl
    {
        private readonly Button m_CloseButton;

        public static readonly DependencyProperty WinTitleTextProperty = DependencyProperty.Register(
            nameof(WinTitleText), typeof(string), typeof(DialogTitleControl), new PropertyMetadata(""));

        public DialogTitleControl()
        {
            var title = new TextBlock { Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(WinTitleText)) { Source = this });
            m_CloseButton = new Button { Content = "×", Width = 30 };
            m_CloseButton.Click += (s, e) => Window.GetWindow(this)?.Close();
            var panel = new DockPanel { Height = 32 };
            DockPanel.SetDock(m_CloseButton, Dock.Right);
            panel.Children.Add(m_CloseButton);
            panel.Children.Add(title);
            Content = panel;
        }

        /// <summary>
        /// 是否显示关闭按钮
        /// </summary>
        public bool IsShowClose
        {
            get { return m_CloseButton.Visibility == Visibility.Visible; }
            set { m_CloseButton.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public string WinTitleText
        {
            get { return (string)GetValue(WinTitleTextProperty); }
            set { SetValue(WinTitleTextProperty, value); }
        }
    }
}
