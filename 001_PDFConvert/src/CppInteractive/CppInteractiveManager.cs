/*
 * Bridges this WPF code and a native host window through Win32 messages, and maps page and child
 * numbers to conversion formats. CppInteractiveManager posts commands that need no answer (home,
 * customer service, shade on and off, close). It also sends blocking data messages that carry a
 * Win32Message, whose strData is marshaled as a UTF-16 pointer and whose iBufSize is that text's
 * byte count. Replies from the host are read as SoUIReturnEnum codes, where 0 means success.
 * CsInteractiveManager goes the other way: GetPageEnum turns a raw page number into
 * PDFConvertPage, and GetPageConvertFormatEnum picks a ConvertFormat from that page and a child
 * index, falling back to XLSX.
 */
using ValdeLia.Model;
using ValdeLia.Utility.SoftUtility;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PDFConvert.CppInteractive
{
    /// <summary>
    /// Numeric reply codes from the host window; replies arrive as int and are matched to these
    /// members by their number.
    /// </summary>
    public enum SoUIReturnEnum : long
    {
        S_OK = 0,   //成功
        S_FLASE = 1,//失败
        S_INTERRUPT = 2//异常
    }
    /// <summary>
    /// All members are static and the class keeps no fields; each call acts only on the window
    /// handle it is given.
    /// </summary>
    public class CppInteractiveManager
    {
        #region SendMessage
        /// <summary>
        /// SendMessage blocks until the target window procedure has handled the message, then
        /// returns that procedure's result.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(
         IntPtr hWnd,      // handle to destination window 
         int Msg,       // message 
         int wParam,    // first message parameter 
         IntPtr lParam     // second message parameter 
         );
        /// <summary>
        /// Marshals the Win32Message to native memory and passes its address as lParam; strData
        /// becomes a pointer to a UTF-16 copy of the string that exists for the duration of the
        /// call.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(
         IntPtr hWnd,      // handle to destination window 
         int Msg,       // message 
         int wParam,    // first message parameter 
         ref Win32Message lParam
         );
        /// <summary>
        /// Plain integer overload, used by the permission check, which sends no payload and passes
        /// 0 for both parameters.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(
        IntPtr hWnd,
        int Msg,
        int wParam,
        int lParam
        );
        #endregion

        #region PostMessage
        [DllImport("user32.dll")]
        public static extern int PostMessage
        (
            System.IntPtr hWnd,      // handle to destination window 
            int Msg,              // message 
            int wParam,            // first message parameter 
            ref Win32Message lParam        // second message parameter 
        );
        [DllImport("user32.dll")]
        public static extern int PostMessage
        (
            System.IntPtr hWnd,      // handle to destination window 
            int Msg,              // message 
            int wParam,            // first message parameter 
            System.IntPtr lParam         // second message parameter 
        );
        /// <summary>
        /// The command helpers below bind to this overload through their literal 0, 0 arguments;
        /// PostMessage queues the message and returns without waiting for it to be handled.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int PostMessage
        (
            System.IntPtr hWnd,      // handle to destination window 
            int Msg,              // message 
            int wParam,            // first message parameter 
            int lParam        // second message parameter 
        );
        #endregion

        #region Method
        /// <summary>
        /// 获取左侧首页窗口
        /// </summary>
        /// <param name="Hwnd"></param>
        public static void GotoHome(IntPtr Hwnd)
        {
            // Posted rather than sent, so the caller does not wait for the host to switch parts
            // and gets no result back.
            PostMessage(Hwnd, (int)WM_USER_MSG.WM_USER_CHANGEPART, 0, 0);
        }

        /// <summary>
        /// 打开客服界面
        /// </summary>
        /// <param name="Hwnd"></param>
        public static void GotoCustomerService(IntPtr Hwnd)
        {
            PostMessage(Hwnd, (int)WM_USER_MSG.WM_USER_CustomerService, 0, 0);
        }
        /// <summary>
        /// 启用阴影
        /// </summary>
        /// <param name="Hwnd"></param>
        public static void StartShady(IntPtr Hwnd)
        {
            // StartShady posts WM_USER_DOMODAL and EndShady posts WM_USER_NODOMODAL; neither
            // tracks whether the other was called, so keeping them paired is up to the caller.
            PostMessage(Hwnd, (int)WM_USER_MSG.WM_USER_DOMODAL, 0, 0);
        }
        /// <summary>
        /// 取消阴影
        /// </summary>
        /// <param name="Hwnd"></param>
        public static void EndShady(IntPtr Hwnd)
        {
            PostMessage(Hwnd, (int)WM_USER_MSG.WM_USER_NODOMODAL, 0, 0);
        }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        /// <param name="Hwnd"></param>
        public static void Close(IntPtr Hwnd)
        {
            // Posts a close request to the host window rather than closing anything in this
            // process.
            PostMessage(Hwnd, (int)WM_USER_MSG.WM_USER_CLOSEAPP, 0, 0);
        }

        /// <summary>
        /// 打开购买弹窗
        /// </summary>
        /// <param name="Hwnd"></param>
        public static void GetVipDialog(IntPtr Hwnd)
        {
            string tipsStr = "进行购买弹窗";
            // iBufSize counts UTF-16 bytes without a terminator, two per UTF-16 unit, so a
            // 6-character string gives 12.
            Win32Message win32Message = new Win32Message()
            {
                structType = (int)WM_USER_MSG.WM_WPFWND_DATAFLAG,
                strData = tipsStr,
                iBufSize = Encoding.Unicode.GetBytes(tipsStr).Length
            };
            // wParam repeats the DATAFLAG value also stored in structType; the host's reply value
            // is not used.
            SendMessage(Hwnd, (int)WM_USER_MSG.WM_WPFWND_GETVIPTIP, (int)WM_USER_MSG.WM_WPFWND_DATAFLAG, ref win32Message);
        }
        /// <summary>
        /// 获取用户所有权限
        /// </summary>
        /// <param name="whetherToPopUp">是否弹窗</param>
        /// <param name="Hwnd"></param>
        public static SoUIReturnEnum GetAllPermissions(IntPtr Hwnd,bool whetherToPopUp=false)
        {
            try
            {
                // The -1 is overwritten in the pop-up branch, which is the only branch that
                // reaches the parse below.
                int obj = -1;
                string MessageStr = "获取用户权限";
                // The payload is built on both paths but is sent only in the non-pop-up branch.
                Win32Message win32Message = new Win32Message()
                {
                    structType = (int)WM_USER_MSG.WM_WPFWND_DATAFLAG,
                    strData = MessageStr,
                    iBufSize = Encoding.Unicode.GetBytes(MessageStr).Length
                };
                if (whetherToPopUp)
                {
                    // The pop-up path sends a bare message with no payload and treats the host's
                    // return value as the status code.
                    obj = SendMessage(Hwnd, (int)WM_USER_MSG.WM_USER_CHECKPERMISSION, 0, 0);
                }
                else
                {
                    // The reply of this send is discarded; the shared
                    // SoftUtility.SoftInfo.AllPermissions flag, read after the blocking send
                    // returns, decides between S_OK and S_FLASE.
                    SendMessage(Hwnd, (int)WM_USER_MSG.WM_WPFWND_GETVIPINFO, (int)WM_USER_MSG.WM_WPFWND_DATAFLAG, ref win32Message);
                    return SoftUtility.SoftInfo.AllPermissions ? SoUIReturnEnum.S_OK : SoUIReturnEnum.S_FLASE;
                }
                // Enum.TryParse accepts any numeric string, so 0, 1 and 2 map to the named
                // members, while another number such as 7 comes back as an unnamed
                // (SoUIReturnEnum)7 rather than S_INTERRUPT.
                if (System.Enum.TryParse<SoUIReturnEnum>(obj.ToString(), out SoUIReturnEnum soUIReturn))
                {
                    return soUIReturn;
                }
                else
                {
                    return SoUIReturnEnum.S_INTERRUPT;
                }
            }
            catch
            {
                // Any exception thrown while building or sending the message is reported as
                // S_INTERRUPT.
                return SoUIReturnEnum.S_INTERRUPT;
            }
        }

        /// <summary>
        /// Serializes the model with GetJSON and sends it to the host as a UTF-16 string under
        /// WM_WPFWND_POSTBURIEDCODE; the call blocks until the host handles it, and the reply is
        /// not used.
        /// </summary>
        public static void SendBuriedCode(IntPtr Hwnd, DataCollectionModel model)
        {
            string tipsStr = model.GetJSON();
            Win32Message win32Message = new Win32Message()
            {
                structType = (int)WM_USER_MSG.WM_WPFWND_DATAFLAG,
                strData = tipsStr,
                iBufSize = Encoding.Unicode.GetBytes(tipsStr).Length
            };
            SendMessage(Hwnd, (int)WM_USER_MSG.WM_WPFWND_POSTBURIEDCODE, (int)WM_USER_MSG.WM_WPFWND_DATAFLAG, ref win32Message);
        }
        /// <summary>
        /// 发送字符串数据到桌面端
        /// </summary>
        /// <param name="Hwnd">主页面句柄</param>
        /// <param name="msgType">发送类型</param>
        /// <param name="structType">发送的类型</param>
        /// <param name="strData">发送的数据</param>
        /// <returns>成功或者失败</returns>
        public static bool SendWin32Message(IntPtr Hwnd, WM_USER_MSG msgType,int structType,string strData)
        {
            try
            {
                // A null strData makes Encoding.GetBytes throw, and the catch turns that into
                // false.
                Win32Message win32Message = new Win32Message()
                {
                    structType = structType,
                    strData = strData,
                    iBufSize = Encoding.Unicode.GetBytes(strData).Length
                };
                // The caller's structType doubles as wParam, so the host gets the payload tag both
                // in wParam and inside the struct.
                int result = SendMessage(Hwnd, (int)msgType, win32Message.structType, ref win32Message);

                // Only a reply of 0 yields true: 0 parses to S_OK, while 1, 2 or any other number
                // parses to a different value and gives false.
                if (System.Enum.TryParse(result.ToString(), out SoUIReturnEnum soUIReturn))
                {
                    return soUIReturn == SoUIReturnEnum.S_OK;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }

        }
        #endregion
    }


    /// <summary>
    /// WM_USER (0x400) is the Win32 base for private window messages, so WM_USER_CHECKPERMISSION is
    /// 0x40A and WM_WPFWND_GETVIPINFO is 1024 + 3000 = 4024. WM_WPFWND_DATAFLAG is not used as a
    /// message id here; it serves as the wParam and structType tag of data messages.
    /// </summary>
    public enum WM_USER_MSG
    {
        WM_WPFWND_DATAFLAG = 0x100,
        WM_USER=0x400,
        WM_USER_CHECKPERMISSION = WM_USER + 10,
        WM_USER_DOMODAL = WM_USER + 11,
        WM_USER_NODOMODAL = WM_USER + 12,
        WM_USER_CHANGEPART = WM_USER + 13,
        WM_USER_MISSIONFINISH = WM_USER + 21,       //文件结束转换
        WM_USER_ITEMANALYFINISH = WM_USER + 22,     //文件转换成功
        WM_USER_CustomerService = WM_USER +23,      //客服窗口发送到端桌面
        WM_USER_CLOSEAPP = WM_USER+121,
        WM_WPFWND_GETVIPINFO = WM_USER + 3000,      //用户登录的情况
        WM_WPFWND_GETVIPTIP = WM_USER + 3001,       //VIP提示信息
        WM_WPFWND_POSTBURIEDCODE = WM_USER + 3002,  //发送埋点
        WM_USER_INPUT_HAVE_ALL_ACCIMITY = WM_USER + 3003,     //主程序通知：拥有全部权限
        WM_USER_INPUT_NOT_HAVE_ALL_ACCIMITY = WM_USER + 3004, //主程序通知：没有全部权限
    }

    /// <summary>
    /// Field order is the layout the native side reads: two 32-bit ints followed by a pointer to a
    /// UTF-16 string, laid out sequentially as C# structs are by default.
    /// </summary>
    public struct Win32Message
    {
        public int structType;
        /// <summary>
        /// Byte length of strData in UTF-16, not its character count, excluding the terminating
        /// null.
        /// </summary>
        public int iBufSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string strData;
    }

    /// <summary>
    /// Starts at 4, so FileConvertPDF is 5 and OfficeFileConvert is 6; these are the raw numbers
    /// GetPageEnum receives.
    /// </summary>
    public enum PDFConvertPage
    {
        PDFConvertFile = 4,//PDF转换
        FileConvertPDF,//文件转PDF
        OfficeFileConvert,//Office转换
    }

    /// <summary>
    /// Static helpers that turn numbers from the host into page and format values, falling back to
    /// PDFConvertFile and XLSX.
    /// </summary>
    public class CsInteractiveManager
    {
        /// <summary>
        /// 获取页面
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static PDFConvertPage GetPageEnum(int page)
        {
            try
            {
                // Any integer parses, even one with no named member, so 9 returns
                // (PDFConvertPage)9 rather than the fallback.
                if (System.Enum.TryParse(page.ToString(), out PDFConvertPage sourcePage))
                {
                    return sourcePage;
                }
                else
                {
                    return PDFConvertPage.PDFConvertFile;
                }
            }
            catch
            {
                return PDFConvertPage.PDFConvertFile;
            }
        }
        /// <summary>
        /// 获取页面功能
        /// </summary>
        /// <param name="page"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public static PDFConvert.Common.Enums.ConvertFormat GetPageConvertFormatEnum(PDFConvertPage page, int child)
        {
            try
            {
                // XLSX is the starting value for every page, so an unknown page such as
                // (PDFConvertPage)9, or an unlisted child such as FileConvertPDF with child 7,
                // returns XLSX.
                PDFConvert.Common.Enums.ConvertFormat convert = PDFConvert.Common.Enums.ConvertFormat.XLSX;
                switch (page)
                {
                    case PDFConvertPage.PDFConvertFile:
                        switch (child)
                        {
                            // Child 0 and child 1 give the same format on each of the three pages.
                            case 0:
                            case 1:
                                convert = PDFConvert.Common.Enums.ConvertFormat.XLSX;
                                break;
                            case 2:
                                convert = PDFConvert.Common.Enums.ConvertFormat.HTML;
                                break;
                            case 3:
                                convert = PDFConvert.Common.Enums.ConvertFormat.PPT;
                                break;
                            case 4:
                                convert = PDFConvert.Common.Enums.ConvertFormat.PNG;
                                break;
                            case 5:
                                convert = PDFConvert.Common.Enums.ConvertFormat.XML;
                                break;
                            case 6:
                                convert = PDFConvert.Common.Enums.ConvertFormat.JIGHG;
                                break;
                        }
                        break;
                    case PDFConvertPage.FileConvertPDF:
                        switch (child)
                        {
                            case 0:
                            case 1:
                                convert = PDFConvert.Common.Enums.ConvertFormat.OFD;
                                break;
                            case 2:
                                convert = PDFConvert.Common.Enums.ConvertFormat.WORD;
                                break;
                            case 3:
                                convert = PDFConvert.Common.Enums.ConvertFormat.TXT;
                                break;
                            case 4:
                                convert = PDFConvert.Common.Enums.ConvertFormat.EPUB;
                                break;
                        }
                        break;
                    case PDFConvertPage.OfficeFileConvert:
                        switch (child)
                        {
                            case 0:
                            case 1:
                                convert = Common.Enums.ConvertFormat.DOCM;
                                break;
                            case 2:
                                convert = Common.Enums.ConvertFormat.DOTM;
                                break;
                            case 3:
                                convert = Common.Enums.ConvertFormat.DOC;
                                break;
                            case 4:
                                convert = Common.Enums.ConvertFormat.DOTX;
                                break;
                            case 5:
                                convert = Common.Enums.ConvertFormat.DOCX;
                                break;
                        }
                        break;

                }
                return convert;
            }
            catch
            {
                return PDFConvert.Common.Enums.ConvertFormat.XLSX;
            }
        }
    }
}
