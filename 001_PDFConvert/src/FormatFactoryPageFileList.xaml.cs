/*
 * Runs the file list page for one conversion format. Files arrive from the open dialog, a folder,
 * a drop or, on Loaded, the shared SystemInfos.CurrentConverterFileList; each accepted file gets a
 * background LoadDocumentPages that counts pages, asks for a password or drops the file, then adds
 * it to the shared list under CurrentConverterListLock. m_ConvertList feeds the grid and
 * m_FileNameList holds the same source paths for duplicate checks, so every add or remove touches
 * both. StartConvert picks the checked rows and hands them, by format, to a FileConvertChannel
 * method or a dialog, while the setting controls write through to SystemInfos.
 */
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using PDFConvert.Common;
using PDFConvert.Common.Converters;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using PDFConvert.CppInteractive;
using PDFConvert.Dialog;
using ValdeLia.Model;
using ValdeLia.UserControls;
using ValdeLia.Utility.General;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ValdeLia.Utility.SoftUtility;

namespace PDFConvert
{
    /// <summary>
    /// FormatFactoryPageFileList.xaml 的交互逻辑,文件选择功能窗口
    /// </summary>
    public partial class FormatFactoryPageFileList : Page
    {
        /// <summary>
        /// 转换类型
        /// </summary>
        private ConvertFormat m_ConvertFormat;

        /// <summary>
        /// 文件信息列表
        /// </summary>
        private ObservableCollection<ItemInfomation> m_ConvertList = new ObservableCollection<ItemInfomation>();

        /// <summary>
        /// 文件转换处理类
        /// </summary>
        private AbstractConvert m_Convert;

        private object m_LockObject = new object();

        /// <summary>
        /// 文件名集合
        /// </summary>
        private List<string> m_FileNameList = new List<string>();

        private Queue<ItemInfomation> m_Queue = new Queue<ItemInfomation>();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="format">转换格式</param>
        public FormatFactoryPageFileList(ConvertFormat format)
        {
            InitializeComponent();

            // The converter is made once from the format and shared by every row this page adds,
            // through each row's Converter.
            m_ConvertFormat = format;
            m_Convert = ConvertFactory.CreateConvert(format);

            // 绑定数据源
            dataFileList.ItemsSource = m_ConvertList;

            //注册事件
            this.Unloaded += new RoutedEventHandler(PageFileList_Unloaded);
            // StartConverted is added once for the page's lifetime, while EndConverted is added in
            // Loaded and removed in Unloaded, so a page shown again does not stack that handler.
            FileConvertChannel.Singleton.StartConverted += new EventHandler<EventArgs>(Singleton_StartConverted);
            // Keeps FileIndex numbering in step with list order after every add, remove, move or
            // clear.
            m_ConvertList.CollectionChanged += new NotifyCollectionChangedEventHandler(ConvertList_CollectionChanged);
            this.Loaded += new RoutedEventHandler(PageFileList_Loaded);
        }

        /// <summary>
        /// 清空文件列表
        /// </summary>
        public void ClearFileList()
        {
            // Clears only this page's two lists; ClearList below also empties the shared
            // SystemInfos list.
            m_ConvertList.Clear();
            m_FileNameList.Clear();
        }

        public int GetListCount()
        {
            return m_ConvertList.Count;
        }

        /// <summary>
        /// Each time the page is shown it restores the option buttons from SystemInfos, then
        /// rebuilds the grid from the shared file list so the rows match what that list now holds.
        /// </summary>
        private void PageFileList_Loaded(object sender, RoutedEventArgs e)
        {
            //更新配置
            if (SystemInfos.Singleton.IsOutNewDocument)
            {
                OutNewDocument.IsChecked = true;
            }
            else
            {
                OutOldDocument.IsChecked = true;
            }

            if (SystemInfos.Singleton.IsDocConvertOfSpeed)
            {
                SpeedMode.IsChecked = true;
            }
            else
            {
                CompatibilityMode.IsChecked = true;
            }

            if (SystemInfos.Singleton.IsAutomaticallyPaginate)
            {
                AutomaticallyPaginate.IsChecked = true;
            }
            else
            {
                PaginationByWorkbook.IsChecked = true;
            }

            // The settings panel is enabled again on each load, and EndConverted is subscribed
            // again after Unloaded removed it.
            SettingPanel.IsEnabled = true;
            FileConvertChannel.Singleton.EndConverted += new EventHandler<EventArgs>(Singleton_EndConverted);

            //获取主程序存储的文件
            List<ItemInfomation> lstTemp;
            // Copy under the lock and work on the copy, so the long loops below never hold
            // CurrentConverterListLock.
            lock (SystemInfos.Singleton.CurrentConverterListLock)
            {
                lstTemp = SystemInfos.Singleton.CurrentConverterFileList.Select(x => x).ToList();
            }

            //已经取消的从列表删除
            for (int i = m_ConvertList.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift rows not yet visited; ToList never
                // returns null, so an empty shared list clears both local lists on the first pass.
                if (lstTemp == null || lstTemp.Count == 0)
                {
                    m_ConvertList.Clear();
                    m_FileNameList.Clear();
                }
                else if (!lstTemp.Any(x => x.SourceFilePath == m_ConvertList[i].SourceFilePath && x.Status != StatusType.Canceled))
                {
                    // A row stays only if the shared list holds its path with a status other than
                    // Canceled, which is Remove's value 7 rather than Cancel's 6.
                    m_FileNameList.Remove(m_ConvertList[i].SourceFilePath);
                    m_ConvertList.RemoveAt(i);
                }
            }

            //刚进入页面时添加
            foreach (ItemInfomation item in lstTemp)
            {
                // 获取文件的文件路径
                string strFilePath = item.SourceFilePath;
                // 获取文件的扩展名
                string extension = Path.GetExtension(strFilePath);
                // 获取文件名
                string name = Path.GetFileName(strFilePath);

                // Only files the converter accepts for this format are taken, and each is reset to
                // a fresh, checked, whole-document state; these are the shared list's own objects,
                // so the reset changes them there too.
                if (m_Convert.ChekFileExt(extension, m_ConvertFormat))
                {
                    item.Converter = m_Convert;
                    item.Status = StatusType.Init;
                    item.PersentValue = 0;
                    item.PersentPercentStr = "0%";
                    item.ItemIsChecked = true;
                    item.PageRangeSave = "全部";
                    item.PageRangeSaveShow = "全部";
                    item.Error = null;

                    // The reset above runs before this check, so a file already in the grid is
                    // reset in place but not added again.
                    if (!m_FileNameList.Contains(strFilePath))
                    {
                        m_ConvertList.Add(item);
                        m_FileNameList.Add(item.SourceFilePath);

                        //获取页数比较耗时的放后面
                        Task.Factory.StartNew(() => LoadDocumentPages(item));
                    }
                }
            }

            // Runs after the rows are in place, so the select-all box and name widths reflect the
            // rebuilt list.
            InitUI();
        }

        private void PageFileList_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a newly made delegate works because delegates compare equal by target and
            // method.
            FileConvertChannel.Singleton.EndConverted -= new EventHandler<EventArgs>(Singleton_EndConverted);
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitUI()
        {
            FileCheckedChanged();
            FileNameWidthChanged();

            //仅输出PDF
            if (m_ConvertFormat == ConvertFormat.OfficeToPdf)
            {
                // OfficeToPdf shares PdfSplit's value 4, so this runs on the PDF split page; index
                // 1 is the one PdfSplitMode_Changed treats as splitting every N pages.
                PdfSplitMode.SelectedIndex = 1;
            }

            //压缩文件大小
            NumEdit.Value = SystemInfos.Singleton.CompressionStrength;
            // The casts rely on the combo item order matching the enum order: 按级别 0, 自定义 1; 轻度 0,
            // 中度 1, 高度 2.
            CompressMode.SelectedIndex = (int)SystemInfos.Singleton.CompressionMode;
            CompressStrength.SelectedIndex = (int)SystemInfos.Singleton.CompressionLevel;
        }

        /// <summary>
        /// 选择按钮点击事件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void BtnBrowser_Click(object sender, RoutedEventArgs e)
        {
            string result = SelectFolder();
            // A cancelled picker gives null and changes nothing.
            if (result != null)
            {
                string strerr = "";
                // strerr comes back through ref and is the text shown when the folder check fails.
                if (!FileConvertChannel.IsDirHaveRight(result, ref strerr))
                {
                    FileConvertChannel.ShowMessage(strerr, false);
                    return;
                }

                // Output goes to a subfolder named after SoftName inside the chosen folder, e.g.
                // choosing D:\Out yields D:\Out plus that folder, and custom path mode is switched
                // off.
                SystemInfos.Singleton.OutputDir = Path.Combine(result, SoftUtility.SoftInfo.SoftName);
                SystemInfos.Singleton.OnPropertyChanged("OutputDir");
                SystemInfos.Singleton.IsCustomPathMode = false;
            }
        }

        /// <summary>
        /// Returns the picked folder path, or null on any dialog result other than Ok.
        /// </summary>
        public string SelectFolder()
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog { IsFolderPicker = true };
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                return dialog.FileName;
            }

            return null;
        }

        /// <summary>
        /// 转换开始事件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void Singleton_StartConverted(object sender, EventArgs e)
        {
            // Dispatcher.Invoke applies the change on the page's UI thread whichever thread raises
            // the event; the settings stay locked while a conversion runs.
            this.Dispatcher.Invoke(() =>
            {
                this.SettingPanel.IsEnabled = false;
            });
        }

        /// <summary>
        /// 转换停止事件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void Singleton_EndConverted(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Unlocks the settings locked by StartConverted and clears the select-all box.
                this.SettingPanel.IsEnabled = true;
                this.AllFileChecked.IsChecked = false;
                SystemInfos.Singleton.OnPropertyChanged("CurrentConverterShow");
            });
        }

        /// <summary>
        /// 列表改变事件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void ConvertList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //重排序
            for (int i = 0; i < m_ConvertList.Count; i++)
            {
                // Numbers are 1-based: after the third row moves to the top it becomes 1, and the
                // former first and second rows become 2 and 3.
                m_ConvertList[i].FileIndex = i + 1;
            }
        }

        /// <summary>
        /// 开始转换
        /// </summary>
        /// <param name="itemInfomations">要转换的队列</param>
        public void StartConvert(List<ItemInfomation> itemInfomations = null)
        {
            // An empty grid stops here even when an explicit list is passed; with a null argument
            // the whole grid is considered, while Image_PreviewMouseLeftButtonUp passes a one-row
            // list.
            if (m_ConvertList.Count <= 0)
            {
                FileConvertChannel.ShowMessage("请先添加要转换的文件", false);
                return;
            }

            List<ItemInfomation> selectList = new List<ItemInfomation>();
            // loadingPageList only decides whether to stop; selectList holds what is converted.
            List<ItemInfomation> loadingPageList = new List<ItemInfomation>();

            // 需要处理待添加文件
            List<ItemInfomation> sourceList = itemInfomations != null ? itemInfomations : new List<ItemInfomation>(m_ConvertList);
            //检查是否有重复的文件，添加到队列
            Dictionary<string, int> itemCountByName = new Dictionary<string, int>();
            for (int i = 0; i < sourceList.Count; i++)
            {
                ItemInfomation item = sourceList[i];
                // An Init row counts even when unchecked, so it can block the start while still
                // being read; only checked rows are queued. E.g. row A (Init, unchecked, 读取中) and
                // row B (checked, ready) stop the start with the reading message.
                if (item.Status == StatusType.Init || item.ItemIsChecked)
                {
                    if (item.TotalPagesStr == "读取中")
                    {
                        loadingPageList.Add(item);
                    }
                    else if (item.ItemIsChecked)
                    {
                        // 初始化
                        item.Status = StatusType.Waiting;
                        // Each queued row is set to Waiting with progress 0 before the checks that
                        // follow.
                        item.PersentValue = 0;
                        selectList.Add(item);

                        //统计同名文件个数
                        string name = Path.GetFileNameWithoutExtension(item.SourceFilePath);
                        // Names are counted without folder or extension, so C:\a\x.pdf and
                        // D:\x.docx both count as "x".
                        if (itemCountByName.ContainsKey(name))
                        {
                            itemCountByName[name]++;
                        }
                        else
                        {
                            itemCountByName.Add(name, 1);
                        }
                    }
                }
            }

            // One row still being read aborts the whole start, even if every other row is ready.
            if (loadingPageList.Count > 0)
            {
                FileConvertChannel.ShowMessage("当前文件页面正在读取中，请读取结束后再进行转换操作。", false);
                return;
            }

            // A start with no checked rows stops with a prompt.
            if (selectList.Count <= 0)
            {
                FileConvertChannel.ShowMessage("请勾选需要转换的文件!", false);
                return;
            }

            //检查重名文件
            if (SystemInfos.Singleton.IsCustomPathMode)
            {
                // Duplicate names are checked only in custom path mode.
                foreach (var count in itemCountByName.Values)
                {
                    if (count > 1)
                    {
                        FileConvertChannel.ShowMessage("当前转换列表中有相同的文件，请检查!", false);
                        return;
                    }
                }
            }

            //图片转PDF或者PDF转图片
            if (m_ConvertFormat == ConvertFormat.ImgToPdf || m_ConvertFormat == ConvertFormat.PDFToImg && SystemInfos.Singleton.IsCombineImagesToPDF)
            {
                // 当时当按钮为全部合并时，添加的文件数必须大于1才能转换
                if (selectList.Count <= 1)
                {
                    // Reached for ImgToPdf, or for PDFToImg with IsCombineImagesToPDF set, since
                    // && binds before || in the condition above; merging needs at least two rows,
                    // and NumberToChinese(2) puts 二 into the message.
                    FileConvertChannel.ShowMessage(string.Format("请添加{0}个或{0}个以上文件进行合并", Common.Utility.NumberToChinese(2)), false);
                    return;
                }

                FileConvertChannel.Singleton.RunForList(selectList.ToArray());
            }
            //进行加密
            else if (m_ConvertFormat == ConvertFormat.PDFEncrypt)
            {
                // One password dialog runs for the first selected row only; after it closes, that
                // row's OwnPassword is copied to every other selected row.
                WinPassword winPassword = new WinPassword(selectList[0].Converter, selectList[0], true);
                winPassword.ShowDialog();

                //设置密码保护
                List<ItemInfomation> newList = new List<ItemInfomation>();
                if (selectList.Count > 1)
                {
                    // Select mutates the items in place, so selectList and newList hold the same
                    // objects.
                    newList = selectList.Select(x =>
                    {
                        x.OwnPassword = selectList[0].OwnPassword;
                        return x;
                    }).ToList();
                }
                else if (selectList.Count == 1)
                {
                    newList.Add(selectList[0]);
                }

                //检查密码
                List<ItemInfomation> passwordNotList = newList.Where(x => string.IsNullOrWhiteSpace(x.OwnPassword)).ToList();
                // Rows left with an empty or whitespace password are marked SetPasswordError,
                // NeedDecrypt's value, and dropped from the list handed to RunForList.
                if (newList.Count <= 0 || passwordNotList.Count() > 0)
                {
                    newList = newList.Except(passwordNotList).ToList();
                    foreach (ItemInfomation itemInfo in passwordNotList)
                    {
                        itemInfo.Status = StatusType.SetPasswordError;
                    }
                }

                FileConvertChannel.Singleton.RunForList(newList.ToArray());
            }
            else if (m_ConvertFormat == ConvertFormat.PDFMerge)
            {
                // Merging hands every selected row to RunForList at once.
                FileConvertChannel.Singleton.RunForList(selectList.ToArray());
            }
            //水印
            else if (m_ConvertFormat == ConvertFormat.PDFStamp)
            {
                // The watermark dialog takes the rows and does the stamping itself; ShowDialog
                // blocks until it closes.
                DlgPdfStamp win = new DlgPdfStamp(selectList.ToArray());
                win.ShowDialog();
            }
            //添加到任务
            else
            {
                // Every other format queues its rows through AddConvert.
                FileConvertChannel.Singleton.AddConvert(selectList.ToArray());
            }

            SystemInfos.Singleton.OnPropertyChanged("CurrentConverterShow");
        }

        /// <summary>
        /// 获取相应转换格式的文件扩展名
        /// </summary>
        /// <returns>文本类型扩展名</returns>
        public string GetFileFilter()
        {
            // Returns the converter's filter text, the same one OpenFileDialog uses.
            return m_Convert.GetFileExt(m_ConvertFormat);
        }

        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        public void BtnAddFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog();
        }

        /// <summary>
        /// 打开文件夹
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void BtnOpenPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing output folder is created before Explorer opens it; an exception from
                // either step, such as an unusable path, shows the folder in an error message
                // instead.
                if (Directory.Exists(SystemInfos.Singleton.OutputDir))
                {
                    System.Diagnostics.Process.Start("explorer.exe", SystemInfos.Singleton.OutputDir);
                }
                else
                {
                    if (!Directory.Exists(SystemInfos.Singleton.OutputDir))
                    {
                        Directory.CreateDirectory(SystemInfos.Singleton.OutputDir);
                    }

                    System.Diagnostics.Process.Start("explorer.exe", SystemInfos.Singleton.OutputDir);
                }
            }
            catch (Exception)
            {
                FileConvertChannel.ShowMessage("该目录不存在" + Environment.NewLine + SystemInfos.Singleton.OutputDir, false);
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        private void OpenFileDialog()
        {
            // Adding is ignored without a message while a conversion runs.
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                return;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            // Several files can be picked; the converter's filter limits the types shown.
            dialog.Multiselect = true;
            dialog.Filter = m_Convert.GetFileExt(m_ConvertFormat);
            if (dialog.ShowDialog() == true)
            {
                AddFiles(dialog.FileNames);
            }
        }

        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="filePaths">要添加的文件信息列表</param>
        /// <param name="isFolder">是否为文件夹</param>
        private void AddFiles(string[] filePaths, bool isFolder = false)
        {
            // 错误结果计数
            int errorCount = 0;
            // Both counts feed the summary message: errorCount for unsupported extensions,
            // duplicationCount for paths already listed.
            int duplicationCount = 0;
            foreach (string strFilePath in filePaths)
            {
                // 获取文件的扩展名
                string extension = Path.GetExtension(strFilePath);
                // 获取文件名
                string name = Path.GetFileName(strFilePath);

                // ChekFileExt decides by extension alone, so a file is accepted or refused before
                // it is opened.
                if (!m_Convert.ChekFileExt(extension, m_ConvertFormat))
                {
                    errorCount++;
                }
                else
                {
                    //判断有没有重复文件
                    if (m_FileNameList.Contains(strFilePath))
                    {
                        // Duplicates are matched on the exact path string through List.Contains.
                        duplicationCount++;
                        continue;
                    }
                    else
                    {
                        // New rows start as Init with the whole document and this page's
                        // converter; the page count comes from the background task.
                        ItemInfomation item = new ItemInfomation
                        {
                            SourceFilePath = strFilePath,
                            Status = StatusType.Init,
                            PageRangeSave = "全部",
                            Converter = m_Convert,
                        };
                        m_ConvertList.Add(item);
                        m_FileNameList.Add(item.SourceFilePath);

                        //获取页数比较耗时的放后面
                        Task.Factory.StartNew(() => LoadDocumentPages(item));
                    }
                }
            }

            // 添加结果提示
            if (errorCount > 0 || duplicationCount > 0)
            {
                // Several files get the count; a single file gets its own message below.
                if (filePaths.Length > 1)
                {
                    // E.g. three files with one unsupported and one duplicate report 2 filtered
                    // files.
                    FileConvertChannel.ShowMessage(string.Format("已经为您过滤{0}个无法识别或已存在的文件", errorCount + duplicationCount), false);
                }
                else if (errorCount == 1 && filePaths.Length == 1)
                {
                    // A single refused file gets its own message instead of the count.
                    FileConvertChannel.ShowMessage("无法识别该文件格式", false);
                }
                else if (duplicationCount == 1 && filePaths.Length == 1)
                {
                    FileConvertChannel.ShowMessage("列表中已存在该文件", false);
                }
            }

            //初始化选择框
            FileCheckedChanged();
            // Refreshes the select-all box and name widths for the new rows.
            FileNameWidthChanged();
        }

        /// <summary>
        /// 加载文档
        /// </summary>
        /// <param name="item">待加载的文档</param>
        private void LoadDocumentPages(ItemInfomation item)
        {
            try
            {
                // Runs on a pool thread. GetPageCount's result is read as a code in the finally
                // block: -1 is handled as an encrypted file and -2 as a read failure with the
                // reason in item.Error.
                item.TotalPages = m_Convert.GetPageCount(item);
                item.TotalPagesStr = item.TotalPages.ToString();
                item.MaxConvertPages = item.TotalPages;

                FileInfo fileInfo = new FileInfo(item.SourceFilePath);
                // Sizes of 1 MB or more show in MB and smaller ones in KB, with two decimals:
                // 1,572,864 bytes gives 1.50MB and 512,000 bytes gives 500.00KB.
                item.FileSize = (float)fileInfo.Length / 1024 / 1024 >= 1 ? 
                    string.Format("{0:F2}", (float)fileInfo.Length / 1024 / 1024) + "MB" : 
                    string.Format("{0:F2}", (float)fileInfo.Length / 1024) + "KB";
            }
            catch (Exception ex)
            {
                // A throw removes the row from both lists on the UI thread; the finally block
                // below still runs for it.
                this.Dispatcher.Invoke(() =>
                {
                    FileConvertChannel.ShowMessage(ex.Message, false);
                    m_ConvertList.Remove(item);
                    m_FileNameList.Remove(item.SourceFilePath);
                });
            }
            finally
            {
                //文档加密输入密码
                this.Dispatcher.Invoke(() =>
                {
                    // Runs after success or failure, on the UI thread. An encrypted file shows 已加密
                    // and asks for a password, and closing that dialog with anything but true
                    // removes the row.
                    if (item.TotalPages == -1)
                    {
                        item.TotalPagesStr = "已加密";
                        WinPassword winPassword = new WinPassword(m_Convert, item, false);
                        bool? result = winPassword.ShowDialog();
                        if (!(result.HasValue && result.Value))
                        {
                            m_ConvertList.Remove(item);
                            m_FileNameList.Remove(item.SourceFilePath);
                        }
                    }
                    else if (item.TotalPages == -2)
                    {
                        // A read failure shows item.Error.Message and removes the row.
                        FileConvertChannel.ShowMessage("文档读取失败，" + item.Error.Message, false);
                        m_ConvertList.Remove(item);
                        m_FileNameList.Remove(item.SourceFilePath);
                    }

                    //初始话文档页码
                    switch (m_ConvertFormat)
                    {
                        // OfficeToPdf equals PdfSplit, so on the split page the new row gets its
                        // page list and split pattern, while the compress formats give it the
                        // current quality setting.
                        case ConvertFormat.OfficeToPdf:
                            m_Convert.InitPageList(item, true, true);
                            PdfSplitMode_Changed(item);
                            break;
                        case ConvertFormat.MSOfficeCompress:
                        case ConvertFormat.WPSOfficeCompress:
                        case ConvertFormat.OfficeCompress:
                        case ConvertFormat.PDFCompress:
                            SetCompressQuality(new ItemInfomation[] { item });
                            break;
                    }
                });

                //同步到主界面
                if (this.Dispatcher.Invoke(() => m_ConvertList.Contains(item)))
                {
                    // Only rows still in the grid after the steps above, checked on the UI thread,
                    // are added to the shared list, under its lock and only when no entry there
                    // has the same path.
                    lock (SystemInfos.Singleton.CurrentConverterListLock)
                    {
                        if (SystemInfos.Singleton.CurrentConverterFileList.Count == 0)
                        {
                            SystemInfos.Singleton.CurrentConverterFileList.Add(item);
                        }
                        else if (SystemInfos.Singleton.CurrentConverterFileList.All(x => x.SourceFilePath != item.SourceFilePath))
                        {
                            SystemInfos.Singleton.CurrentConverterFileList.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加文件夹
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        public void BtnAddFolder_Click(object sender, RoutedEventArgs e)
        {
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                return;
            }

            String filePath = SelectFolder();
            if (filePath != null)
            {
                try
                {
                    // The files from GetAllFiles go through the same checks and messages as picked
                    // files; an exception while collecting them is shown as a message.
                    List<string> pathList = FileConvertChannel.GetAllFiles(filePath);
                    AddFiles(pathList.ToArray(), true);
                }
                catch (Exception ex)
                {
                    FileConvertChannel.ShowMessage(ex.Message, false);
                }
            }
        }

        /// <summary>
        /// 清空列表
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        public void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clearing is refused while converting, skipped for an empty list, and needs the
            // user's confirmation.
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                return;
            }

            if (m_ConvertList.Count <= 0)
            {
                return;
            }

            if (FileConvertChannel.ShowMessage("是否从列表中移除所有文件?", true))
            {
                ClearList();
            }
        }

        /// <summary>
        /// 清空列表
        /// </summary>
        public void ClearList()
        {
            // Clears the shared list under its lock, then both page lists, so the next Loaded does
            // not bring the files back.
            lock (SystemInfos.Singleton.CurrentConverterListLock)
            {
                SystemInfos.Singleton.CurrentConverterFileList.Clear();
            }

            m_ConvertList?.Clear();
            m_FileNameList?.Clear();
        }

        /// <summary>
        /// 单个移除文件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Removal is refused while a conversion runs and needs confirmation.
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                FileConvertChannel.ShowMessage("当前有任务正在执行，无法进行操作", false);
                return;
            }

            if (!FileConvertChannel.ShowMessage("是否从列表中移除该文件?", true))
            {
                return;
            }

            // delItem is replaced inside the Any predicate by the shared entry with the same path,
            // which may be a different object from the grid row, so Remove deletes that entry.
            ItemInfomation delItem = new ItemInfomation();
            ItemInfomation itemInfo = dataFileList.SelectedItem as ItemInfomation;
            if (itemInfo != null)
            {
                lock (SystemInfos.Singleton.CurrentConverterListLock)
                {
                    if (SystemInfos.Singleton.CurrentConverterFileList.Any(x =>
                    {
                        if (x.SourceFilePath == itemInfo.SourceFilePath)
                        {
                            delItem = x;
                            return true;
                        }

                        return false;
                    }))
                    {
                        SystemInfos.Singleton.CurrentConverterFileList.Remove(delItem);
                    }
                }

                // The row is marked Canceled before it leaves both page lists.
                itemInfo.Status = StatusType.Canceled;
                m_ConvertList.Remove(itemInfo);
                m_FileNameList.Remove(itemInfo.SourceFilePath);

                //最后一个文件删除情况,删除列表为空时恢复转换按钮
                if (m_ConvertList.Count <= 0)
                {
                    // With the last row gone the page calls OnEndConvert(true) on the channel.
                    FileConvertChannel.Singleton.OnEndConvert(true);
                }
            }
        }

        private void BtnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            ItemInfomation itemInfo = dataFileList.SelectedItem as ItemInfomation;
            if (itemInfo != null)
            {
                OpenFile(itemInfo, false);
            }
        }

        /// <summary>
        /// 打开已转换完成的文件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void BtnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            ItemInfomation itemInfo = dataFileList.SelectedItem as ItemInfomation;
            if (itemInfo != null)
            {
                OpenFile(itemInfo, true);
            }
        }

        /// <summary>
        /// 打开文件,打开所在文件夹,定位文件
        /// </summary>
        /// <param name="itemInfo">文件项目信息</param>
        /// <param name="isOpenFile">是否是打开文件</param>
        private void OpenFile(ItemInfomation itemInfo, bool isOpenFile)
        {
            // FileConvertPath holds the output folder before conversion and the written file after
            // it, so both cases are handled below.
            string path = itemInfo.FileConvertPath;
            if (isOpenFile)
            {
                // When no converted file exists the source file is opened; Process.Start with
                // UseShellExecute uses the file's associated program and throws when there is
                // none.
                if (!File.Exists(path))
                {
                    path = itemInfo.SourceFilePath;
                }

                //打开文件
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                }
                catch (Exception)
                {
                    FileConvertChannel.ShowMessage("预览文件时请确保本机上安装相应阅读软件", false);
                }
            }
            else
            {
                //定位文件
                if (!File.Exists(path) && !Directory.Exists(path))
                {
                    // Locating accepts a file or a folder, falls back to the source file, and does
                    // nothing when neither exists.
                    path = itemInfo.SourceFilePath;
                }
                if (File.Exists(path) || Directory.Exists(path))
                {
                    GeneralUtility.OpenFolderAndSelectFile(path);
                }
            }
        }

        /// <summary>
        /// 改变文件的加入状态
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click on a row's status image acts on its status: Init, Succeed, SetPasswordError
            // or Failed start a one-row conversion, Start (WordToPdfing) goes back to Waiting, and
            // Waiting becomes Failed; other statuses do nothing.
            ItemInfomation itemInfo = dataFileList.SelectedItem as ItemInfomation;
            if (itemInfo == null)
            {
                FileConvertChannel.ShowMessage("读取出错,请重新操作!", false);
                return;
            }

            // Rows still counting pages cannot be started.
            if (itemInfo.TotalPagesStr == "读取中")
            {
                FileConvertChannel.ShowMessage("当前文档正在读取中，不可操作!", false);
                return;
            }

            // 单个转换
            if (itemInfo.Status == StatusType.Init || 
                itemInfo.Status == StatusType.Succeed || 
                itemInfo.Status == StatusType.SetPasswordError || 
                itemInfo.Status == StatusType.Failed)
            {
                //已完成和已取消的
                if (itemInfo.Status == StatusType.Succeed || 
                    itemInfo.Status == StatusType.SetPasswordError || 
                    itemInfo.Status == StatusType.Failed)
                {
                    // Finished or failed rows are reset to Init with progress 0 so StartConvert
                    // accepts them again.
                    itemInfo.ItemIsChecked = true;
                    itemInfo.PersentValue = 0;
                    itemInfo.Status = StatusType.Init;
                }

                itemInfo.ItemIsChecked = true;
                List<ItemInfomation> newList = new List<ItemInfomation>();
                newList.Add(itemInfo);

                //数据统计
                FileConvertChannel.Singleton.SendBuriedCode?.Invoke(DataCollectionLogContentTypeEnum.otherOperation, new List<object>() { "单个转换", newList });
                // StartConvert sees only this row, so other rows still being read do not block it.
                StartConvert(newList);
                return;
            }
            else if (itemInfo.Status == StatusType.WordToPdfing)
            {
                itemInfo.Status = StatusType.Waiting;
            }
            else if (itemInfo.Status == StatusType.Waiting)
            {
                itemInfo.Status = StatusType.Failed;
            }
        }

        /// <summary>
        /// 窗口拖拽效果检测
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                List<string> pathList = new List<string>();
                // Each dropped path goes through GetAllFiles, so a dropped folder adds the files
                // it yields; the joined list is then checked like picked files.
                foreach (string path in e.Data.GetData(DataFormats.FileDrop) as string[])
                {
                    List<string> paths = FileConvertChannel.GetAllFiles(path);
                    pathList.AddRange(paths.ToArray());
                }

                AddFiles(pathList.ToArray());
            }
        }

        /// <summary>
        /// 窗口拖拽效果检测
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void Grid_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops show the copy cursor.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
                ? DragDropEffects.Copy
                : DragDropEffects.None;
        }

        /// <summary>
        /// 获取点击的Tag对象
        /// </summary>
        /// <param name="e">事件参数</param>
        /// <returns>Tag对象</returns>
        private object GetDataGridHitTest(MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition(dataFileList);
            // Walks up from the element under the pointer to the enclosing DataGridRow; passing
            // the root gives null.
            DependencyObject result = dataFileList.InputHitTest(pt) as DependencyObject;
            while (result != null)
            {
                if (result is DataGridRow)
                {
                    break;
                }

                result = VisualTreeHelper.GetParent(result);
            }

            return result;
        }

        /// <summary>
        /// 窗口鼠标按下事件,空白处点击取消队列选择状态
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void DataFileList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A press anywhere but on a row clears the selection; exceptions from the hit test
                // are ignored.
                if (!(GetDataGridHitTest(e) is DataGridRow))
                {
                    dataFileList.Focus();
                    // SelectedIndex -1 is the grid's no-selection value.
                    dataFileList.SelectedIndex = -1;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 打开文件添加
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void BtnNavigateUI_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog();
        }

        /// <summary>
        /// 点击开始转换
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void BtnStartConvert_Click(object sender, RoutedEventArgs e)
        {
            // The same button starts and stops: with nothing running it resets every row, checked
            // or not, to Init and starts; otherwise it calls the channel's ClearList.
            if (FileConvertChannel.Singleton.IsFinished)
            {
                //重置之前失败的状态
                foreach (ItemInfomation item in m_ConvertList)
                {
                    item.Error = null;
                    item.PersentValue = 0;
                    item.Status = StatusType.Init;
                }

                if (m_ConvertList.Count() > 0)
                {
                    // The data collection call gets the whole grid, and only when it has rows.
                    FileConvertChannel.Singleton.SendBuriedCode?.Invoke(DataCollectionLogContentTypeEnum.otherOperation, new List<object>() { "开始转换", m_ConvertList.ToList() });
                }

                //开始添加任务转换
                StartConvert();
            }
            else
            {
                // Stopping needs a main window handle and no clear already in progress; ClearList
                // runs on a pool task between StartShady and EndShady on that handle, so the UI
                // thread stays free.
                if (FileConvertChannel.Singleton.MainWindowParentHwnd != IntPtr.Zero && !FileConvertChannel.Singleton.IsClearTask)
                {
                    CppInteractiveManager.StartShady(FileConvertChannel.Singleton.MainWindowParentHwnd);
                    Task.Run(() =>
                    {
                        FileConvertChannel.Singleton.ClearList(false, false);
                        CppInteractiveManager.EndShady(FileConvertChannel.Singleton.MainWindowParentHwnd);
                    });
                }
            }
        }

        /// <summary>
        /// 判断是否为数字
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void PdfSplitMode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any non-digit in the typed text cancels it: "7" passes, "-" or "a" does not.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// 范围输入变化事件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void PdfSplitMode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each edit of a range box reapplies the split settings to all eligible rows.
            PdfSplitMode_Changed();
        }

        /// <summary>
        /// PDF分割切换提示
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void PdfSplitMode_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 means splitting every N pages; the choice is stored before the rows are
            // updated.
            SystemInfos.Singleton.IsPDFSplitByPage = PdfSplitMode.SelectedIndex == 1;
            PdfSplitMode_Changed();
        }

        /// <summary>
        /// PDF分割切换提示
        /// </summary>
        private void PdfSplitMode_Changed()
        {
            // Only rows in Init, Succeed or SetPasswordError get a rebuilt page list and split
            // settings; running, waiting or failed rows keep theirs.
            foreach (ItemInfomation itemInfo in m_ConvertList)
            {
                if (itemInfo.Status == StatusType.Init || itemInfo.Status == StatusType.Succeed || itemInfo.Status == StatusType.SetPasswordError)
                {
                    m_Convert.InitPageList(itemInfo, true, true);
                    PdfSplitMode_Changed(itemInfo);
                }
            }
        }

        /// <summary>
        /// PDF分割切换提示
        /// </summary>
        /// <param name="itemInfo">文档信息</param>
        private void PdfSplitMode_Changed(ItemInfomation itemInfo)
        {
            // Rows without pages get 全部. By-page split stores the every-N box text, so 3 shows
            // 每3页分割; custom split stores the range box text and shows MaxConvertPages, e.g.
            // 自定义,共12页.
            if (itemInfo.Pagelist != null && itemInfo.Pagelist.Count > 0)
            {
                if (SystemInfos.Singleton.IsPDFSplitByPage)
                {
                    itemInfo.Pattern = ConvertPattern.Batch;
                    itemInfo.PageRangeSave = PdfSplitTextBox_Every.Text;
                    itemInfo.PageRangeSaveShow = "每" + itemInfo.PageRangeSave + "页分割";
                }
                else
                {
                    itemInfo.Pattern = ConvertPattern.Scope;
                    itemInfo.PageRangeSave = PdfSplitTextBox_Customize.Text;
                    itemInfo.PageRangeSaveShow = string.Format("自定义,共{0}页", itemInfo.MaxConvertPages);

                    // Custom mode fills an empty every-N box with 1, so a later switch to by-page
                    // split reads a number.
                    if (string.IsNullOrWhiteSpace(PdfSplitTextBox_Every.Text))
                    {
                        PdfSplitTextBox_Every.Text = "1";
                    }
                }
            }
            else
            {
                itemInfo.PageRangeSave = "全部";
            }
        }
        #region 点击全选
        /// <summary>
        /// 点击全选
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void ImagesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Copies the select-all box state to every row; IsChecked.Value expects a two-state
            // box.
            CheckBox info = sender as CheckBox;

            foreach (ItemInfomation item in m_ConvertList)
            {
                item.ItemIsChecked = info.IsChecked.Value;
            }
        }
        #endregion

        #region 选择页码
        /// <summary>
        /// 选择页码
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void SelectPageNumber_Click(object sender, RoutedEventArgs e)
        {
            // Without full permissions the non-member dialog opens instead and nothing else runs.
            if (!SoftUtility.SoftInfo.AllPermissions)
            {
                NonmemberTips win = new NonmemberTips(true);
                win.ShowDialog();
                return;
            }

            ItemInfomation itemInfo = (sender as FrameworkElement).Tag as ItemInfomation;
            // The row comes from the clicked element's Tag; only rows in Init, Succeed or
            // SetPasswordError can choose pages.
            if (itemInfo.Status != StatusType.Init &&
                itemInfo.Status != StatusType.Succeed &&
                itemInfo.Status != StatusType.SetPasswordError)
            {
                return;
            }

            //初始化数据，文档分割需要获取留白列表
            if (m_Convert is PdfSplit || m_Convert is Img2Pdf)
            {
                // Split and image-to-PDF converters build their page list with both flags true,
                // others with both false.
                m_Convert.InitPageList(itemInfo, true, true);
            }
            else
            {
                m_Convert.InitPageList(itemInfo, false, false);
            }

            PageNumberSelection pageWin;
            // The dialog gets true when the global CurrentConverter, not this page's format,
            // equals OfficeToPdf, which is also PdfSplit's value.
            if (SystemInfos.Singleton.CurrentConverter == ConvertFormat.OfficeToPdf)
            {
                pageWin = new PageNumberSelection(itemInfo.Converter, itemInfo, true);
            }
            else
            {
                pageWin = new PageNumberSelection(itemInfo.Converter, itemInfo, false);
            }

            pageWin.ShowDialog();

            // Whatever the dialog did, a row not in Init afterwards returns to Init, progress 0
            // and checked, ready to convert again.
            if (itemInfo.Status != StatusType.Init)
            {
                itemInfo.PersentValue = 0;
                itemInfo.Status = StatusType.Init;
                itemInfo.ItemIsChecked = true;
            }
        }
        #endregion

        #region 顺序调整
        /// <summary>
        /// 上移
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void ListSortUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImagesButton imagesButton = sender as ImagesButton;
                if (imagesButton == null || imagesButton.Tag == null)
                {
                    return;
                }

                ItemInfomation itemInfo = imagesButton.Tag as ItemInfomation;
                int index = m_ConvertList.IndexOf(itemInfo);
                // Moving the top row up passes -1 and moving the bottom row down passes Count;
                // Move throws ArgumentOutOfRangeException and the catch leaves the list unchanged.
                // A successful move renumbers FileIndex through CollectionChanged.
                m_ConvertList.Move(index, index - 1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 下移
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void ListSortDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImagesButton imagesButton = sender as ImagesButton;
                if (imagesButton == null || imagesButton.Tag == null)
                {
                    return;
                }

                ItemInfomation itemInfo = imagesButton.Tag as ItemInfomation;
                int index = m_ConvertList.IndexOf(itemInfo);
                // Same bounds as moving up: the last row cannot go past the end, and the thrown
                // exception is ignored.
                m_ConvertList.Move(index, index + 1);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// 文件合并方式事件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void ImagesRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            ImagesRadioButton btn = sender as ImagesRadioButton;

            // The names are those of the option buttons set in Loaded; any other name changes no
            // setting but still resets the patterns below.
            switch (btn.Name)
            {
                case "OutOldDocument":
                    SystemInfos.Singleton.IsOutNewDocument = false;
                    break;
                case "OutNewDocument":
                    SystemInfos.Singleton.IsOutNewDocument = true;
                    break;
                case "SpeedMode":
                    SystemInfos.Singleton.IsDocConvertOfSpeed = true;
                    break;
                case "CompatibilityMode":
                    SystemInfos.Singleton.IsDocConvertOfSpeed = false;
                    break;
                case "AutomaticallyPaginate":
                    SystemInfos.Singleton.IsAutomaticallyPaginate = true;
                    break;
                case "PaginationByWorkbook":
                    SystemInfos.Singleton.IsAutomaticallyPaginate = false;
                    break;
            }

            //切换转换模式
            foreach (ItemInfomation itemInfo in m_ConvertList)
            {
                // Every row's Pattern is set from IsDocConvertOfSpeed on any option change,
                // replacing a Batch or Scope set by the split settings.
                itemInfo.Pattern = SystemInfos.Singleton.IsDocConvertOfSpeed ? ConvertPattern.Speed : ConvertPattern.Compatibility;
            }
        }

        /// <summary>
        /// 选中状态改变
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void FileChecked(object sender, RoutedEventArgs e)
        {
            FileCheckedChanged();
        }

        private void FileCheckedChanged()
        {
            // All is true on an empty list, so an empty grid shows select-all checked.
            if (m_ConvertList.All(x => x.ItemIsChecked))
            {
                this.AllFileChecked.IsChecked = true;
            }
            else
            {
                this.AllFileChecked.IsChecked = false;
            }
        }

        /// <summary>
        /// 大小改变事件
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void DataFileList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FileNameWidthChanged();
        }

        private void FileNameWidthChanged()
        {
            int hiddenColumns = 0;
            int visibleColumns = 0;
            foreach (DataGridColumn column in dataFileList.Columns)
            {
                // Only Visible columns count; Hidden and Collapsed both count as hidden.
                if (column.Visibility == Visibility.Visible)
                {
                    visibleColumns++;
                }
            }

            // The grid has six columns; with four visible, hiddenColumns = 2.
            hiddenColumns = 6 - visibleColumns;

            // Two or more hidden give the name more room: width 1000 with two hidden gives 420;
            // with none hidden it gives 160.
            if (hiddenColumns >= 2)
            {
                foreach (ItemInfomation item in m_ConvertList)
                {
                    // With three hidden the factor is 0.52, e.g. 520 for width 1000.
                    item.FileNameWidth = Math.Round(dataFileList.ActualWidth * (0.22 + 0.1 * hiddenColumns), 1);
                }
            }
            else
            {
                foreach (ItemInfomation item in m_ConvertList)
                {
                    // One hidden column gives 0.21 of the width.
                    item.FileNameWidth = Math.Round(dataFileList.ActualWidth * (0.16 + 0.05 * hiddenColumns), 1);
                }
            }
        }

        /// <summary>
        /// 压缩val值
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void CompressMode_Changed(object sender, RoutedEventArgs e)
        {
            // The editor value is stored first so SetCompressQuality uses it in custom mode.
            SystemInfos.Singleton.CompressionStrength = NumEdit.Value;
            SetCompressQuality();
        }

        /// <summary>
        /// 压缩模式切换
        /// </summary>
        /// <param name="sender">事件参数</param>
        /// <param name="e">事件参数</param>
        private void CompressModeSelected_Changed(object sender, SelectionChangedEventArgs e)
        {
            // One handler serves both combo boxes; a SelectedIndex of -1 stores nothing, but the
            // quality is still reapplied.
            if (sender == CompressMode && CompressMode.SelectedIndex >= 0)
                SystemInfos.Singleton.CompressionMode = (CompressionModeEnum)CompressMode.SelectedIndex;
            else if (sender == CompressStrength && CompressStrength.SelectedIndex >= 0)
                SystemInfos.Singleton.CompressionLevel = (CompressionLevelEnum)CompressStrength.SelectedIndex;
            SetCompressQuality();
        }

        /// <summary>
        /// 设置压缩率
        /// </summary>
        /// <param name="itemInfos"></param>
        private void SetCompressQuality(ItemInfomation[] itemInfos = null)
        {
            // Handlers can call this before the page finishes initializing; it does nothing until
            // IsInitialized is true.
            if (!this.IsInitialized)
            {
                return;
            }

            // Light, medium and strong map to 70, 50 and 30, custom uses CompressionStrength, then
            // the result is inverted: light stores 30, strong 70, and custom 80 stores 20.
            int val = 50;
            if (SystemInfos.Singleton.CompressionMode == CompressionModeEnum.自定义)
            {
                val = SystemInfos.Singleton.CompressionStrength;
            }
            else
            {
                switch (SystemInfos.Singleton.CompressionLevel)
                {
                    case CompressionLevelEnum.轻度压缩: val = 70; break;
                    case CompressionLevelEnum.中度压缩: val = 50; break;
                    case CompressionLevelEnum.高度压缩: val = 30; break;
                    default: val = 50; break;
                }
            }

            //压缩质量数值相反,需要取反
            val = 100 - val;

            if (itemInfos == null)
            {
                // Null means every row; LoadDocumentPages passes its one new row.
                itemInfos = m_ConvertList.ToArray();
            }

            foreach (ItemInfomation item in itemInfos)
            {
                // Through the aliases PDFCompress is Compress, MSOfficeCompress ofc_word,
                // WPSOfficeCompress ofc_ppt and OfficeCompress ofc_excel; any other format leaves
                // the options unchanged.
                switch (m_ConvertFormat)
                {
                    case ConvertFormat.PDFCompress:
                        item.OfficeOptions.PDFCompressQuality = val;
                        break;
                    case ConvertFormat.MSOfficeCompress:
                        item.OfficeOptions.WordCompressQuality = val;
                        break;
                    case ConvertFormat.WPSOfficeCompress:
                        item.OfficeOptions.PPTCompressQuality = val;
                        break;
                    case ConvertFormat.OfficeCompress:
                        item.OfficeOptions.ExcelCompressQuality = val;
                        break;
                }
            }
        }
    }
}
