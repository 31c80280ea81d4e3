/*
 * Hosts a WPF page that builds and manages the file list for one conversion format and hands the
 * checked rows to the shared conversion channel. Files come from the file dialog, a folder picker
 * or drag and drop through AddFiles. AddFiles filters them by the converter's extension check and
 * by duplicate path, adds a row, and starts LoadDocumentPages on a worker thread to read the page
 * count and size. Rows live in m_ConvertList, which the grid shows, and m_FileNameList holds their
 * paths for duplicate checks. Loaded rows are also registered in the SystemInfos shared converter
 * list under its lock, so PageLoaded can rebuild the grid from it later. StartConvert validates
 * the checked rows and sends them, by format, to the channel, a password dialog or a stamp dialog,
 * while the settings controls write their choices into SystemInfos and onto each row.
 */
namespace PDFConvert {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using Microsoft.Win32;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using PDFConvert.CppInteractive;
    using PDFConvert.Common;
    using PDFConvert.Common.Converters;
    using PDFConvert.Common.Enums;
    using PDFConvert.Common.Models;
    using PDFConvert.Dialog;
    using ValdeLia.Utility.General;
    using ValdeLia.Utility.SoftUtility;
    using ValdeLia.UserControls;

    public partial class PageFileList : Page
    {
        /// <summary>
        /// The format given at construction; it selects branches in StartConvert,
        /// LoadDocumentPages, SetCompressQuality and InitUI.
        /// </summary>
        private ConvertFormat m_ConvertFormat;
        /// <summary>
        /// Converter made by ConvertFactory for m_ConvertFormat. It is used for extension checks,
        /// the dialog filter, page counts and page lists, and it is assigned to every row this page
        /// creates or restores.
        /// </summary>
        private AbstractConvert m_Convert;
        /// <summary>
        /// Rows bound to the grid. Every add or remove here is paired with the same change to
        /// m_FileNameList, and changes made from worker threads are run through the Dispatcher.
        /// </summary>
        private ObservableCollection<ItemInfomation> m_ConvertList = new ObservableCollection<ItemInfomation>();
        private object m_LockObject = new object();
        /// <summary>
        /// Source paths of the rows in m_ConvertList, used by AddFiles and PageLoaded to test
        /// duplicates by path. List.Contains uses ordinal string equality, so the same file spelled
        /// with different letter case counts as a new path.
        /// </summary>
        private List<string> m_FileNameList = new List<string>();
        private Queue<ItemInfomation> m_Queue = new Queue<ItemInfomation>();
        /// <summary>
        /// The grid binding and the FileIndex renumbering are wired before any row exists.
        /// StartConverted stays subscribed for the page's lifetime, while EndConverted is attached
        /// in PageLoaded and detached in Unloaded, so reloading the page does not stack that
        /// handler.
        /// </summary>
        public PageFileList(ConvertFormat format)
        {
            InitializeComponent();
            this.m_ConvertFormat = format;
            this.m_Convert = ConvertFactory.CreateConvert(format);
            this.dataFileList.ItemsSource = m_ConvertList;
            this.Unloaded += PageFileList_Unloaded;
            FileConvertChannel.Singleton.StartConverted += Singleton_StartConverted;
            this.m_ConvertList.CollectionChanged += ConvertList_CollectionChanged;
            this.Loaded += PageLoaded;
        }

        /// <summary>
        /// Clears only the page's two lists and leaves the shared SystemInfos list untouched,
        /// unlike ClearList, so the next PageLoaded can restore the files from the shared list.
        /// </summary>
        public void ClearFileList()
        {
            this.m_ConvertList.Clear();
            this.m_FileNameList.Clear();
        }

        public int GetListCount()
        {
            return this.m_ConvertList.Count;
        }

        /// <summary>
        /// Runs on every Loaded. It first restores the three radio-button pairs from SystemInfos,
        /// then reconciles the grid with the shared converter list.
        /// </summary>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            if (SystemInfos.Singleton.IsOutNewDocument)
            {
                this.OutNewDocument.IsChecked = true;
            }
            else
            {
                this.OutOldDocument.IsChecked = true;
            }

            if (SystemInfos.Singleton.IsDocConvertOfSpeed)
            {
                this.SpeedMode.IsChecked = true;
            }
            else
            {
                this.CompatibilityMode.IsChecked = true;
            }

            if (SystemInfos.Singleton.IsAutomaticallyPaginate)
            {
                this.AutomaticallyPaginate.IsChecked = true;
            }
            else
            {
                this.PaginationByWorkbook.IsChecked = true;
            }

            // Settings start enabled here; StartConverted disables them and EndConverted enables
            // them again.
            this.SettingPanel.IsEnabled = true;

            FileConvertChannel.Singleton.EndConverted += Singleton_EndConverted;

            List<ItemInfomation> list;
            // The snapshot is taken under the same lock that LoadDocumentPages uses when it adds
            // to the shared list, so the copy is consistent; the loops below work only on the
            // copy.
            lock (SystemInfos.Singleton.CurrentConverterListLock)
            {
                //获取上一次转换的任务构建到bindtasklist里面
                list = SystemInfos.Singleton.CurrentConverterFileList.Select(x => x).ToList();
            }

            //移除界面上已经转换成功的文件
            for (int i = this.m_ConvertList.Count - 1; i >= 0; i--)
            {
                // With a null or empty snapshot, the first pass clears both lists, and later
                // passes only repeat the clear because the index is not used in this branch.
                if (list == null || list.Count == 0)
                {
                    this.m_ConvertList.Clear();
                    this.m_FileNameList.Clear();
                }
                else {
                    // A row stays only if its path is still in the shared list and that entry is
                    // not marked Removed; otherwise the row is dropped from both lists.
                    if (!list.Any(x => x.SourceFilePath == this.m_ConvertList[i].SourceFilePath && x.Status != StatusType.Removed))
                    {
                        this.m_FileNameList.Remove(this.m_ConvertList[i].SourceFilePath);
                        this.m_ConvertList.RemoveAt(i);
                    }
                }
                
            }

            foreach (var item in list)
            {
                var filepath = item.SourceFilePath;
                var extName = Path.GetExtension(filepath);
                var name = Path.GetFileName(filepath);
                // Entries the current converter rejects by extension stay in the shared list but
                // get no row on this page.
                if (this.m_Convert.ChekFileExt(extName, this.m_ConvertFormat))
                {
                    // The reset to a checked Ready state happens before the duplicate test, so an
                    // entry whose path is already shown is still reset; only the add and the page
                    // load are skipped.
                    item.Converter = this.m_Convert;
                    item.Status = StatusType.Ready;
                    item.PersentValue = 0;
                    item.PersentPercentStr = "0%";
                    item.ItemIsChecked = true;
                    item.PageRangeSave = "全部";
                    item.PageRangeSaveShow = "全部";
                    item.Error = null;
                    if (!m_FileNameList.Contains(filepath))
                    {
                        this.m_ConvertList.Add(item);
                        this.m_FileNameList.Add(item.SourceFilePath);
                        // The page count is read off the UI thread; LoadDocumentPages sends its
                        // list changes and dialogs back through the Dispatcher.
                        Task.Factory.StartNew(() =>
                        {
                            this.LoadDocumentPages(item);
                        });
                    }
                }
            }
            // Runs after the rows are in place so the check-all box and name widths reflect them.
            this.InitUI();
        }

        private void PageFileList_Unloaded(object sender, RoutedEventArgs e)
        {
            FileConvertChannel.Singleton.EndConverted -= Singleton_EndConverted;
        }

        /// <summary>
        /// Syncs the check-all box and the name column width with the rows, selects the by-page
        /// split option for PdfSplit, and loads the compression controls from SystemInfos. The
        /// casts here and in CompressModeSelected_Changed map enum values and combo indexes one to
        /// one.
        /// </summary>
        private void InitUI()
        {
            this.FileCheckedChanged();
            this.FileNameWidthChanged();
            if (this.m_ConvertFormat == ConvertFormat.PdfSplit)
            {
                this.PdfSplitMode.SelectedIndex = 1;
            }
            NumEdit.Value = SystemInfos.Singleton.CompressionStrength;
            this.CompressMode.SelectedIndex = (int)SystemInfos.Singleton.CompressionMode;
            this.CompressStrength.SelectedIndex = (int)SystemInfos.Singleton.CompressionLevel;
        }

        /// <summary>
        /// 浏览按钮
        /// </summary>
        private void BtnBrowser_Click(object sender, RoutedEventArgs e)
        {
            // A null result means the picker was cancelled, and nothing changes.
            string the_path = SelectFolder();

            if (the_path != null)
            {
                string result = "";
                // IsDirHaveRight fills result with the text that is shown when the check fails.
                if (!FileConvertChannel.IsDirHaveRight(the_path, ref result))
                {
                    FileConvertChannel.ShowMessage(result, false);
                    return;
                }

                // Output goes into a subfolder named SoftName inside the chosen folder, not into
                // the chosen folder itself.
                SystemInfos.Singleton.OutputDir = Path.Combine(the_path, SoftUtility.SoftInfo.SoftName);
                // Raised by hand so that bindings to OutputDir refresh.
                SystemInfos.Singleton.OnPropertyChanged("OutputDir");
                // Turning off custom path mode also turns off the duplicate-name check in
                // StartConvert, which runs only while IsCustomPathMode is true.
                SystemInfos.Singleton.IsCustomPathMode = false;
            }
        }

        /// <summary>
        /// 选择文件夹
        /// </summary>
        public string SelectFolder()
        {
            // Shows a folder picker and returns the chosen path, or null when the user does not
            // confirm.
            var dlg = new CommonOpenFileDialog()
            {
                IsFolderPicker = true,
            };

            var result = dlg.ShowDialog();
            if (result == CommonFileDialogResult.Ok)
            {
                return dlg.FileName;
            }

            return null;
        }

        private void Singleton_StartConverted(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the change on the UI thread, whatever thread raises the
            // event.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.SettingPanel.IsEnabled = false;
            }));
        }

        private void Singleton_EndConverted(object sender, EventArgs e)
        {
            // After a run, the settings unlock, the check-all box is cleared, and
            // CurrentConverterShow is raised again for its bindings.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.SettingPanel.IsEnabled = true;
                this.AllFileChecked.IsChecked = false;
                SystemInfos.Singleton.OnPropertyChanged("CurrentConverterShow");
            }));
        }


        private void ConvertList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Renumbers FileIndex starting at 1 after every add, remove, move or clear. For
            // example, moving row 3 up to position 2 gives those two rows the numbers 2 and 3 in
            // their new order. Each change costs one pass over all rows.
            for (int i = 0; i < this.m_ConvertList.Count; i++)
            {
                this.m_ConvertList[i].FileIndex = (i + 1);
            }
        }

        /// <summary>
        /// 开始转换文件
        /// </summary>
        public void StartConvert(List<ItemInfomation> itemInfomations = null)
        {
            // The empty check looks at the grid's rows even when itemInfomations is passed, so a
            // single-row call still needs a non-empty grid.
            if (this.m_ConvertList.Count <= 0)
            {
                FileConvertChannel.ShowMessage("请先添加要转换的文件", false);
                return;
            }
            List<ItemInfomation> selectList = new List<ItemInfomation>();
            List<ItemInfomation> sourceList = new List<ItemInfomation>();
            List<ItemInfomation> loadingPageList = new List<ItemInfomation>();
            if (itemInfomations != null)
            {
                sourceList = itemInfomations;
            }
            else
            {
                sourceList = this.m_ConvertList.ToList();
            }
            // Counts checked rows by file name without extension, so a.pdf and a.docx both count
            // under "a". The check below uses these counts to reject the run in custom path mode
            // when any name appears twice.
            Dictionary<string, int> itemCountByName = new Dictionary<string, int>();
            for (int i = 0; i < sourceList.Count; i++)
            {
                ItemInfomation infomation = sourceList[i];
                // A row is examined when it is Ready or checked. An unchecked Ready row is only
                // tested for the loading marker and is otherwise left out of the run.
                if (infomation.Status == StatusType.Ready || infomation.ItemIsChecked)
                {
                    // The loading marker in TotalPagesStr means page reading has not finished; any
                    // such row aborts the whole start after the loop.
                    if (infomation.TotalPagesStr == "读取中")
                    {
                        loadingPageList.Add(infomation);
                        continue;
                    }
                    else if(infomation.ItemIsChecked)
                    {
                        // Checked rows are set to Waiting and their progress reset as they are
                        // collected. These changes stay in place even when a later check below
                        // returns early.
                        infomation.Status = StatusType.Waiting;
                        infomation.PersentValue = 0;
                        selectList.Add(infomation);

                        string fileName = Path.GetFileNameWithoutExtension(infomation.SourceFilePath);
                        if (itemCountByName.ContainsKey(fileName))
                        {
                            itemCountByName[fileName]++;
                        }
                        else {
                            itemCountByName.Add(fileName, 1);
                        }
                    }
                    
                };
            }

            if (loadingPageList.Count > 0)
            {
                FileConvertChannel.ShowMessage("当前文件页面正在读取中，请读取结束后再进行转换操作。", false);
                return;
            }

            if (selectList.Count <= 0)
            {
                FileConvertChannel.ShowMessage("请勾选需要转换的文件!", false);
                return;
            }

            if (SystemInfos.Singleton.IsCustomPathMode)
            {
                foreach (var item in itemCountByName.Values)
                {
                    if (item > 1)
                    {
                        FileConvertChannel.ShowMessage("当前转换列表中有相同的文件，请检查!", false);
                        return;
                    }
                }
            }


            // Page rotation, and JPG when images are combined into one PDF, need at least two
            // checked rows, and all of them go to RunForList together. With one checked row, the
            // message is built from NumberToChinese(2) and nothing runs.
            if (this.m_ConvertFormat == ConvertFormat.RotatePage
                || (m_ConvertFormat == ConvertFormat.JPG && SystemInfos.Singleton.IsCombineImagesToPDF))
            {
                if (selectList.Count <= 1)
                {
                    FileConvertChannel.ShowMessage(string.Format("请添加{0}个或{0}个以上文件进行合并", PDFConvert.Common.Utility.NumberToChinese(2)), false);
                    return;
                }
                FileConvertChannel.Singleton.RunForList(selectList.ToArray());
            }
            else if (this.m_ConvertFormat == ConvertFormat.Decrypt)//只支持为pdf文件类型选择
            {
                //弹出窗口合格输入任务中pdf文件里的要解密的原密码
                var winPassword = new WinPassword(selectList[0].Converter, selectList[0], true);
                // The dialog opens once, for the first checked row, and whatever it leaves in that
                // row's OwnPassword is copied to every other checked row below.
                winPassword.ShowDialog();
                List<ItemInfomation> newList = new List<ItemInfomation>();
                if (selectList.Count > 1)
                {
                    //将任务列表中所有文件的原密码参数与输入的原密码保持一致
                    newList = selectList.Select(x =>
                    {
                        // The Select lambda changes each row in place, so newList holds the same
                        // objects as selectList.
                        x.OwnPassword = selectList[0].OwnPassword;
                        return x;
                    }).ToList();
                }
                else if (selectList.Count == 1)
                {
                    newList.Add(selectList[0]);
                }
                //取出任务中未输入原密码的文件
                List<ItemInfomation> passwordNotList = newList.Where(x => string.IsNullOrWhiteSpace(x.OwnPassword)).ToList();
                // Rows still without a password are left out of the run and marked NeedDecrypt, a
                // status that a later icon click treats as restartable. For example, if the first
                // row's OwnPassword is still blank after the dialog, all checked rows become
                // NeedDecrypt and RunForList gets an empty array.
                if (newList.Count <= 0 || passwordNotList.Count() > 0)
                {
                    //取差级，只留下输入原密码的文件去执行转换任务
                    newList = newList.Except(passwordNotList).ToList();
                    foreach (var item in passwordNotList)
                    {
                        //将未输入原密码的文件状态改为“需解密”，界面有操作提示“点击输入解密密码”
                        item.Status = StatusType.NeedDecrypt;
                    }
                }
                FileConvertChannel.Singleton.RunForList(newList.ToArray());
            }

            else if (this.m_ConvertFormat ==ConvertFormat.Office2Pdf)
            {
                // Office2Pdf also uses RunForList; formats not named in these branches go to
                // AddConvert instead.
                FileConvertChannel.Singleton.RunForList(selectList.ToArray());
            }
            else if (this.m_ConvertFormat == ConvertFormat.Stamp)
            {
                // Stamp rows go to the stamp dialog with the whole selection rather than straight
                // to the channel.
                DlgPdfStamp dialog = new DlgPdfStamp(selectList.ToArray());
                dialog.ShowDialog();
            }
            else {
                FileConvertChannel.Singleton.AddConvert(selectList.ToArray());
            }

            // Raised after every branch that reaches this point, including the stamp dialog.
            SystemInfos.Singleton.OnPropertyChanged("CurrentConverterShow");
        }

        public string GetFileFilter()
        {
            // Returns the same filter string that OpenFileDialog uses.
            return this.m_Convert.GetFileExt(this.m_ConvertFormat);
        }

        /// <summary>
        /// 添加文件按钮
        /// </summary>
        public void BtnAddFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog();
        }

        /// <summary>
        /// 打开目录按钮
        /// </summary>
        private void BtnOpenPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The folder is created when it is missing and then opened in Explorer. Any
                // exception from creating it or starting Explorer is shown together with the path.
                if (Directory.Exists(SystemInfos.Singleton.OutputDir))
                {
                    Process.Start("explorer.exe", SystemInfos.Singleton.OutputDir);
                }
                else
                {
                    if (!System.IO.Directory.Exists(SystemInfos.Singleton.OutputDir))
                    {
                        System.IO.Directory.CreateDirectory(SystemInfos.Singleton.OutputDir);
                    }
                    Process.Start("explorer.exe", SystemInfos.Singleton.OutputDir);
                }
            }
            catch (Exception)
            {
                FileConvertChannel.ShowMessage("该目录不存在" + Environment.NewLine + SystemInfos.Singleton.OutputDir, false);
            }

        }

        /// <summary>
        /// 打开文件选择对话框
        /// </summary>
        private void OpenFileDialog()
        {
            // While a conversion is running the dialog is not shown at all; the folder and clear
            // buttons use the same guard without a message.
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                return;
            }
            var dlg = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = true,
                Filter = this.m_Convert.GetFileExt(this.m_ConvertFormat),
            };
            var result = dlg.ShowDialog();
            if (result == true)
            {
                this.AddFiles(dlg.FileNames, false);
            }
        }

        private void AddFiles(string[] filePaths, bool isFolder = false)
        {
            // Each path passes two filters in order: the converter's extension check, then the
            // duplicate path check. Paths that pass get a Ready row with this page's converter and
            // a background page load. A path that is both unsupported and already listed counts
            // only as unsupported.
            int unSupportCount = 0;
            int repeatCount = 0;
            foreach (var filepath in filePaths)
            {
                var extName = Path.GetExtension(filepath);
                var name = Path.GetFileName(filepath);

                if (!this.m_Convert.ChekFileExt(extName, this.m_ConvertFormat))
                {
                    unSupportCount++;
                    continue;
                }
                if (m_FileNameList.Contains(filepath))
                {
                    repeatCount++;
                    continue;
                }
                ItemInfomation item = new ItemInfomation()
                {
                    SourceFilePath = filepath,
                    Status = StatusType.Ready,
                    PageRangeSave = "全部",
                    Converter = this.m_Convert, 
                };
                this.m_ConvertList.Add(item);
                this.m_FileNameList.Add(item.SourceFilePath);
                Task.Factory.StartNew(() =>
                {
                    this.LoadDocumentPages(item);
                });
            }

            // For example, five files with two unsupported and one repeat report a combined 3. A
            // single file reports its one reason.
            if (unSupportCount > 0 || repeatCount > 0)
            {
                // Several files get the combined filtered count; a single file gets its own
                // message below.
                if (filePaths.Length > 1)
                {
                    FileConvertChannel.ShowMessage(string.Format("已经为您过滤{0}个无法识别或已存在的文件", (unSupportCount + repeatCount)), false);
                }
                else if (unSupportCount == 1 && filePaths.Length == 1)
                {
                    FileConvertChannel.ShowMessage("无法识别该文件格式", false);
                }
                else if(repeatCount == 1 && filePaths.Length == 1){
                    FileConvertChannel.ShowMessage("列表中已存在该文件", false);
                }
            }
            // Refreshes the check-all box and the name widths now that rows were added.
            this.FileCheckedChanged();
            this.FileNameWidthChanged();
        }

        /// <summary>
        /// 读取pdf文件的总页数
        /// </summary>
        private void LoadDocumentPages(ItemInfomation item)
        {
            // Runs on a thread-pool thread. Item properties are set directly here, while every
            // change to m_ConvertList and every dialog goes through Dispatcher.Invoke. A
            // GetPageCount result of -1 leads to the password dialog and -2 to a read-failure
            // message, both handled in finally.
            try
            {
                item.TotalPages = this.m_Convert.GetPageCount(item);
                item.TotalPagesStr = item.TotalPages.ToString();
                item.MaxConvertPages = item.TotalPages;
                //获取文件体积
                var fileInfo = new FileInfo(item.SourceFilePath);
                // Sizes of 1 MB and above are shown in MB, smaller ones in KB, with two decimals.
                // For example, 2621440 bytes gives "2.50MB" and 512000 bytes gives 0.49 MB, so
                // "500.00KB".
                item.FileSize = (fileInfo.Length / 1024f / 1024f) >= 1 ? string.Format("{0:F2}", (fileInfo.Length / 1024f / 1024f)) + "MB" : string.Format("{0:F2}", (fileInfo.Length / 1024f)) + "KB";
            }
            catch (Exception ex)
            {
                // On an exception the row is removed from both lists and the message shown. The
                // return does not skip finally, so the steps below still run, and the Contains
                // test there finds the row gone and does not register it in the shared list.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    FileConvertChannel.ShowMessage(ex.Message, false);
                    this.m_ConvertList.Remove(item);
                    m_FileNameList.Remove(item.SourceFilePath);
                }));
                return;
            }
            finally
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // For an encrypted file, the row stays only when the password dialog returns
                    // true.
                    if (item.TotalPages == -1)//授权密码弹窗输入密码
                    {
                        item.TotalPagesStr = "已加密";
                        var winPassword = new WinPassword(this.m_Convert, item);
                        var result = winPassword.ShowDialog();
                        if (result != true)
                        {
                            this.m_ConvertList.Remove(item);
                            m_FileNameList.Remove(item.SourceFilePath);
                        }
                    }
                    else if (item.TotalPages == -2)//授权密码弹窗 弹出窗口信息
                    {
                        FileConvertChannel.ShowMessage("文档读取失败，" + item.Error.Message, false);
                        this.m_ConvertList.Remove(item);
                        m_FileNameList.Remove(item.SourceFilePath);
                    }
                    // This switch runs even for rows just removed above. Split rows get their page
                    // list and split pattern, and the compression formats get the current quality
                    // for this one row.
                    switch (this.m_ConvertFormat)
                    {
                        case ConvertFormat.PdfSplit:
                            this.m_Convert.InitPageList(item, true,true);
                            this.PdfSplitMode_Changed(item);
                            break;
                        case ConvertFormat.PdfCompress:
                        case ConvertFormat.Word2Pdf:
                        case ConvertFormat.Ppt2Pdf:
                        case ConvertFormat.Excel2Pdf:
                            SetCompressQuality(new ItemInfomation[] { item });
                            break;
                    }
                }));
                // Contains is read on the UI thread, where the collection is changed, and only
                // rows still present are registered in the shared list.
                if (this.Dispatcher.Invoke(() => this.m_ConvertList.Contains(item)))
                {
                    lock (SystemInfos.Singleton.CurrentConverterListLock)
                    {
                        // Under the lock, each path is added to the shared list at most once. The
                        // Count == 0 case adds directly, which matches the result All would give
                        // on an empty list.
                        if (SystemInfos.Singleton.CurrentConverterFileList.Count == 0)//给当前转换器文件列表中添加文件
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
        /// 添加文件夹按钮
        /// </summary>
        public void BtnAddFolder_Click(object sender, RoutedEventArgs e)
        {
            // Same running guard as the file dialog. Errors from GetAllFiles are shown as a
            // message rather than thrown.
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                return;
            }
            string filePath = SelectFolder();
            if (filePath != null)
            {
                try
                {
                    var fileList = FileConvertChannel.GetAllFiles(filePath);
                    this.AddFiles(fileList.ToArray(), true);
                }
                catch(Exception ex)
                {
                    FileConvertChannel.ShowMessage(ex.Message, false);
                }
            }
        }

        /// <summary>
        /// 清除按钮
        /// </summary>
        public void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                return;
            }
            if (this.m_ConvertList.Count <= 0)
            {
                return;
            }
            // On confirmation, ClearList also empties the shared list, so a later PageLoaded does
            // not bring the files back.
            if (FileConvertChannel.ShowMessage("是否从列表中移除所有文件?", true))
            {
                this.ClearList();
            }
        }

        public void ClearList()
        {
            // The shared list is cleared under the same lock that worker threads use when they add
            // to it.
            lock (SystemInfos.Singleton.CurrentConverterListLock)
            {
                SystemInfos.Singleton.CurrentConverterFileList.Clear();
            }
            this.m_ConvertList?.Clear();
            this.m_FileNameList?.Clear();
        }

        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the add buttons, removal during a run tells the user why it is refused.
            if (!FileConvertChannel.Singleton.IsFinished)
            {
                FileConvertChannel.ShowMessage("当前有任务正在执行，无法进行操作", false);
                return;
            }
            if (!FileConvertChannel.ShowMessage("是否从列表中移除该文件?", true))
            {
                return;
            }
            // delItem starts as a throwaway object. The Any callback replaces it with the shared
            // entry whose path matches, and only then is it removed; if no path matches, Remove is
            // never called.
            ItemInfomation delItem = new ItemInfomation();
            ItemInfomation item = this.dataFileList.SelectedItem as ItemInfomation;
            if (item != null)
            {
                lock (SystemInfos.Singleton.CurrentConverterListLock)
                {
                    if (SystemInfos.Singleton.CurrentConverterFileList.Any(x =>
                    {
                        if (x.SourceFilePath == item.SourceFilePath)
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
                // The Removed status is set on the grid row's object; PageLoaded treats shared
                // entries with this status as gone.
                item.Status = StatusType.Removed;
                this.m_ConvertList.Remove(item);
                m_FileNameList.Remove(item.SourceFilePath);
                // Removing the last row calls OnEndConvert(true) on the channel.
                if (this.m_ConvertList.Count <= 0)
                {
                    FileConvertChannel.Singleton.OnEndConvert(true);
                }
            }
        }

        private void BtnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            ItemInfomation item = this.dataFileList.SelectedItem as ItemInfomation;
            if (item != null)
            {
                OpenFile(item, false);
            }
        }

        private void BtnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            ItemInfomation item = this.dataFileList.SelectedItem as ItemInfomation;
            if (item != null)
            {
                OpenFile(item, true);
            }
        }

        private void OpenFile(ItemInfomation itemInfo, bool isOpenFile)
        {
            // Prefers the converted output at FileConvertPath and falls back to the source file
            // when the output is missing. Opening a file goes through the shell's associated
            // program. Showing in a folder accepts a file or a directory and does nothing when
            // neither path exists.
            string sourceFilePath = itemInfo.FileConvertPath;
            if (isOpenFile)
            {

                if (!File.Exists(sourceFilePath))
                {
                    sourceFilePath = itemInfo.SourceFilePath;
                }
                try
                {
                    Process.Start(new ProcessStartInfo(sourceFilePath) { UseShellExecute = true });
                }
                catch (Exception)
                {
                    FileConvertChannel.ShowMessage("预览文件时请确保本机上安装相应阅读软件", false);
                }
            }
            else
            {
                if (!File.Exists(sourceFilePath) && !Directory.Exists(sourceFilePath))
                {
                    sourceFilePath = itemInfo.SourceFilePath;
                }
                if (File.Exists(sourceFilePath) || Directory.Exists(sourceFilePath))
                {
                    GeneralUtility.OpenFolderAndSelectFile(sourceFilePath);
                }

            }
        }

        //单个单击文件名称图标进行转换
        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking a row's icon acts on its status. Ready, Completed, NeedDecrypt and Error
            // rows are reset to checked Ready and converted alone, ReadyToStar becomes Waiting,
            // Waiting becomes Error, and other statuses do nothing.
            ItemInfomation item = this.dataFileList.SelectedItem as ItemInfomation;
            if (item == null)
            {
                FileConvertChannel.ShowMessage("读取出错,请重新操作!", false);
                return;
            }
            if (item.TotalPagesStr == "读取中")
            {
                FileConvertChannel.ShowMessage("当前文档正在读取中，不可操作!", false);
                return;
            }
            if (item.Status == StatusType.Ready|| item.Status == StatusType.Completed|| item.Status == StatusType.NeedDecrypt|| item.Status == StatusType.Error)
            {
                if (item.Status == StatusType.Completed || item.Status == StatusType.NeedDecrypt || item.Status == StatusType.Error)
                {
                    item.ItemIsChecked = true;
                    item.PersentValue = 0;
                    item.Status = StatusType.Ready;
                }
                item.ItemIsChecked = true;
                List<ItemInfomation> newList = new List<ItemInfomation>() { item };
				//单机开始转换埋点
				FileConvertChannel.Singleton.SendBuriedCode?.Invoke(ValdeLia.Model.DataCollectionLogContentTypeEnum.Conversion,
						new List<object>() {
						"单个转换",
					    newList
						});
                // The one-row list goes through the same checks as a full start, so in Decrypt
                // format the password dialog opens for this row.
                this.StartConvert(newList);
            }
            else if (item.Status == StatusType.ReadyToStar)
            {
                item.Status = StatusType.Waiting;
            }else if(item.Status == StatusType.Waiting)
            {
                item.Status = StatusType.Error;
            }
        }

        private void Grid_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Each dropped path, file or folder, is expanded by GetAllFiles and the results are
            // joined. AddFiles then filters them just as it does for the dialog.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                List<string> pathList = new List<string>();
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (var file in files)
                {
                    var fileList = FileConvertChannel.GetAllFiles(file);
                    pathList.AddRange(fileList.ToArray());
                }
                this.AddFiles(pathList.ToArray());
            }
        }

        private void Grid_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Only file drops show the copy cursor; anything else is refused.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? System.Windows.DragDropEffects.Copy : System.Windows.DragDropEffects.None;
        }

        private object GetDataGridHitTest(MouseButtonEventArgs e)
        {
            // Walks from the element under the pointer up through its visual parents until a
            // DataGridRow is found, and returns null when the click is outside every row.
            Point hitPoint = e.GetPosition(this.dataFileList);
            DependencyObject hitObject = this.dataFileList.InputHitTest(hitPoint) as DependencyObject;
            while (hitObject != null)
            {
                if (hitObject is DataGridRow)
                {
                    return hitObject;
                }
                hitObject = VisualTreeHelper.GetParent(hitObject);
            }
            return hitObject;
        }

        private void DataFileList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A click on grid space outside the rows clears the selection. Exceptions from hit
                // testing are ignored.
                if (!(this.GetDataGridHitTest(e) is DataGridRow))
                {
                    this.dataFileList.Focus();
                    this.dataFileList.SelectedIndex = -1;
                }
            }
            catch (Exception)
            {
            }
        }

        private void BtnNavigateUI_Click(object sender, RoutedEventArgs e)
        {
            this.OpenFileDialog();
        }

        private void BtnStartConvert_Click(object sender, RoutedEventArgs e)
        {
            // With no run in progress, every row's error, progress and status are reset to Ready
            // before StartConvert, so completed or failed rows run again if they are checked.
            if (FileConvertChannel.Singleton.IsFinished)
            {
                foreach (var item in this.m_ConvertList)
                {
                    item.Error = null;
                    item.PersentValue = 0;
                    item.Status = StatusType.Ready;
                }
                if (m_ConvertList.Count > 0)
                {
                    //界面上的开始转换按钮埋点
                    FileConvertChannel.Singleton.SendBuriedCode?.Invoke(ValdeLia.Model.DataCollectionLogContentTypeEnum.Conversion,
                           new List<object>() {
                               "开始转换",
                               m_ConvertList.ToList()
                           });
                }

                this.StartConvert();
                return;
            }

			// During a run the same button clears the channel's tasks. StartShady is called on the
			// host window handle, then ClearList and EndShady run on a worker thread. This is
			// skipped when there is no host handle or IsClearTask is already set.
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

        private void PdfSplitMode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed text containing a non-digit is marked handled and so not entered.
            Regex myReg = new Regex("[^0-9]+");
            e.Handled = myReg.IsMatch(e.Text);
        }

        private void PdfSplitMode_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.PdfSplitMode_Changed();
        }

        private void PdfSplitMode_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 selects by-page splitting; any other index, including -1, means custom
            // ranges.
            SystemInfos.Singleton.IsPDFSplitByPage = this.PdfSplitMode.SelectedIndex == 1;
            this.PdfSplitMode_Changed();
        }

        private void PdfSplitMode_Changed()
        {
            // Only rows in Ready, Completed or NeedDecrypt get a rebuilt page list and split
            // pattern; rows in other statuses keep their settings.
            foreach (var item in this.m_ConvertList)
            {
                if(item.Status == StatusType.Ready || item.Status == StatusType.Completed || item.Status == StatusType.NeedDecrypt)
                {
                    this.m_Convert.InitPageList(item, true, true);
                    PdfSplitMode_Changed(item);
                }
            }
        }

        /// <summary>
        /// 页面中点击拆分方式的不同选项，此方法将该选项对应拆分方式设置给任务对象
        /// </summary>
        private void PdfSplitMode_Changed(ItemInfomation itemInfo)
        {
            // Rows with no page list only get the default range text and keep their pattern.
            if (itemInfo.Pagelist != null && itemInfo.Pagelist.Count > 0)
            {
                if (SystemInfos.Singleton.IsPDFSplitByPage)
                {
                    itemInfo.Pattern = ConvertPattern.SplitByPage;
                    // For example, the every-N box holding "3" gives PageRangeSave "3" and a
                    // display text built around that 3.
                    itemInfo.PageRangeSave = this.PdfSplitTextBox_Every.Text;
                    itemInfo.PageRangeSaveShow = "每" + itemInfo.PageRangeSave + "页分割";
                }
                else
                {
                    itemInfo.Pattern = ConvertPattern.Customize;
                    itemInfo.PageRangeSave = this.PdfSplitTextBox_Customize.Text;
                    // The display text shows MaxConvertPages as the page count, and an empty
                    // every-N box is filled with 1 here.
                    itemInfo.PageRangeSaveShow = string.Format("自定义,共{0}页", itemInfo.MaxConvertPages);
                    if (string.IsNullOrWhiteSpace(this.PdfSplitTextBox_Every.Text))
                    {
                        this.PdfSplitTextBox_Every.Text = "1";
                    }
                }
            }
            else
            {
                itemInfo.PageRangeSave = "全部";
            }
        }

        /// <summary>
        /// 全选或取消全选列表中的文件
        /// </summary>
        private void ImagesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Every row takes the header check box state. Reading IsChecked.Value throws if the
            // box is in the indeterminate state.
            CheckBox btn = sender as CheckBox;
            foreach (var item in this.m_ConvertList)
            {
                item.ItemIsChecked = btn.IsChecked.Value;
            }
        }

        /// <summary>
        /// 设置pdf文件拆分属性，预览要拆分的图片
        /// </summary>
        private void SelectPageNumber_Click(object sender, RoutedEventArgs e)
        {
            // Without full permissions, the NonmemberTips dialog is shown and no page selection
            // happens.
            if (!SoftUtility.SoftInfo.AllPermissions)
            {
                NonmemberTips nonmemberTips = new NonmemberTips(true);
                nonmemberTips.ShowDialog();
                return;
            }
            ItemInfomation itemInfo = (sender as FrameworkElement).Tag as ItemInfomation;
            // Rows that are loading, waiting or converting are left alone.
            if (itemInfo.Status != StatusType.Ready && itemInfo.Status != StatusType.Completed && itemInfo.Status != StatusType.NeedDecrypt)
            {
                return;
            }
            // PdfSplit and Img2Pdf build the page list with both flags true, other converters with
            // both false.
            if (this.m_Convert is PdfSplit || this.m_Convert is Img2Pdf)
            {

                this.m_Convert.InitPageList(itemInfo, true, true);
            }
            else
            {
                this.m_Convert.InitPageList(itemInfo, false, false);
            }
            PageNumberSelection pageNumberSelection;
            // The split variant of the dialog is chosen from SystemInfos.CurrentConverter, not
            // from this page's m_ConvertFormat.
            if (SystemInfos.Singleton.CurrentConverter == ConvertFormat.PdfSplit)
            {
                pageNumberSelection = new PageNumberSelection(itemInfo.Converter, itemInfo, true);
            }
            else
            {
                pageNumberSelection = new PageNumberSelection(itemInfo.Converter, itemInfo);
            }
            pageNumberSelection.ShowDialog();
            // After the dialog the row goes back to a checked Ready state, so the next run uses
            // its new page choice.
            if (itemInfo.Status != StatusType.Ready)
            {
                itemInfo.PersentValue = 0;
                itemInfo.Status = StatusType.Ready;
                itemInfo.ItemIsChecked = true;
            }
        }

        /// <summary>
        /// 上调
        /// </summary>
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
                int index = this.m_ConvertList.IndexOf(itemInfo);
                // For the first row Move receives -1 and throws, and the empty catch turns that
                // into a no-op; a Tag that is not in the list gives IndexOf -1 and ends the same
                // way.
                this.m_ConvertList.Move(index, index - 1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 下调
        /// </summary>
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
                int index = this.m_ConvertList.IndexOf(itemInfo);
                // For the last row the target index equals Count, so Move throws and the catch
                // ignores it.
                this.m_ConvertList.Move(index, index + 1);

            }
            catch (Exception)
            {
            }
        }

        private void ImagesRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            ImagesRadioButton btn = sender as ImagesRadioButton;
            // Matches on the control's Name; each pair of buttons writes one SystemInfos flag.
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
                default:
                    break;
            }
            // Whichever button changed, every row's Pattern is set from the speed flag, replacing
            // any pattern set earlier.
            foreach (var item in m_ConvertList)
            {
                item.Pattern = SystemInfos.Singleton.IsDocConvertOfSpeed ? ConvertPattern.Speed : ConvertPattern.Compatibility;
            }
        }

        private void FileChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.FileCheckedChanged();
        }

        private void FileCheckedChanged()
        {
            // All returns true for an empty list, so with no rows the check-all box is checked.
            if (this.m_ConvertList.All(x => x.ItemIsChecked == true))
            {
                this.AllFileChecked.IsChecked = true;
            }
            else
            {
                this.AllFileChecked.IsChecked = false;
            }
        }

        private void DataFileList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.FileNameWidthChanged();
        }

        private void FileNameWidthChanged()
        {
            #region 测试大小
            int hiddenColumns = 0;
            int visibleColumns = 0;
            foreach (var item in this.dataFileList.Columns)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    visibleColumns++;
                }
            }
            // Treats 6 as the column total. For example, on an 800-pixel grid, 4 visible columns
            // give 2 hidden and 800 × 0.42 = 336.0, while 5 visible give 1 hidden and 800 × 0.21 =
            // 168.0.
            hiddenColumns = 6 - visibleColumns;

            if (hiddenColumns >= 2)
            {
                foreach (var item in this.m_ConvertList)
                {
                    item.FileNameWidth = Math.Round(this.dataFileList.ActualWidth * (0.22 + 0.1 * hiddenColumns), 1);
                }
            }
            else
            {
                foreach (var item in this.m_ConvertList)
                {
                    item.FileNameWidth = Math.Round(this.dataFileList.ActualWidth * (0.16 + 0.05 * hiddenColumns), 1);
                }
            }
            #endregion
        }
        #region 压缩Combobox响应
        /// <summary>
        /// 压缩文件强度设置输入框响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CompressMode_Changed(object sender, RoutedEventArgs e)
        {
            // Saves the entered strength and reapplies the quality to every row.
            SystemInfos.Singleton.CompressionStrength = NumEdit.Value;
            this.SetCompressQuality(null);
        }

        /// <summary>
        /// 压缩文件强度选择Combobox响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CompressModeSelected_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Each combo writes only its own setting, and a -1 (no selection) is ignored, but the
            // quality is still recomputed for all rows.
            if (sender == this.CompressMode && this.CompressMode.SelectedIndex >= 0)
                SystemInfos.Singleton.CompressionMode = (CompressionModeEnum)this.CompressMode.SelectedIndex;
            else if (sender == this.CompressStrength && this.CompressStrength.SelectedIndex >= 0)
                SystemInfos.Singleton.CompressionLevel = (CompressionLevelEnum)this.CompressStrength.SelectedIndex;
            this.SetCompressQuality(null);
        }

        private void SetCompressQuality(ItemInfomation[] itemInfos = null)
        {
            // Events raised before the page finishes initializing do nothing here.
            if (!this.IsInitialized)
                return;
            int quality = 50;
            // Manual entry uses the saved strength; otherwise the levels map to Strong 30, medium
            // 50 and Small 70.
            if (SystemInfos.Singleton.CompressionMode == CompressionModeEnum.EnterPressurization)
            {
                quality = SystemInfos.Singleton.CompressionStrength;
            }
            else
            {
                switch (SystemInfos.Singleton.CompressionLevel)
                {
                    case CompressionLevelEnum.Strong:
                        quality = 30;
                        break;
                    case CompressionLevelEnum.medium:
                        quality = 50;
                        break;
                    case CompressionLevelEnum.Small:
                        quality = 70;
                        break;
                    default://新建时默认强度
                        quality = 50;
                        break;
                }
            }
            // The value is inverted before it is stored: Strong 30 becomes 70, Small 70 becomes
            // 30, and an entered strength of 80 becomes 20.
            quality = 100 - quality;
            // Null means all rows; LoadDocumentPages passes a single row.
            if (itemInfos == null)
            {
                itemInfos = this.m_ConvertList.ToArray();
            }
            foreach (var item in itemInfos)
            {
                // Only the OfficeOptions field for this page's format is written, and other
                // formats leave rows unchanged.
                switch (this.m_ConvertFormat)
                {
                    case ConvertFormat.PdfCompress:
                        item.OfficeOptions.PDFCompressQuality = quality;
                        break;
                    case ConvertFormat.Word2Pdf:
                        item.OfficeOptions.WordCompressQuality = quality;
                        break;
                    case ConvertFormat.Ppt2Pdf:
                        item.OfficeOptions.PPTCompressQuality = quality;
                        break;
                    case ConvertFormat.Excel2Pdf:
                        item.OfficeOptions.ExcelCompressQuality = quality;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
    }
}
