// Stand-in for the desktop host program that loads the module into its own process. It is no part of
// the product: it creates the Application and a host window, starts PDFCompressModule with that window
// as ParentHwnd and answers the module's messages. The module is never told that the user is a member.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using PDFConvert;
using PDFConvert.CppInteractive;
using ValdeLia.Helper;
using ValdeLia.Utility.SoftUtility;

namespace HostExample
{
    public static class HostProgram
    {
        private static Application m_App;

        [STAThread]
        public static void Main()
        {
            m_App = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            var host = new Window { Title = "Host", Width = 400, Height = 200 };
            host.Show();
            var hwnd = new WindowInteropHelper(host).Handle;
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);

            PDFCompressModule.InitSoftInfo();
            SoftUtility.ActionPublisher.UserAction += (sender, action) => LogHelper.WriteLog("host: user action " + action);
            new PDFCompressModule { ParentHwnd = hwnd }.Show();
            m_App.Run(host);
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((WM_USER_MSG)msg)
            {
                case WM_USER_MSG.WM_USER_CHECKPERMISSION:
                case WM_USER_MSG.WM_WPFWND_GETVIPINFO:
                    handled = true;
                    return new IntPtr((int)SoUIReturnEnum.S_FLASE);
                case WM_USER_MSG.WM_USER_DOMODAL:
                case WM_USER_MSG.WM_USER_NODOMODAL:
                case WM_USER_MSG.WM_USER_CHANGEPART:
                case WM_USER_MSG.WM_USER_CustomerService:
                    handled = true;
                    return IntPtr.Zero;
                case WM_USER_MSG.WM_USER_CLOSEAPP:
                    handled = true;
                    m_App.Dispatcher.BeginInvoke(new Action(m_App.Shutdown));
                    return IntPtr.Zero;
                case WM_USER_MSG.WM_WPFWND_POSTBURIEDCODE:
                    handled = true;
                    LogHelper.WriteLog("host: usage event " + Marshal.PtrToStructure<Win32Message>(lParam).strData);
                    return IntPtr.Zero;
                case WM_USER_MSG.WM_WPFWND_GETVIPTIP:
                    handled = true;
                    LogHelper.WriteLog("host: purchase request " + Marshal.PtrToStructure<Win32Message>(lParam).strData);
                    return IntPtr.Zero;
                default:
                    return IntPtr.Zero;
            }
        }
    }
}
