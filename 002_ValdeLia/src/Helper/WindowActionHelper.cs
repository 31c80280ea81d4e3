/*
 * Positions WPF windows and Windows Forms forms on screen by centring them on their monitor or
 * over an owner window, pulling placements that spill past the monitor back inside its working
 * area, and making WPF windows top-most. The static centring overloads pick the monitor from a
 * window handle, read the display scale, deal with maximised windows first, compute a centred
 * position, and in owner-centred cases finish with CheckOutLocation. The instance methods share
 * event handlers: MakeTopMostWindow subscribes them, ShowTopMost and ShowDialogTopMost call it
 * before showing, and WindowActivated removes itself after one activation.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Forms = System.Windows.Forms;

namespace ValdeLia.Helper
{
    /// <summary>
    /// Mixes WPF windows and Windows Forms forms. WPF positions are in device-independent units,
    /// while Forms.Screen bounds and Form.Left/Top are in physical pixels, so each method that mixes
    /// the two converts using the window's display scale.
    /// </summary>
    public class WindowActionHelper
    {
        /// <summary>
        /// Win32 call used to bring a window's handle to the foreground after it loads or is forced
        /// top-most.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);


        /// <summary>
        /// 设置子窗口在屏幕居中
        /// </summary>
        public static void SetWindowLocationInScreen(Window subWindow)
        {
            // The monitor is chosen from the window's own handle, so the window must already have
            // one; its Bounds are in physical pixels.
            var screen = Forms.Screen.FromHandle(new WindowInteropHelper(subWindow).Handle);
            var dpi = VisualTreeHelper.GetDpi(subWindow);
            //获取每台显示器的DPI
            double dpiX = dpi.DpiScaleX; //获取DPI的X坐标
            double dpiY = dpi.DpiScaleY; //获取DPI的Y坐标
            // A maximised window is only snapped to the monitor's top-left corner, converted to
            // WPF units, with no centring.
            if (subWindow.WindowState == WindowState.Maximized)
            {
                subWindow.Left = screen.Bounds.Left / dpiX;
                subWindow.Top = screen.Bounds.Top / dpiY;
                return;
            }
            // Each pixel bound is divided by the scale before the window's WPF size is subtracted;
            // e.g. Left 1920, Width 2880, scale 1.5 and ActualWidth 800 give 1280 + (1920 - 800) /
            // 2 = 1840.
            subWindow.Left = (screen.Bounds.Left / dpiX) + (((screen.Bounds.Width / dpiX) - subWindow.ActualWidth) / 2);
            subWindow.Top = (screen.Bounds.Top / dpiY) + (((screen.Bounds.Height / dpiY) - subWindow.ActualHeight) / 2);
        }

        /// <summary>
        /// 设置子窗口在屏幕居中
        /// </summary>
        public static void SetWindowLocationInScreen(Forms.Form subWindow)
        {
            var screen = Forms.Screen.FromHandle(subWindow.Handle);
            // GetDpiForWindow returns a DPI where 96 means 100%, so 144 gives a scale of 1.5.
            uint dpi = ValdeLia.Utility.General.Win32.GetDpiForWindow(subWindow.Handle);
            double dpiX = dpi / 96.00;
            double dpiY = dpi / 96.00;
            if (subWindow.WindowState == Forms.FormWindowState.Maximized)
            {
                subWindow.Left = screen.Bounds.Left;
                subWindow.Top = screen.Bounds.Top;
                return;
            }
            // The screen and the form are both in pixels, so no scale is applied.
            subWindow.Left = screen.Bounds.Left + ((screen.Bounds.Width - subWindow.Width) / 2);
            subWindow.Top = screen.Bounds.Top + ((screen.Bounds.Height - subWindow.Height) / 2);
        }

        /// <summary>
        /// 设置子窗口在父窗口居中
        /// </summary>
        public static void SetWindowLocationInCenterOwner(Window subWindow, Window parentWindow)
        {
            // The monitor comes from the parent's handle, while the scale is read from the child
            // window.
            var screen = Forms.Screen.FromHandle(new WindowInteropHelper(parentWindow).Handle);
            var dpi = VisualTreeHelper.GetDpi(subWindow);
            //获取每台显示器的DPI
            double dpiX = dpi.DpiScaleX; //获取DPI的X坐标
            double dpiY = dpi.DpiScaleY; //获取DPI的Y坐标
            if (subWindow.WindowState == WindowState.Maximized)
            {
                subWindow.Left = screen.Bounds.Left / dpiX;
                subWindow.Top = screen.Bounds.Top / dpiY;
                return;
            }
            // With a maximised parent the child is centred on the parent's monitor instead of on
            // the parent's own rectangle.
            if (parentWindow.WindowState == WindowState.Maximized)
            {
                subWindow.Left = (screen.Bounds.Left / dpiX) + (((screen.Bounds.Width / dpiX) - subWindow.ActualWidth) / 2);
                subWindow.Top = (screen.Bounds.Top / dpiY) + (((screen.Bounds.Height / dpiY) - subWindow.ActualHeight) / 2);
                return;
            }
            // GetWpfLocation returns the parent's top-left corner in WPF units, which is the base
            // for centring by the two windows' ActualWidth and ActualHeight.
            var center = GetWpfLocation(parentWindow, new Point(0, 0));
            subWindow.Left = center.X + ((parentWindow.ActualWidth - subWindow.ActualWidth) / 2);
            subWindow.Top = center.Y + ((parentWindow.ActualHeight - subWindow.ActualHeight) / 2);
            CheckOutLocation(subWindow,screen,dpiX);
        }

        /// <summary>
        /// 设置子窗口在父窗口居中
        /// </summary>
        public static void SetWindowLocationInCenterOwner(Forms.Form subWindow, Window parentWindow = null)
        {
            // With no parent given, the application's main WPF window is used, and its handle and
            // scale drive the rest.
            if (parentWindow == null)
            {
                parentWindow = Application.Current.MainWindow;
            }
            var screen = Forms.Screen.FromHandle(new WindowInteropHelper(parentWindow).Handle);
            var dpi = VisualTreeHelper.GetDpi(parentWindow);
            //获取每台显示器的DPI
            double dpiX = dpi.DpiScaleX; //获取DPI的X坐标
            double dpiY = dpi.DpiScaleY; //获取DPI的Y坐标
            if (subWindow.WindowState == Forms.FormWindowState.Maximized)
            {
                subWindow.Left = screen.Bounds.Left;
                subWindow.Top = screen.Bounds.Top;
                return;
            }
            if (parentWindow.WindowState == WindowState.Maximized)
            {
                subWindow.Left = screen.Bounds.Left + ((screen.Bounds.Width - subWindow.Width) / 2);
                subWindow.Top = screen.Bounds.Top + ((screen.Bounds.Height - subWindow.Height) / 2);
                return;
            }
            var center = GetWpfLocation(parentWindow, new Point(0, 0));
            // The form's pixel size is divided by the scale to centre in WPF units, and the result
            // is converted back to physical pixels for the form by multiplying by the scale.
            subWindow.Left = (int)((center.X + ((parentWindow.ActualWidth - subWindow.Width / dpiX) / 2)) * dpiX);
            subWindow.Top = (int)((center.Y + ((parentWindow.ActualHeight - subWindow.Height / dpiY) / 2)) * dpiY);
            CheckOutLocation(subWindow, screen, dpiX);
        }

        /// <summary>
        /// 设置子窗口在父窗口居中
        /// </summary>
        public static void SetWindowLocationInCenterOwner(Forms.Form subWindow, Forms.Form parentWindow)
        {
            // The scale comes from the child form's DPI and the monitor from the parent's handle.
            uint dpi = ValdeLia.Utility.General.Win32.GetDpiForWindow(subWindow.Handle);
            var screen = Forms.Screen.FromHandle(parentWindow.Handle);
            //获取每台显示器的DPI
            double dpiX = dpi / 96.00;
            double dpiY = dpi / 96.00;
            if (subWindow.WindowState == Forms.FormWindowState.Maximized)
            {
                subWindow.Left = screen.Bounds.Left;
                subWindow.Top = screen.Bounds.Top;
                return;
            }
            if (parentWindow.WindowState == Forms.FormWindowState.Maximized)
            {
                subWindow.Left = screen.Bounds.Left + ((screen.Bounds.Width - subWindow.Width) / 2);
                subWindow.Top = screen.Bounds.Top + ((screen.Bounds.Height - subWindow.Height) / 2);
                return;
            }
            // Form.Left and Form.Width here are already in pixels, so no scale is applied.
            subWindow.Left = parentWindow.Left + ((parentWindow.Width - subWindow.Width) / 2);
            subWindow.Top = parentWindow.Top + ((parentWindow.Height - subWindow.Height) / 2);
            CheckOutLocation(subWindow, screen, dpiX);
        }

        /// <summary>
        /// Converts the visual's top-left corner from screen pixels into WPF units; the visual must
        /// be attached to a presentation source.
        /// </summary>
        public static System.Windows.Point GetWpfLocation(Visual visual, Point pointOnVisual)
        {
            // PointToScreen yields device pixels, and TransformFromDevice divides them back by the
            // display scale.
            var ptPosition = visual.PointToScreen(new System.Windows.Point(0, 0));
            System.Windows.Media.Matrix transformToScreen = PresentationSource.FromVisual(visual).CompositionTarget.TransformFromDevice;
            return transformToScreen.Transform(ptPosition);
        }

        /// <summary>
        /// 超出屏幕
        /// </summary>
        public static void CheckOutLocation(Window subWindow, Forms.Screen screen, double scale)
        {
            // Overflow is tested against Bounds but corrected to WorkingArea with a 10-unit
            // margin. The right-edge check runs only when Left is not past the left edge.
            if (subWindow.Left < screen.Bounds.Left / scale)
            {
                subWindow.Left = (screen.WorkingArea.Left / scale) + 10;
            }
            else if (subWindow.Left + subWindow.ActualWidth > screen.Bounds.Right / scale)
            {
                subWindow.Left = (screen.WorkingArea.Right / scale) - subWindow.ActualWidth - 10;
            }
            // When Top is corrected downward onto the working area the method returns, so the
            // bottom-edge check is skipped in that case.
            if (subWindow.Top < screen.Bounds.Top / scale)
            {
                subWindow.Top = (screen.WorkingArea.Top / scale) + 10;
                return;
            }
            if (subWindow.Top + subWindow.ActualHeight > screen.Bounds.Bottom / scale)
            {
                subWindow.Top = (screen.WorkingArea.Bottom / scale) - subWindow.ActualHeight - 10;
            }

        }

        /// <summary>
        /// Pixel version of the WPF check with the same order, the same 10-pixel margin and the
        /// same early return after a top correction.
        /// </summary>
        public static void CheckOutLocation(Forms.Form subWindow, Forms.Screen screen, double scale)
        {
            // The form and the screen are both in pixels, so no scale is applied.
            if (subWindow.Left < screen.Bounds.Left)
            {
                subWindow.Left = screen.WorkingArea.Left + 10;
            }
            else if (subWindow.Left + subWindow.Width > screen.Bounds.Right)
            {
                subWindow.Left = screen.WorkingArea.Right - subWindow.Width - 10;
            }
            if (subWindow.Top < screen.Bounds.Top)
            {
                subWindow.Top = screen.WorkingArea.Top + 10;
                return;
            }
            if (subWindow.Top + subWindow.Height > screen.Bounds.Bottom)
            {
                subWindow.Top = screen.WorkingArea.Bottom - subWindow.Height - 10;
            }
        }

        public static void SetWindowCenterOwner(Window subWindow, Window parentWindow = null)
        {
            try
            {
                // Ownership and CenterOwner startup are set only if the chosen owner is loaded and
                // visible; otherwise the window keeps its own startup settings, and any exception
                // ends the method silently.
                var currentWindow = parentWindow ?? Application.Current.MainWindow;
                if (currentWindow?.IsLoaded == true && currentWindow.IsVisible)
                {
                    subWindow.Owner = currentWindow;
                    subWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
            catch (Exception ex)
            {
                return;
            }
        }

        public static void SetWindowCenterOwner(Forms.Form subWindow, Forms.Form parentWindow = null)
        {
            try
            {
                // A created, visible Forms parent lets Windows Forms centre the form through
                // CenterParent; otherwise the form is placed by hand over the WPF main window,
                // provided that window is loaded and visible.
                if (parentWindow != null && parentWindow.Created == true && parentWindow.Visible == true)
                {
                    subWindow.Owner = parentWindow;
                    subWindow.StartPosition = Forms.FormStartPosition.CenterParent;
                }
                else
                {
                    var currentWindow = Application.Current.MainWindow;
                    if (currentWindow?.IsLoaded == true && currentWindow.IsVisible)
                    {
                        // Manual start position keeps Windows Forms from overriding the Left and
                        // Top set by the overload that follows.
                        subWindow.StartPosition = Forms.FormStartPosition.Manual;
                        SetWindowLocationInCenterOwner(subWindow, currentWindow);
                    }
                }

            }
            catch (Exception ex)
            {
                return;
            }
        }

        /// <summary>
        /// 将窗口设置为最顶
        /// </summary>
        public void MakeTopMostWindow(Window window, bool revertWhenActive)
        {
            // Topmost is set and the window activated before ShowTopMost or ShowDialogTopMost
            // shows it.
            window.Topmost = true;
            window.Activate();

            if (revertWhenActive)
            {
                // With revertWhenActive, the first Activated event clears Topmost and detaches its
                // handler, so the window stays top-most only until that activation.
                window.Activated += WindowActivated;
            }

            // On Loaded the window is pushed to the foreground through its Win32 handle.
            window.Loaded += WindowLoad;
        }

        void UndoTopMostWindow(Window window)
        {
            window.Topmost = false;
        }

        public void ShowTopMost(Window window, bool revertWhenActive)
        {
            MakeTopMostWindow(window, revertWhenActive);
            window.Show();
        }

        public bool? ShowDialogTopMost(Window window, bool revertWhenActive)
        {
            MakeTopMostWindow(window, revertWhenActive);
            // Returns the dialog result once the modal window closes.
            return window.ShowDialog();
        }

        void WindowActivated(object sender, EventArgs eventArgs)
        {
            var window = sender as Window;
            if (window != null)
            {
                UndoTopMostWindow(window);
                window.Activated -= WindowActivated;
            }
        }

        void WindowLoad(object sender, EventArgs eventArgs)
        {
            var window = sender as Window;
            if (window != null)
            {
                SetForegroundWindow(GetWindowHandle(window));
            }
        }

        /// <summary>
        /// The handle is IntPtr.Zero until the window's native source exists, for instance before
        /// it is first shown.
        /// </summary>
        public static IntPtr GetWindowHandle(Window window)
        {
            return (new WindowInteropHelper(window)).Handle;
        }

        public static void SetWindowsTopmost(Window window)
        {
            IntPtr handle = GetWindowHandle(window);
            // HWND_TOPMOST moves the window into the top-most band, and SWP_NOMOVE with SWP_NOSIZE
            // make the zero position and size arguments ignored.
            Utility.General.Win32.SetWindowPos(handle, Utility.General.Win32.HWND_TOPMOST, 0, 0, 0, 0,
                               Utility.General.Win32.SWP_NOMOVE | Utility.General.Win32.SWP_NOSIZE);
            SetForegroundWindow(handle);
        }
    }
}
