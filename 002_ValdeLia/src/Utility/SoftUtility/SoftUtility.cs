using System;
using System.Windows;
using System.Windows.Threading;
using ValdeLia.Enums;
using ValdeLia.Model;

namespace ValdeLia.Utility.SoftUtility
{
    /// <summary>
    /// 软件信息、界面线程与用户操作的发布
    /// </summary>
    public static class SoftUtility
    {
        public static SoftInfoModel SoftInfo { get; private set; }

        public static bool IsDebug { get; private set; }

        /// <summary>
        /// 界面线程的调度器，工作线程通过它 Invoke
        /// </summary>
        public static Dispatcher Dispatcher { get; private set; } = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public static UserActionPublisher ActionPublisher { get; } = new UserActionPublisher();

        public static void Init(SoftInfoModel softInfo, bool isDebug)
        {
            SoftInfo = softInfo;
            IsDebug = isDebug;
        }

        /// <summary>
        /// 将调度器重置为当前(界面)线程的
        /// </summary>
        public static void ResetDispatcher()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
        }
    }

    /// <summary>
    /// 发布用户操作，宿主程序订阅 UserAction
    /// </summary>
    public class UserActionPublisher
    {
        public event EventHandler<UserActionsEnum> UserAction;

        public void OnUserAction(UserActionsEnum action)
        {
            UserAction?.Invoke(this, action);
        }
    }
}
