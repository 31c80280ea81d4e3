using System;
using System.Windows.Input;

namespace ValdeLia.Helper
{
    /// <summary>
    /// 执行 Action&lt;T&gt; 的命令；XAML 中的 CommandParameter 以字符串传入时转换为 T
    /// </summary>
    public class Commands<T> : ICommand
    {
        private readonly Action<T> m_Action;

        public Commands(Action<T> action)
        {
            m_Action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter is T value || parameter == null)
            {
                m_Action(parameter == null ? default : (T)parameter);
                return;
            }
            m_Action((T)System.Convert.ChangeType(parameter, typeof(T)));
        }
    }
}
