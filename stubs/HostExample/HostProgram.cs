// Stand-in for the desktop host program that loads the module into its own process. It is no part of
// the product: it creates the Application and a host window, starts PDFCompressModule with that window
// as ParentHwnd and answers the module's messages. The module is never told that the user is a member.
// Its buttons switch the module's pages; closing either window ends the module through OnEndCall.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using PDFConvert;
using PDFConvert.Common.Enums;
using PDFConvert.CppInteractive;
using ValdeLia.Helper;
using ValdeLia.Utility.General;
using ValdeLia.Utility.SoftUtility;

namespace HostExample
{
    public static class HostProgram
    {
        private static Application m_App;

        private static PDFCompressModule m_Module;

        /// <summary>OnEndCall has been called; it has saved and posted WM_USER_CLOSEAPP, so the windows may close.</summary>
        private static bool m_IsEndCalled, m_IsSaved;

        /// <summary>The formats that ConvertFactory serves, one host button each.</summary>
        private static readonly ConvertFormat[] m_Formats =
        {
            ConvertFormat.Compress, ConvertFormat.ofc_word, ConvertFormat.ofc_excel, ConvertFormat.ofc_ppt,
            ConvertFormat.Stamp, ConvertFormat.PdfSplit, ConvertFormat.RotatePage,
        };

        [STAThread]
        public static void Main()
        {
            m_App = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            var buttons = new WrapPanel();
            foreach (var format in m_Formats)
            {
                var button = new Button { Content = GeneralUtility.GetDescriptionByEnum(format), Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
                button.Click += (sender, e) =>
                {
                    if (m_Module.OnChangedPageCall())
                    {
                        m_Module.ChangedPage(format);
                    }
                };
                buttons.Children.Add(button);
            }
            var host = new Window { Title = "Host", Width = 400, Height = 200, Content = buttons };
            host.Closing += EndModule;
            host.Show();
            var hwnd = new WindowInteropHelper(host).Handle;
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);

            PDFCompressModule.InitSoftInfo();
            SoftUtility.ActionPublisher.UserAction += (sender, action) => LogHelper.WriteLog("host: user action " + action);
            m_Module = new PDFCompressModule { ParentHwnd = hwnd };
            m_Module.Closing += EndModule;
            m_Module.Show();
            m_App.Run(host);
        }

        /// <summary>
        /// Closing the host or the module window asks the module to end (once) instead; the program
        /// ends on the WM_USER_CLOSEAPP that OnEndCall posts when it has saved.
        /// </summary>
        private static void EndModule(object sender, CancelEventArgs e)
        {
            if (m_IsSaved)
            {
                return;
            }
            e.Cancel = true;
            if (!m_IsEndCalled)
            {
                m_IsEndCalled = true;
                m_Module.OnEndCall();
            }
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
                    m_IsSaved = true;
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
