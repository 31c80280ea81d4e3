using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ValdeLia.UserControls
{
    /// <summary>
    /// 整数输入框，带上下调节按钮；Value 改变时引发 ValueChanged
    /// </summary>
    public class IntegerUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(int), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IntegerUpDown));

        private readonly TextBox m_TextBox = new TextBox { MinWidth = 40, VerticalContentAlignment = VerticalAlignment.Center };

        public IntegerUpDown()
        {
            var up = new RepeatButton { Content = "▲", FontSize = 6 };
            var down = new RepeatButton { Content = "▼", FontSize = 6 };
            up.Click += (s, e) => Value++;
            down.Click += (s, e) => Value--;
            m_TextBox.Text = Value.ToString();
            m_TextBox.LostFocus += (s, e) => ApplyText();
            m_TextBox.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) ApplyText(); };

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(m_TextBox);
            Content = panel;
        }

        /// <summary>
        /// 最小值，默认 0
        /// </summary>
        public int Minimum { get; set; } = 0;

        /// <summary>
        /// 最大值，默认 100
        /// </summary>
        public int Maximum { get; set; } = 100;

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private void ApplyText()
        {
            if (int.TryParse(m_TextBox.Text, out int value))
            {
                Value = value;
            }
            m_TextBox.Text = Value.ToString();
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (IntegerUpDown)d;
            int number = (int)value;
            return number < control.Minimum ? control.Minimum : number > control.Maximum ? control.Maximum : number;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (IntegerUpDown)d;
            control.m_TextBox.Text = e.NewValue.ToString();
            control.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, control));
        }
    }
}
