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
        public static readonly DependencyProperty WinTitleTextProperty = DependencyProperty.Register(
            nameof(WinTitleText), typeof(string), typeof(DialogTitleControl), new PropertyMetadata(""));

        public DialogTitleControl()
        {
            var title = new TextBlock { Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(WinTitleText)) { Source = this });
            var close = new Button { Content = "×", Width = 30 };
            close.Click += (s, e) => Window.GetWindow(this)?.Close();
            var panel = new DockPanel { Height = 32 };
            DockPanel.SetDock(close, Dock.Right);
            panel.Children.Add(close);
            panel.Children.Add(title);
            Content = panel;
        }

        public string WinTitleText
        {
            get { return (string)GetValue(WinTitleTextProperty); }
            set { SetValue(WinTitleTextProperty, value); }
        }
    }
}
