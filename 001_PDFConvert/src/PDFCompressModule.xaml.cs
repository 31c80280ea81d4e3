/*
 * Hosts a conversion page inside a window and ties it to shared singletons and to a host window
 * known only by its handle. The constructor subscribes to channel events and installs callbacks on
 * SystemInfos and FileConvertChannel. Conversion start and end toggle the add area and
 * m_IsConverting, which page switches check first. ActionForNonmemberAchieve runs per conversion
 * item, asks the host for permissions and may show a modal dialog on the UI dispatcher to decide
 * whether to proceed and whether to stamp the output. Host messages reach WndProc, and click
 * analytics are built here and forwarded to the host.
 */
using ValdeLia.Dialog;
using ValdeLia.Helper;
using ValdeLia.Model;
using ValdeLia.Utility.General;
using ValdeLia.Utility.SoftUtility;
using PDFConvert.Common;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using PDFConvert.CppInteractive;
using PDFConvert.Dialog;
using PDFConvert.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace PDFConvert
{
    /// <summary>
    /// PDFCompressModule.xaml 的交互逻辑
    /// </summary>
    public partial class PDFCompressModule : Window
    {
        /// <summary>
        /// 父窗口句柄
        /// </summary>
        public IntPtr ParentHwnd { get; set; }

        /// <summary>
        /// 是否正在转换
        /// </summary>
        private bool m_IsConverting = false;

        /// <summary>
        /// 当前使用的页面
        /// </summary>
        private PageFileList m_CurrentPage = null;

        #region 构造函数

        /// <summary>
        /// 初始化基本信息
        /// </summary>
        public static void InitSoftInfo()
        {
            //获取图片
            System.Drawing.Bitmap bmp = null;
            // Every manifest resource of the assembly is read as a resource table, and each entry
            // is checked for the logo key, compared in lower case on both sides. If several
            // entries match, the last one read wins. If none match, bmp stays null and null is
            // what gets passed to ImageSource conversion.
            Assembly assembly = Assembly.Load("PDFConvert");
            foreach (var res in assembly.GetManifestResourceNames())
            {
                using ResourceReader rr = new ResourceReader(assembly.GetManifestResourceStream(res));
                var enumerator = rr.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var entry = enumerator.Entry;
                    if (entry.Key.ToString().ToLower() == "Images/CompressLogo_40.png".ToLower())
                    {
                        // The bitmap is built straight from the entry's stream value.
                        bmp = new System.Drawing.Bitmap(entry.Value as Stream);
                    }
                }
            }

            String version = "v 2.3.3.0";

            // Registers the module's display name, internal name, logo, version and the remaining
            // identifying values in one model. Uninstall promotion is turned off through the
            // initializer.
            SoftInfoModel softInfo = new SoftInfoModel(
                "金舟压缩宝",
                "JZCompressMaster",
                ImagesUtility.ToImageSource(bmp),
                version,
                "233",
                "170",
                "YOUR_APP_KEY",
                "https://www.downloads.example/pdfzhuanhuan"
            )
            { IsUninstallPromotion = false };

            // InitUI later reads SoftUtility.SoftInfo.SoftName, which this call supplies, so this
            // static setup belongs before the window is constructed. Afterwards the config path is
            // pointed at a module-specific UserSetting.ini under ConfigPathFolder.
            SoftUtility.Init(softInfo, false);

            //更改配置文件
            ConfigHelper.SetConfigFullPath(Path.Combine(ConfigHelper.ConfigPathFolder, @"module-pdfConvert\UserSetting.ini"));
        }

        /// <summary>
        /// 转换文件列表
        /// </summary>
        private ObservableCollection<PDFConvert.Common.Models.ItemInfomation> m_ConvertList = new ObservableCollection<PDFConvert.Common.Models.ItemInfomation>();

        /// <summary>
        /// 锁对象
        /// </summary>
        private object m_LockObject = new object();

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public PDFCompressModule()
        {
            // Must run before InitUI, because InitUI calls ChangedPage, which navigates the named
            // frame defined in XAML.
            InitializeComponent();

            //窗口关闭事件
            this.Closed += PDFCompressModule_Closed;

            //窗口显示完毕事件
            this.ContentRendered += PDFCompressModule_ContentRendered;

            //加载窗口句柄事件
            this.SourceInitialized += PDFCompressModule_SourceInitialized;

            //注册相关事件
            SystemInfos.Singleton.ActionForNonmemberAchieve = ActionForNonmemberAchieve;
            // Plain assignments replace any callback a previous window left on these singletons.
            // The event lines use +=, so they add this window's handlers.
            FileConvertChannel.Singleton.SendBuriedCode = SendBuriedCode;
            FileConvertChannel.Singleton.DialogClosed += Singleton_DialogClosed;
            FileConvertChannel.Singleton.DialogOpened += Singleton_DialogOpened;
            FileConvertChannel.Singleton.StartConverted += Singleton_StartConverted;
            FileConvertChannel.Singleton.EndConverted += Singleton_EndConverted;

            //初始化界面
            InitUI();

            //初始化非会员可使用的功能值
            List<ConvertFormat> suppCnvt = new List<ConvertFormat>() {
                ConvertFormat.ofc_word,
                ConvertFormat.ofc_ppt,
                ConvertFormat.ofc_excel
            };
            // Seeds a trial counter for each of the three office formats, keyed by the enum name.
            // A key is added only when missing, so an existing count is not reset. For example, an
            // existing "ofc_word" of 1 stays 1, while a missing "ofc_ppt" gets
            // MaxUserOtherFeatures.
            foreach (var item in suppCnvt)
            {
                if (!SystemInfos.Singleton.MaxUserOtherFeaturesValue.ContainsKey(item.ToString()))
                {
                    SystemInfos.Singleton.MaxUserOtherFeaturesValue.Add(item.ToString(), SystemInfos.Singleton.MaxUserOtherFeatures);
                }
            }
        }

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        public PDFCompressModule(PDFConvert.Common.Enums.ConvertFormat convertFormat) : this()
        {
            // The parameterless constructor has already navigated to the Compress page in InitUI.
            // This call navigates again to the requested format, unless a conversion is running.
            ChangedPage(convertFormat);
        }
        #endregion

        /// <summary>
        /// 加载窗口句柄事件
        /// </summary>
        private void PDFCompressModule_SourceInitialized(object sender, EventArgs e)
        {
            //载入Hook
            HwndSource hWndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            // The hook can be added only once the window handle exists, which is why it happens in
            // SourceInitialized. It lets WndProc see the permission messages the host sends.
            if (hWndSource != null)
            {
                hWndSource.AddHook(WndProc);
            }
        }

        /// <summary>
        /// 窗口显示完毕事件
        /// </summary>
        private void PDFCompressModule_ContentRendered(object sender, EventArgs e)
        {
            //开启与主程序的交互
            SystemInfos.Singleton.ParentHwnd = this.ParentHwnd;
            // ParentHwnd is copied into both singletons only here, so the host must set it before
            // the content renders. Later changes to the property reach CheckedPermissions and
            // OnEndCall, which read it directly, but not the singletons.
            FileConvertChannel.Singleton.MainWindowParentHwnd = this.ParentHwnd;
        }

        /// <summary>
        /// 当前模块被切走
        /// </summary>
        public void OnEndCall()
        {
            // The mask is shown synchronously. The remaining work runs on a background task, so
            // this method returns before the queues are cleared and the config is saved.
            CppInteractiveManager.StartShady(this.ParentHwnd);//开启遮罩

            //清除类似Word，PPT，通道队列
            Task.Run(() =>
            {
                //清空队列
                FileConvertChannel.Singleton.ClearList(true, true);

                //保存配置文件信息
                SystemInfos.Singleton.SaveConfig();

                //取消遮罩
                CppInteractiveManager.EndShady(this.ParentHwnd);
                // Runs only after the mask has been removed, within the same task.
                CppInteractiveManager.Close(this.ParentHwnd);
            });
        }

        /// <summary>
        /// 模块内部转换类型发生改变时触发，返回值表示模块是否允许转换页面
        /// </summary>
        public bool OnChangedPageCall()
        {
            // Returning false vetoes the page change while a conversion runs.
            if (m_IsConverting)
            {
                FileConvertChannel.ShowMessage("正在转换，无法切换！", IsShowDialog: false);
                return false;
            }
            // With a null page, the lifted comparison null <= 0 is false, so the code falls
            // through to the prompt. An empty list (count 0) allows the switch without asking,
            // while a list of 3 files leads to the question.
            if (m_CurrentPage?.GetListCount() <= 0)
            {
                return true;
            }
            // The dialog's confirmation clears the list and allows the switch. Declining keeps the
            // files and vetoes the switch.
            if (FileConvertChannel.ShowMessage("是否从列表中移除所有文件?", IsShowDialog: true))
            {
                m_CurrentPage?.ClearList();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 拦截windows事件
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            // Enum.TryParse accepts any integer string, even values not defined in WM_USER_MSG, so
            // every message parses. Only the two listed values have an effect.
            if (Enum.TryParse(msg.ToString(), out WM_USER_MSG curMsg))
            {
                switch (curMsg)
                {
                    case WM_USER_MSG.WM_USER_INPUT_HAVE_ALL_ACCIMITY:
                    case WM_USER_MSG.WM_USER_INPUT_NOT_HAVE_ALL_ACCIMITY:
                        // Both messages take their value from wParam, not from which message
                        // arrived. A wParam of 1 grants full permissions and a wParam of 0 revokes
                        // them.
                        SoftUtility.SoftInfo.AllPermissions = (int)wParam > 0;
                        break;
                    default:
                        break;
                }
            }

            // handled is never set, so WPF goes on processing every message normally.
            return IntPtr.Zero;
        }

        #region 界面交互模块

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitUI()
        {
            // 将视图显示界面绑定到显示定制数据
            this.DataContext = SystemInfos.Singleton;

            //重置操作线程到主线程
            SoftUtility.ResetDispatcher();

            // 获取导出路径
            string outputPath = SystemInfos.Singleton.OutputDir;
            // 导出路径为空时使用桌面下的默认文件夹
            if (string.IsNullOrEmpty(outputPath))
            {
                // An empty setting becomes the Desktop folder plus SoftName.
                SystemInfos.Singleton.OutputDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), SoftUtility.SoftInfo.SoftName);
            }
            //根据本地配置导出路径，增加一级文件夹
            else if (!outputPath.EndsWith(SoftUtility.SoftInfo.SoftName) && !outputPath.EndsWith(SoftUtility.SoftInfo.SoftName + "\\"))
            {
                // A configured "D:\Out" becomes "D:\Out\<SoftName>". A path already ending in
                // SoftName, with or without a trailing backslash, is left as it is, so repeated
                // calls don't nest the folder again.
                SystemInfos.Singleton.OutputDir = Path.Combine(outputPath, SoftUtility.SoftInfo.SoftName);
            }

            //改变页面
            ChangedPage(ConvertFormat.Compress);
        }
        #endregion

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        private void PDFCompressModule_Closed(object sender, EventArgs e)
        {
            // The channel flag is set before the preview folder is removed.
            FileConvertChannel.Singleton.IsAppExist = true;

            //删除临时预览文件
            if (Directory.Exists(Path.Combine(ConfigHelper.ConfigPathFolder, @"PreviewImage\")))
            {
                // Delete(true) removes the PreviewImage folder together with all of its contents.
                DirectoryInfo PathInfo = new DirectoryInfo(Path.Combine(ConfigHelper.ConfigPathFolder, @"PreviewImage\"));
                PathInfo.Delete(true);
            }
        }

        /// <summary>
        /// 打开弹窗
        /// </summary>
        private void Singleton_DialogOpened(object sender, EventArgs e)
        {
            // The overlay covers the window for as long as a channel dialog stays open.
            markLayer.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// 弹窗关闭
        /// </summary>
        private void Singleton_DialogClosed(object sender, EventArgs e)
        {
            // Hides the overlay that DialogOpened showed.
            markLayer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 结束转换事件
        /// </summary>
        private void Singleton_EndConverted(object sender, EventArgs e)
        {
            // The UI is re-enabled only when the channel reports the whole run finished. One item
            // ending while others remain keeps adding and page switching blocked.
            if (FileConvertChannel.Singleton.IsFinished)
            {
                SetConverterEnabled(true);
            }
        }

        /// <summary>
        /// 开始转换事件
        /// </summary>
        private void Singleton_StartConverted(object sender, EventArgs e)
        {
            // Disables adding files and marks the window as converting.
            SetConverterEnabled(false);
        }

        /// <summary>
        /// 设置转换器是否可用
        /// </summary>
        private void SetConverterEnabled(bool isEnabled)
        {
            // Channel events may be raised off the UI thread, so the change is marshalled. Invoke
            // is synchronous, so m_IsConverting is updated before the event handler returns, and
            // it always stays the inverse of AddArea.IsEnabled.
            Dispatcher.Invoke(() =>
            {
                AddArea.IsEnabled = isEnabled;
                m_IsConverting = !isEnabled;
            });
        }

        /// <summary>
        /// 点击添加文件事件
        /// </summary>
        private void BtnAddFile_Click(object sender, RoutedEventArgs e)
        {
            // m_CurrentPage comes from an "as" cast in ChangedPage. The add, folder and clear
            // buttons all forward to whatever page it holds.
            m_CurrentPage.BtnAddFile_Click(sender, e);
        }

        /// <summary>
        /// 点击添加文件夹事件
        /// </summary>
        private void BtnAddFolder_Click(object sender, RoutedEventArgs e)
        {
            // Forwards to the current page's folder handler.
            m_CurrentPage.BtnAddFolder_Click(sender, e);
        }

        /// <summary>
        /// 点击清除所有文件事件
        /// </summary>
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            //如果程序处于运行中状态，则不进行相应操作
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                // Checks the channel's IsFinished rather than m_IsConverting, then returns without
                // clearing.
                FileConvertChannel.ShowMessage("当前有任务正在执行，无法进行操作", IsShowDialog: false);
                return;
            }
            // Reached only when the channel reports no running task.
            m_CurrentPage.BtnClear_Click(sender, e);
        }

        /// <summary>
        /// 改变转换页面
        /// </summary>
        public void ChangedPage(ConvertFormat convertFormat)
        {
            // Switching pages mid-conversion is refused with a non-modal message.
            if (m_IsConverting)
            {
                FileConvertChannel.ShowMessage("当前有任务正在执行，无法进行操作", IsShowDialog: false);
                return;
            }

            // Refreshes SoftInfo.AllPermissions from the host before the new page is shown.
            CheckedPermissions();

            // The channel supplies the page for the format. If it is not a PageFileList, the "as"
            // cast yields null.
            m_CurrentPage = FileConvertChannel.Singleton.GetPage(convertFormat, typeof(PageFileList)) as PageFileList;
            // ActionForNonmemberAchieve and the analytics builder both switch on CurrentConverter,
            // so it must match the page being shown.
            SystemInfos.Singleton.CurrentConverter = convertFormat;

            // Shows the new page in the frame.
            frmPage.Navigate(m_CurrentPage);
        }


        /// <summary>
        /// 重新更新子类模块上下文
        /// </summary>
        private void FrmPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // WPF Frame content does not inherit the frame's DataContext, so it is copied into the
            // page by hand whenever the frame's context changes.
            if (!(frmPage.Content is FrameworkElement FrmElement))
            {
                return;
            }
            FrmElement.DataContext = frmPage.DataContext;
        }

        /// <summary>
        /// 窗口载入完成后更新子类模块
        /// </summary>
        private void FrmPage_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // A page reached by navigation gets the frame's DataContext the same way once loading
            // completes.
            if (!(frmPage.Content is FrameworkElement FrmElement))
            {
                return;
            }
            FrmElement.DataContext = frmPage.DataContext;
        }

        #region 非会员成就逻辑

        /// <summary>
        /// 非会员成就提示
        /// </summary>
        /// <param name="convert">转换项实例类</param>
        public bool ActionForNonmemberAchieve(AbstractConvert convert)
        {
            // Re-reads permissions from the host for every item, so a membership bought during a
            // run takes effect on later items.
            CheckedPermissions();

            // Formats outside every case below fall through to the default branch, return true and
            // leave IsNeedToAddStamp untouched.
            bool result = true;
            // Members skip all dialogs and are never stamped.
            if (SoftUtility.SoftInfo.AllPermissions)
            {
                convert.IsNeedToAddStamp = false;
                return true;
            }
            //初始化水印名称
            Globals.WaterContent = "金舟压缩宝";

            // There are three groups of formats. The first limits trial output to pages, the
            // second adds a watermark, and the third draws on a per-format trial count.
            switch (SystemInfos.Singleton.CurrentConverter)
            {
                case ConvertFormat.Text2Pdf:
                case ConvertFormat.Ebook2Pdf:
                case ConvertFormat.Eml2Pdf:
                case ConvertFormat.Pic2Pdf:
                case ConvertFormat.WebPage2Pdf:
                case ConvertFormat.Img2SVG:
                case ConvertFormat.Img2DDS:
                case ConvertFormat.Img2HDR:
                case ConvertFormat.Img2MPO:
                case ConvertFormat.Img2XPM:
                    // The lock serializes callers, so only one dialog is open at a time, and a
                    // cached answer is written before the next caller reads it.
                    lock (m_LockObject)
                    {
                        // In a run-for-one batch, once an answer is cached, every later item
                        // reuses it and no dialog is shown again.
                        if (FileConvertChannel.Singleton.IsRunForOne && FileConvertChannel.Singleton.RunForOneCheckedValue.ContainsKey("result"))
                        {
                            result = (bool)FileConvertChannel.Singleton.RunForOneCheckedValue["result"];
                        }
                        else
                        {
                            // Invoke blocks this thread until the dialog closes. The lambda writes
                            // result through the closure, and its return leaves only the lambda.
                            SoftUtility.Dispatcher.Invoke(new Action(() =>
                            {
                                var dlg = new DlgNonmemberTipsWithImage(new DlgNonmemberTipsWithImageViewModel()
                                {
                                    VipImageTips = "完整文件",
                                    TrialImageTips = $"文件第{SystemInfos.Singleton.MaxPage}页",
                                    CancelButtonText = "继续试用",
                                    TrialTipsBeforeBuyMembership = $"试用仅能转换第{SystemInfos.Singleton.MaxPage}页，完美转换请",
                                    TrialImage = new BitmapImage(new Uri("pack://Application:,,,/PDFConvert;component/Images/Dialog/image_trialPage.png")),
                                    VipImage = new BitmapImage(new Uri("pack://Application:,,,/PDFConvert;component/Images/Dialog/image_vipPage.png"))
                                });

                                // A declined dialog yields false, unless AllPermissions is already
                                // true when the dialog closes.
                                if (dlg.ShowDialog() != true && !SoftUtility.SoftInfo.AllPermissions)
                                {
                                    result = false;
                                    return;
                                }
                            }));
                            // The first answer of a run-for-one batch is stored under "result" for
                            // the items that follow.
                            if (FileConvertChannel.Singleton.IsRunForOne && !FileConvertChannel.Singleton.RunForOneCheckedValue.ContainsKey("result"))
                            {
                                FileConvertChannel.Singleton.RunForOneCheckedValue.Add("result", result);
                            }
                        }
                    }
                    // This group never sets IsNeedToAddStamp, so the item keeps whatever value it
                    // already had.
                    break;
                case ConvertFormat.Img2TIF:
                case ConvertFormat.Img2TGA:
                case ConvertFormat.Img2RAS:
                case ConvertFormat.Img2PDF:
                case ConvertFormat.Pdf2Img:
                case ConvertFormat.Compress:
                    // Uses the same caching scheme as the page-limited group, under the same lock.
                    lock (m_LockObject)
                    {
                        if (FileConvertChannel.Singleton.IsRunForOne && FileConvertChannel.Singleton.RunForOneCheckedValue.ContainsKey("result"))
                        {
                            result = (bool)FileConvertChannel.Singleton.RunForOneCheckedValue["result"];
                        }
                        else
                        {
                            SoftUtility.Dispatcher.Invoke(new Action(() =>
                            {
                                //增加非会员转换功能受限提示
                                DlgNonmemberTipsWithImageViewModel viewModel = new DlgNonmemberTipsWithImageViewModel()
                                {
                                    VipImageTips = "完美转换",
                                    TrialImageTips = $"仅第{SystemInfos.Singleton.MaxPage}页+水印",
                                    CancelButtonText = "继续试用",
                                    TrialTipsBeforeBuyMembership = $"试用仅能转换第{SystemInfos.Singleton.MaxPage}页，且会带有官方水印，完美转换请",
                                    TrialImage = new BitmapImage(new Uri("pack://Application:,,,/PDFConvert;component/Images/Dialog/image_trialStamp.png")),
                                    VipImage = new BitmapImage(new Uri("pack://Application:,,,/PDFConvert;component/Images/Dialog/image_vipPage.png"))
                                };
                                // Img2PDF and Compress replace the page-limit wording and images
                                // with watermark-only ones.
                                if (SystemInfos.Singleton.CurrentConverter == ConvertFormat.Img2PDF)
                                {
                                    viewModel.VipImageTips = "无水印";
                                    viewModel.TrialImageTips = "带水印";
                                    viewModel.CancelButtonText = "继续试用";
                                    viewModel.TrialTipsBeforeBuyMembership = "试用转换文件含水印，无水印转换请";
                                    viewModel.TrialImage = new BitmapImage(new Uri("pack://Application:,,,/PDFConvert;component/Images/Dialog/image_vipStampOfCompress.png"));
                                    viewModel.VipImage = new BitmapImage(new Uri("pack://Application:,,,/PDFConvert;component/Images/Dialog/image_vipStamp.png"));
                                }
                                else if (SystemInfos.Singleton.CurrentConverter == ConvertFormat.Compress)
                                {
                                    viewModel.VipImageTips = "无水印";
                                    viewModel.TrialImageTips = "带水印";
                                    viewModel.CancelButtonText = "继续试用";
                                    viewModel.TrialTipsBeforeBuyMembership = "试用压缩文件含水印，无水印压缩请";
                                    viewModel.TrialImage = new BitmapImage(new Uri("pack://Application:,,,/PDFConvert;component/Images/Dialog/image_vipStampOfCompress.png"));
                                    viewModel.VipImage = new BitmapImage(new Uri("pack://Application:,,,/PDFConvert;component/Images/Dialog/image_vipStamp.png"));
                                }

                                DlgNonmemberTipsWithImage dlg = new DlgNonmemberTipsWithImage(viewModel);

                                // Unlike the other groups, no permission check is made here. It
                                // happens after the lock.
                                if (dlg.ShowDialog() != true)
                                {
                                    result = false;
                                }
                            }));
                            if (FileConvertChannel.Singleton.IsRunForOne && !FileConvertChannel.Singleton.RunForOneCheckedValue.ContainsKey("result"))
                            {
                                FileConvertChannel.Singleton.RunForOneCheckedValue.Add("result", result);
                            }
                        }
                    }
                    // Permissions are read again after the dialog. A member gets true and no
                    // stamp. Anyone else is stamped, and result keeps the dialog's answer, so
                    // declining still returns false.
                    if (SoftUtility.SoftInfo.AllPermissions)
                    {
                        result = true;
                        convert.IsNeedToAddStamp = false;
                    }
                    else
                    {
                        convert.IsNeedToAddStamp = true;
                    }
                    break;
                case ConvertFormat.Img2BMP:
                case ConvertFormat.Img2ICO:
                case ConvertFormat.Img2MAT:
                case ConvertFormat.Img2JPC:
                case ConvertFormat.Img2J2K:
                case ConvertFormat.Img2JP2:
                case ConvertFormat.Img2JPEG2000:
                case ConvertFormat.ofc_word:
                case ConvertFormat.ofc_excel:
                case ConvertFormat.ofc_ppt:
                    // The trial count is read, checked and written back under one lock, so
                    // concurrent items cannot both spend the same count.
                    lock (m_LockObject)
                    {
                        // A format with no counter entry starts at 0, so a non-member always gets
                        // false for it.
                        int trialTimes = 0;
                        if (SystemInfos.Singleton.MaxUserOtherFeaturesValue.ContainsKey(SystemInfos.Singleton.CurrentConverter.ToString()))
                        {
                            trialTimes = SystemInfos.Singleton.MaxUserOtherFeaturesValue[SystemInfos.Singleton.CurrentConverter.ToString()];
                        }

                        // A cached batch answer skips the dialog but not the count check below.
                        if (FileConvertChannel.Singleton.IsRunForOne && FileConvertChannel.Singleton.RunForOneCheckedValue.ContainsKey("result"))
                        {
                            result = (bool)FileConvertChannel.Singleton.RunForOneCheckedValue["result"];
                        }
                        else
                        {
                            SoftUtility.Dispatcher.Invoke(new Action(() =>
                            {
                                DlgNonmemberTipsViewModel viewModel = new DlgNonmemberTipsViewModel()
                                {
                                    TrialTimes = SystemInfos.Singleton.MaxUserOtherFeatures,
                                    RemainingTrialTimes = trialTimes
                                };
                                // Shows the total allowance, the count left, and that this use
                                // costs one.
                                viewModel.PurchaseTips = $"非会员用户仅能试用{viewModel.TrialTimes}次，您还剩{viewModel.RemainingTrialTimes}次试用机会，本次使用将会消耗1次机会，是否继续？";
                                DlgNonmemberTips dlg = new DlgNonmemberTips(viewModel);

                                if (dlg.ShowDialog() != true && !SoftUtility.SoftInfo.AllPermissions)
                                {
                                    result = false;
                                    return;
                                }
                            }));
                            if (FileConvertChannel.Singleton.IsRunForOne && !FileConvertChannel.Singleton.RunForOneCheckedValue.ContainsKey("result"))
                            {
                                FileConvertChannel.Singleton.RunForOneCheckedValue.Add("result", result);
                            }
                        }
                        // A member proceeds without spending a count. An accepted dialog with a
                        // count left spends one. Anything else gets false. In a run-for-one batch
                        // where true was cached with a count of 2, item one leaves 1, item two
                        // leaves 0 and item three gets false.
                        if (SoftUtility.SoftInfo.AllPermissions)
                        {
                            result = true;
                            convert.IsNeedToAddStamp = false;
                        }
                        else if (result && trialTimes > 0)
                        {
                            //完成操作，已经减少试用次数
                            trialTimes--;
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                        //记录文件消耗试用次数
                        if (SystemInfos.Singleton.MaxUserOtherFeaturesValue.ContainsKey(SystemInfos.Singleton.CurrentConverter.ToString()))
                        {
                            // The count is written back only when the key already exists, as it
                            // does for the office formats seeded in the constructor.
                            SystemInfos.Singleton.MaxUserOtherFeaturesValue[SystemInfos.Singleton.CurrentConverter.ToString()] = trialTimes;
                        }
                    }
                    break;
                default:
                    break;
            }

            // Also returns the default true for formats outside every group.
            return result;
        }
        #endregion

        #region 与主程序交互
        /// <summary>
        /// 确认是否具有操作权限
        /// </summary>
        /// <param name="whetherToPopUp">当判断结果无权限时是否弹窗确认（会员中心）</param>
        /// <returns></returns>
        public bool CheckedPermissions(bool whetherToPopUp = false)
        {
            // Without a host handle the answer is false and the host is not asked.
            bool result1 = false;
            if (ParentHwnd != IntPtr.Zero)
            {
                // The host decides whether a membership prompt appears, depending on
                // whetherToPopUp.
                SoUIReturnEnum result2 = CppInteractiveManager.GetAllPermissions(ParentHwnd, whetherToPopUp);
                // An interrupted query counts as no permission, and only S_OK grants it.
                if (result2 == SoUIReturnEnum.S_INTERRUPT)
                {
                    result1 = false;
                }
                else
                {
                    result1 = (result2 == SoUIReturnEnum.S_OK);
                }
            }
            else
            {
                result1 = false;
            }
            // Each call overwrites AllPermissions, so a value set earlier by a WndProc message
            // lasts only until the next check.
            SoftUtility.SoftInfo.AllPermissions = result1;

            return result1;
        }

        /// <summary>
        /// 获取点击按钮时埋的点数据
        /// </summary>
        /// <param name="buttonName">按钮名字</param>
        /// <param name="convertList">当前转换列表</param>
        /// <returns></returns>
        public DataCollectionModel GetDataCollectionModelWithClick(string buttonName, List<ItemInfomation> convertList)
        {
            // Builds a click event tagged with the description of the current converter.
            DataCollectionModel dcModel = new DataCollectionModel(DataCollectionLogTypeEnum.action, DataCollectionLogContentTypeEnum.click);
            DataCollectionExtDataWithClickModelOfJZCompressMaster ext_data = new DataCollectionExtDataWithClickModelOfJZCompressMaster()
            {
                Function_module = GeneralUtility.GetDescriptionByEnum(SystemInfos.Singleton.CurrentConverter)
            };
            // Format and strength are taken only for a non-empty list, and only from its first
            // item. A null or empty list leaves both unset.
            if (convertList != null && convertList.Count > 0)
            {
                switch (SystemInfos.Singleton.CurrentConverter)
                {
                    case ConvertFormat.ofc_word:
                        ext_data.Export_format = SystemInfos.Singleton.GetDocumentExt();
                        ext_data.CompressiveStrength = convertList[0].OfficeOptions.WordCompressQuality.ToString();
                        break;
                    case ConvertFormat.ofc_excel:
                        ext_data.Export_format = SystemInfos.Singleton.GetDocumentExt();
                        ext_data.CompressiveStrength = convertList[0].OfficeOptions.ExcelCompressQuality.ToString();
                        break;
                    case ConvertFormat.ofc_ppt:
                        ext_data.Export_format = SystemInfos.Singleton.GetDocumentExt();
                        ext_data.CompressiveStrength = convertList[0].OfficeOptions.PPTCompressQuality.ToString();
                        break;
                    case ConvertFormat.Compress:
                        ext_data.Export_format = ".pdf";
                        ext_data.CompressiveStrength = convertList[0].OfficeOptions.PDFCompressQuality.ToString();
                        break;
                    default:
                        ext_data.Export_format = "";
                        break;
                }
            }
            // The compression mode is recorded whatever the list holds.
            ext_data.CompressMode = SystemInfos.Singleton.CompressionMode.ToString();

            dcModel.log_content.ext_data = ext_data;
            dcModel.log_content.button = buttonName;
            return dcModel;
        }

        /// <summary>
        /// 发送埋点信息
        /// </summary>
        /// <param name="type">埋点类型</param>
        /// <param name="args">参数列表</param>
        public void SendBuriedCode(DataCollectionLogContentTypeEnum type, List<object> args)
        {
            // Only click events are handled. Any other type builds nothing and sends nothing.
            DataCollectionModel dcModel = null;
            if (type == DataCollectionLogContentTypeEnum.click)
            {
                // args[0] must be the button name. A second argument that is not a
                // List<ItemInfomation> becomes null, which the builder accepts.
                dcModel = GetDataCollectionModelWithClick((string)args[0], args[1] as List<ItemInfomation>);
            }

            if (dcModel != null)
            {
                // The event goes to the host through the window's own ParentHwnd.
                CppInteractiveManager.SendBuriedCode(ParentHwnd, dcModel);
            }
        }

        #endregion
    }
}
