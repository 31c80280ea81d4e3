/*
 * Queues file conversions and runs them through one process-wide instance, then reports each
 * finished batch in dialogs. The private constructor starts the Run loop, which takes items that
 * AddConvert queued and starts one worker task per item while fewer than
 * SystemInfos.Singleton.CpuNumber are running. RunForList instead converts a whole array in a
 * single task. Both paths end in OnEndConvert, which compares the batch size with
 * m_ConvertFailList to choose a dialog, resets row state and raises EndConverted. Each task is
 * recorded in TaskDictionary so ClearList can wait for it.
 */
using ValdeLia.Dialogs;
using ValdeLia.Helper;
using ValdeLia.Model;
using ValdeLia.Utility.General;
using ValdeLia.Utility.SoftUtility;
using PDFConvert.Common;
using PDFConvert.Common.Converters;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Interop;
using PDFConvert.CppInteractive;

namespace PDFConvert
{
    /// <summary>
    /// 文件转换的通道
    /// </summary>
    public class FileConvertChannel
    {
        #region 字段

        #region public
        /// <summary>
        /// Set to true whenever AddConvert queues a new item, and back to false at the start of
        /// OnEndConvert.
        /// </summary>
        public bool IsRunForOne;

        /// <summary>
        /// The Run loop keeps polling while this is false. ClearList(true) sets it, which ends the
        /// loop, and from then on OnEndConvert skips its success, partial and error-detail dialogs.
        /// </summary>
        public bool IsAppExist { get; set; }

        /// <summary>
        /// True only while ClearList is blocked in Task.WaitAll on the collected tasks.
        /// </summary>
        public bool IsClearTask { get; set; }

        /// <summary>
        /// While this stays IntPtr.Zero, the customer-service choice in the all-failed dialog does
        /// nothing.
        /// </summary>
        public IntPtr MainWindowParentHwnd { get; set; } = IntPtr.Zero;

        /// <summary>
        /// Every change is mirrored into SystemInfos.Singleton.IsFinished. It becomes false when a
        /// conversion is queued or started and true when OnEndConvert runs.
        /// </summary>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Folder opened by the "go to export location" button. Run sets it from the last worker of
        /// a batch, and ProcessConvertFail sets it from each successful item.
        /// </summary>
        public string FilePath = "";

        /// <summary>
        /// All are raised with this instance as sender, except EndConverted, whose sender is the
        /// boxed isManul flag.
        /// </summary>
        public event EventHandler<EventArgs> DialogOpened;
        public event EventHandler<EventArgs> DialogClosed;
        public event EventHandler<EventArgs> StartConverted;
        public event EventHandler<EventArgs> EndConverted;
        public event EventHandler<EventArgs> UserLoginSucWb;

        /// <summary>
        /// Called near the end of every OnEndConvert with two values: the batch items as a list and
        /// the current failure list.
        /// </summary>
        public Action<DataCollectionLogContentTypeEnum, List<object>> SendBuriedCode { get; set; }

        /// <summary>
        /// Keyed by Task.Id. The constructor adds the Run loop task before any worker exists, and
        /// each worker removes its own entry when it ends.
        /// </summary>
        public Dictionary<int, Task> TaskDictionary { get; set; } = new Dictionary<int, Task>();
        /// <summary>
        /// Guards every read and write of TaskDictionary; m_LockObject is separate.
        /// </summary>
        private readonly object TaskListLockObj = new object();

        #endregion

        #region private

        /// <summary>
        /// Page instances cached per format, created on first request by GetPage.
        /// </summary>
        readonly Dictionary<ConvertFormat, PageFileList> m_PageList = new Dictionary<ConvertFormat, PageFileList>();

        /// <summary>
        /// Same per-format cache as m_PageList, for the FormatFactoryPageFileList page type.
        /// </summary>
        readonly Dictionary<ConvertFormat, FormatFactoryPageFileList> m_FormatFactoryPageFileList = new Dictionary<ConvertFormat, FormatFactoryPageFileList>();

        /// <summary>
        /// 要转换的文件队列
        /// </summary>
        private readonly List<ItemInfomation> m_ConvertFileQueue = new List<ItemInfomation>();

        /// <summary>
        /// 记录单文件转换的用户选项
        /// </summary>
        public Dictionary<object, object> RunForOneCheckedValue = new Dictionary<object, object>();

        /// <summary>
        /// 要失败的文件队列
        /// </summary>
        private List<ItemInfomation> m_ConvertFailList = new List<ItemInfomation>();

        /// <summary>
        /// Held whenever Run, AddConvert or ClearList touch m_ConvertFileQueue, and whenever Run's
        /// workers change the in-flight lists or add to m_ConvertFailList.
        /// </summary>
        private readonly object m_LockObject = new object();
        #endregion

        #endregion

        #region 构造

        /// <summary>
        /// The instance is created on first access through NestedClass, so the first caller also
        /// starts the Run loop.
        /// </summary>
        public static FileConvertChannel Singleton { get { return NestedClass.Singleton; } }

        private FileConvertChannel()
        {
            // No work is running yet, so the shared flag starts as finished.
            IsFinished = true;
            SystemInfos.Singleton.IsFinished = IsFinished;
            // The Run loop gets its own long-lived task, registered first in TaskDictionary.
            var task = Task.Factory.StartNew(() =>
            {
                Run();
            });
            TaskDictionary.Add(task.Id, task);
        }

        #endregion 

        #region 方法

        #region public
        /// <summary>
        /// 开始转换文件
        /// </summary>
        void Run()
        {
            // itemList holds items whose worker tasks are still running. Its count caps
            // concurrency at CpuNumber: with 4 CPUs and 3 running, only one more item is taken
            // this turn.
            var itemList = new List<ItemInfomation>();
            // Collects every item started in the current batch until the last worker hands the
            // whole set to OnEndConvert.
            var processFileFormat = new List<ItemInfomation>();

            #region 开始循环转换
            while (!IsAppExist)
            {
                while (itemList.Count < SystemInfos.Singleton.CpuNumber)
                {
                    #region 从队列中获取,文件转换信息，开始转换
                    ItemInfomation itemInfo = null;
                    lock (m_LockObject)
                    {
                        // With nothing queued, the loop sleeps 200 ms inside the lock and leaves
                        // the inner loop, then sleeps another 200 ms in the outer loop before
                        // polling again.
                        if (m_ConvertFileQueue.Count <= 0)
                        {
                            Thread.Sleep(200);
                            break;
                        }

                        // Items are taken oldest first.
                        itemInfo = m_ConvertFileQueue.ElementAt(0);
                        m_ConvertFileQueue.RemoveAt(0);
                    }

                    if (itemInfo == null)
                    {
                        continue;
                    }

                    // A cancelled item is dropped before it enters itemList or processFileFormat,
                    // so it does not count towards the batch size in OnEndConvert.
                    if (itemInfo.Status == StatusType.Cancel)
                    {
                        continue;
                    }

                    if (SystemInfos.Singleton.IsCustomPathMode)//自定义模式
                    {
                        // Custom path mode writes each output next to its own source file.
                        itemInfo.FileConvertPath = Path.GetDirectoryName(itemInfo.SourceFilePath);
                    }
                    else//导出地址模式
                    {
                        var outPutDir = SystemInfos.Singleton.OutputDir;
                        // A trailing backslash is appended so FileConvertPath is always in folder
                        // form, such as "D:\out\".
                        if(!outPutDir.EndsWith("\\")) { outPutDir += "\\"; }
                        if (!Directory.Exists(outPutDir)) { Directory.CreateDirectory(outPutDir); }
                        itemInfo.Status = StatusType.Start;
                        itemInfo.FileConvertPath = outPutDir;
                    }

                    // The item is in both lists before its worker starts, so the end-of-batch
                    // check cannot see itemList empty while this item is still pending.
                    lock (m_LockObject)
                    {
                        itemList.Add(itemInfo);
                        processFileFormat.Add(itemInfo);
                    }
                    var task = Task.Factory.StartNew(() =>
                    {
                        var error = "";
                        // A false return logs the error and marks a failure; otherwise a Cancel
                        // status marks it, so each item is counted once in m_ConvertFailList.
                        if (itemInfo.Converter.Convert(itemInfo, ref error) == false)
                        {
                            LogHelper.WriteLog(error);
                            lock (m_LockObject) { m_ConvertFailList.Add(itemInfo); }
                        }
                        else if (itemInfo.Status == StatusType.Cancel)
                        {
                            lock (m_LockObject) { m_ConvertFailList.Add(itemInfo); }
                        }
                        else if(itemInfo.Status != StatusType.Failure && itemInfo.Status != StatusType.TipFailure)
                        {
                            // An item the converter marked Failure or TipFailure keeps that status
                            // and is not added to m_ConvertFailList here.
                            itemInfo.Status = StatusType.Finish;
                        }

                        lock (m_LockObject)
                        {
                            // Frees a slot, so the Run loop may start another item on its next
                            // turn.
                            itemList.Remove(itemInfo);
                        }

                        ItemInfomation[] batch = null;
                        lock (m_LockObject)
                        {
                            // Only the last worker to finish sees both the queue and itemList
                            // empty, so the end-of-batch report fires once per batch;
                            // processFileFormat is cleared under the same lock so the next batch
                            // starts counting from zero. The report shows dialogs, so it runs
                            // after the lock is released.
                            if (m_ConvertFileQueue.Count <= 0 && itemList.Count <= 0)
                            {
                                // The folder of the last worker to finish becomes the export
                                // location shown after the batch.
                                FilePath = itemInfo.FileConvertPath;
                                batch = processFileFormat.ToArray();
                                processFileFormat.Clear();
                            }
                        }
                        if (batch != null)
                        {
                            OnEndConvert(false, batch);
                        }

                        lock (TaskListLockObj)
                        {
                            // Task.CurrentId inside the worker is that worker's own Id, the same
                            // key added to TaskDictionary below.
                            TaskDictionary.Remove(Task.CurrentId.Value);
                        }
                    });

                    lock (TaskListLockObj)
                    {
                        TaskDictionary.Add(task.Id, task);
                    }

                    #endregion
                }

                Thread.Sleep(200);
            }
            #endregion
        }

        /// <summary>
        /// 单文件转换
        /// </summary>
        /// <param name="itemInfos"></param>
        public void RunForList(ItemInfomation[] itemInfos)
        {
            // Every item is checked before anything starts. The first invalid item shows its
            // message and cancels the whole list.
            foreach (var itemInfo in itemInfos)
            {//验证文件是否存在以及用户权限
                if (!IsFileInfoVaild(itemInfo))
                {
                    return;
                }
            }

            // The whole array runs in one task through the first item's converter, using the array
            // overload of Convert.
            var task = Task.Factory.StartNew(() =>
            {
                var outPutDir = "";
                if (SystemInfos.Singleton.IsCustomPathMode)//自定义模式
                {
                    // In custom path mode the first item's source folder is used as the output
                    // folder for every item.
                    outPutDir = Path.GetDirectoryName(itemInfos[0].SourceFilePath);
                }
                else
                {
                    outPutDir = SystemInfos.Singleton.OutputDir;
                    if (!outPutDir.EndsWith("\\")) { outPutDir += "\\"; }
                }

                if (itemInfos.Length > 0)
                {
                    foreach (var itemInfo in itemInfos)
                    {
                        if (!Directory.Exists(outPutDir)) { Directory.CreateDirectory(outPutDir); }
                        itemInfo.Status = StatusType.Start;
                        itemInfo.FileConvertPath = outPutDir;
                    }
                }

                // StartConverted is raised from this worker thread, not from the caller's thread.
                IsFinished = false;
                SystemInfos.Singleton.IsFinished = IsFinished;
                StartConverted?.Invoke(this, EventArgs.Empty);

                var error = "";
                // The return value is ignored; ProcessConvertFail decides each item's outcome from
                // its Error and Status.
                itemInfos[0].Converter.Convert(itemInfos, ref error);
                ProcessConvertFail(itemInfos);
                OnEndConvert(false, itemInfos);
                lock (TaskListLockObj)
                {
                    TaskDictionary.Remove(Task.CurrentId.Value);
                }
            });
            lock (TaskListLockObj)
            {
                TaskDictionary.Add(task.Id, task);
            }
        }

        /// <summary>
        /// Items are checked one at a time. An invalid item stops the loop, so items before it stay
        /// queued and items after it are never added.
        /// </summary>
        public void AddConvert(params ItemInfomation[] itemInfos)
        {
            foreach (var itemInfo in itemInfos)
            {
                if (!IsFileInfoVaild(itemInfo))
                {
                    return;
                }

                // Contains uses the item's equality, so adding the same item twice while it waits
                // queues it once; the queue is read and changed under m_LockObject, as Run removes
                // from it under the lock.
                lock (m_LockObject)
                {
                    if (!m_ConvertFileQueue.Contains(itemInfo))
                    {
                        m_ConvertFileQueue.Add(itemInfo);
                        //单个文件转换处理
                        IsRunForOne = true;

                        IsFinished = false;
                        SystemInfos.Singleton.IsFinished = IsFinished;
                        // Raised once for each newly queued item, while m_ConvertFileQueue is
                        // still locked.
                        StartConverted?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// 清除任务队列
        /// </summary>
        public void ClearList(bool isClearAll, bool isClearList = true)
        {
            // With isClearList, visible rows are marked Remove and the list is emptied. Otherwise
            // rows are marked Cancel and kept, so OnEndConvert can reset their check box and
            // progress.
            lock (SystemInfos.Singleton.CurrentConverterListLock)
            {
                //清空队列时，需要关闭正在进行的任务。
                if (isClearList)
                {
                    foreach (var itemInfomation in SystemInfos.Singleton.CurrentConverterFileList)
                    {
                        itemInfomation.Status = StatusType.Remove;
                    }

                    //如果是用户点击了清空按钮，则清除所有的
                    SystemInfos.Singleton.CurrentConverterFileList.Clear();
                }
                else
                {
                    foreach (var itemInfomation in SystemInfos.Singleton.CurrentConverterFileList)
                    {
                        itemInfomation.Status = StatusType.Cancel;
                    }
                }
            }

            lock (m_LockObject)
            {
                // Emptying the queue stops Run from starting anything new. Workers already running
                // still finish and are waited on below.
                m_ConvertFileQueue.Clear();
            }
            List<Task> tasks;
            lock (TaskListLockObj)
            {
                if (isClearAll)
                {
                    // A full clear also stops the Run loop and waits for it. Otherwise the first
                    // dictionary value is skipped and only the rest are waited on.
                    IsAppExist = true;
                    tasks = TaskDictionary.Values.ToList();
                }
                else
                {//TaskDictionary.Values.FirstOrDefault()指一直在后台执行的任务
                    tasks = TaskDictionary.Values.Skip(1).ToList();
                }
            }
            if (tasks.Count > 0)
            {
                IsClearTask = true;
                // Blocks the calling thread until every collected task has ended.
                Task.WaitAll(tasks.ToArray());
                IsClearTask = false;
            }
        }

        /// <summary>
        /// Returns false and shows a message when the source file is missing or the output folder
        /// fails the read or write probe. The output folder is chosen the same way Run chooses it.
        /// </summary>
        private bool IsFileInfoVaild(ItemInfomation itemInfo)
        {
            if (!File.Exists(itemInfo.SourceFilePath))
            {
                ShowMessage(itemInfo.SourceFilePath + "文件不存在!");
                return false;
            }
            var outPutDir = SystemInfos.Singleton.IsCustomPathMode ?
                Path.GetDirectoryName(itemInfo.SourceFilePath) :
                SystemInfos.Singleton.OutputDir;
            var err = "";
            if (!FileConvertChannel.IsDirHaveRight(outPutDir, ref err))
            {
                ShowMessage(err);
                return false;
            }

            return true;
        }

        /// <summary>
        /// An item with an Error, or with a TipFailure, Failure or Cancel status, joins
        /// m_ConvertFailList. Any other item is marked Finish and sets FilePath, so FilePath ends
        /// up as the last successful item's folder.
        /// </summary>
        private void ProcessConvertFail(params ItemInfomation[] itemList)
        {
            foreach (var i in itemList)
            {
                if (i.Error != null || i.Status == StatusType.TipFailure || i.Status == StatusType.Failure || i.Status == StatusType.Cancel)
                {
                    m_ConvertFailList.Add(i);
                }
                else
                {
                    i.Status = StatusType.Finish;
                    FilePath = i.FileConvertPath;
                }
            }
        }

        /// <summary>
        /// convertNum is the batch size, and failureNum counts all failures collected since the
        /// last clear. For example, 5 and 2 give the partial dialog "成功3个,失败2个". 5 and 5 show a
        /// dialog only if some failure is TipFailure or Cancel, and 5 and 0 show the success
        /// dialog.
        /// </summary>
        public void OnEndConvert(bool isManul = false, params ItemInfomation[] itemList)
        {
            IsFinished = true;
            SystemInfos.Singleton.IsFinished = IsFinished;
            IsRunForOne = false;
            int convertNum = itemList.Length;
            int failureNum = m_ConvertFailList.Count;
            // The single-file options are cleared at the end of every batch.
            RunForOneCheckedValue.Clear();
            //如果全部文件都转换失败或全都存在问题
            if (convertNum == failureNum && failureNum > 0)
            {
                //如果有转换问题
                if (m_ConvertFailList.Any(x => x.Status == StatusType.TipFailure || x.Status == StatusType.Cancel))
                {
                    SoftUtility.Dispatcher.Invoke(() =>
                    {
                        // The customer-service page opens only when the user confirms and a parent
                        // window handle was set.
                        if (DlgMessageEx.OkCancel("导出失败!", "提示", false, true, "联系客服", "取消", true, false) && Singleton.MainWindowParentHwnd != IntPtr.Zero)
                        {
                            CppInteractiveManager.GotoCustomerService(Singleton.MainWindowParentHwnd);
                        }
                    });
                }
            }
            else if (convertNum > 0 && failureNum == 0)
            {//如果全部文件都转换成功
                // A manual end or an exiting app suppresses the success dialog; the failure dialog
                // above has no such check.
                if (!isManul && !IsAppExist)
                {
                    SoftUtility.Dispatcher.Invoke(() =>
                    {
                        if (DlgMessageEx.OkCancel("导出成功!", "提示", true, false, "前往导出位置", "", true, true))
                        {
                            // FilePath is usually a folder path such as "D:\out\".
                            // GetDirectoryName gives "D:\out", and Directory.Exists(FilePath) is
                            // true, so the folder is opened.
                            var dir = Path.GetDirectoryName(FilePath);
                            if (File.Exists(FilePath) || Directory.Exists(dir) || Directory.Exists(FilePath))
                            {
                                GeneralUtility.OpenFolderAndSelectFile(FilePath);
                            }
                            else if(!Directory.Exists(dir))
                            {
                                DlgMessage.OkCancel("该目录不存在"+Environment.NewLine+ dir, "提示");
                            }
                            else if(!File.Exists(FilePath))
                            {
                                DlgMessage.OkCancel("该文件不存在"+Environment.NewLine+ FilePath, "提示");
                            }
                        }
                    });
                }
            }
            else if (convertNum > 0 && failureNum > 0 && !isManul && !IsAppExist)
            {//部分文件转换成功
                SoftUtility.Dispatcher.Invoke(() =>
                {
                    var dlg = new DlgMessageEx();
                    List<Inline> inlineList = new List<Inline>();
                    Run titleRun = new Run("导出成功!" + Environment.NewLine) { FontSize = 14 };
                    // The count line is drawn in light grey under the larger title run.
                    Run countRun = new Run($"成功{convertNum - failureNum}个,失败{failureNum}个") { Foreground = new BrushConverter().ConvertFromString("#DDDDDD") as Brush };
                    inlineList.Add(titleRun);
                    inlineList.Add(countRun);
                    dlg.SetInitValue("提示", inlineList, "前往导出位置", "", false, true, true, true);
                    if (dlg.ShowDialog() == true)
                    {
                        var dir = Path.GetDirectoryName(FilePath);
                        if (File.Exists(FilePath) || Directory.Exists(dir) || Directory.Exists(FilePath))
                        {
                            GeneralUtility.OpenFolderAndSelectFile(FilePath);
                        }
                        else if (!Directory.Exists(dir))
                        {
                            DlgMessage.OkCancel("该目录不存在" + Environment.NewLine + dir, "提示");
                        }
                        else if (!File.Exists(FilePath))
                        {
                            DlgMessage.OkCancel("该文件不存在" + Environment.NewLine + FilePath, "提示");
                        }
                    }
                });
            }

            // Shown in addition to the dialog above: one entry per failed item that has an Error,
            // with its source path and exception message.
            if (m_ConvertFailList.Any(x => x.Error != null) && !isManul && !IsAppExist)
            {
                var error = "";
                foreach (var convertFailItemInfo in m_ConvertFailList)
                {
                    if (convertFailItemInfo.Error != null)
                    {
                        error += "失败文件:" + convertFailItemInfo.SourceFilePath + Environment.NewLine + convertFailItemInfo.Error.Message + Environment.NewLine;
                    }
                }
                SoftUtility.Dispatcher.Invoke(() =>
                {
                    DlgMessage.OkCancel(error, "提示", "", false);
                });
            }

            SendBuriedCode?.Invoke(DataCollectionLogContentTypeEnum.文件转换,
                new List<object>() { itemList.ToList(), m_ConvertFailList });

            // Finished and TipFailure rows are unchecked, and PdfStamp rows get a fresh converter
            // instance. Cancelled rows are unchecked and their progress is reset to 0.
            lock (SystemInfos.Singleton.CurrentConverterListLock)
            {
                foreach (var a in SystemInfos.Singleton.CurrentConverterFileList)
                {
                    if (a.Status == StatusType.Finish || a.Status == StatusType.TipFailure)
                    {
                        a.ItemIsChecked = false;
                        if (a.Converter is PdfStamp)
                        {
                            a.Converter = new PdfStamp();
                        }
                    }
                    else if (a.Status == StatusType.Cancel)
                    {
                        a.ItemIsChecked = false;
                        a.PersentValue = 0;
                    }
                }
            }

            EndConverted?.Invoke(isManul, EventArgs.Empty);
            // Cleared last, so the next batch's counts start from zero.
            m_ConvertFailList.Clear();
        }

        public void OnDialogOpened()
        {
            DialogOpened?.Invoke(this, EventArgs.Empty);
        }

        public void OnUserLoginSucWb()
        {
            UserLoginSucWb?.Invoke(this, EventArgs.Empty);
        }

        public void OnDialogClosed()
        {
            DialogClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the cached page for the format, creating it on first request. Any type other
        /// than the two page list types gives null.
        /// </summary>
        public object GetPage(ConvertFormat convertFormat, Type type)
        {
            if (type == typeof(FormatFactoryPageFileList))
            {
                if (!m_FormatFactoryPageFileList.TryGetValue(convertFormat, out var value))
                {
                    value = new FormatFactoryPageFileList(convertFormat);
                    m_FormatFactoryPageFileList.Add(convertFormat, value);
                }
                return value;
            }
            if (type == typeof(PageFileList))
            {
                if (!m_PageList.TryGetValue(convertFormat, out var list))
                {
                    list = new PageFileList(convertFormat);
                    m_PageList.Add(convertFormat, list);
                }
                return list;
            }
            return null;
        }
        #endregion

        #region static

        /// <summary>
        /// 弹出提示窗体
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="IsShowDialog"></param>
        /// <returns></returns>
        public static bool ShowMessage(string msg, bool IsShowDialog = false)
        {
            // With IsShowDialog, the two-argument OkCancel overload is used; otherwise "" and
            // false are passed as extra arguments.
            if (IsShowDialog)
            {
                return DlgMessage.OkCancel(msg, "提示");
            }
            return DlgMessage.OkCancel(msg, "提示", "", false);
        }

        /// <summary>
        /// Collects files depth-first: the files of a folder come before those of its subfolders. A
        /// file path returns just that path, and a path that does not exist returns an empty list.
        /// </summary>
        public static List<string> GetAllFiles(string filePath)
        {
            var list = new List<string>();
            if (File.Exists(filePath)) list.Add(filePath);
            if (Directory.Exists(filePath))
            {
                list.AddRange(Directory.GetFiles(filePath));
                foreach (var item in Directory.GetDirectories(filePath))
                {
                    list.AddRange(GetAllFiles(item));
                }
            }
            return list;
        }

        /// <summary>
        /// Returns false, with a message in err, at the first failed check. A missing folder is
        /// created during the read check, so a true result leaves the folder in place.
        /// </summary>
        public static bool IsDirHaveRight(string path, ref string err)
        {
            try//查看该目录是否有读取权限
            {
                if (Directory.Exists(path))
                {
                    Directory.GetFiles(path);
                }
                else
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch
            {
                err = "当前路径：" + path + "无读取权限，请检查!";
                return false;
            }

            try//查看该目录是否有写入权限
            {
                // Writing and deleting a probe file under a new random name proves write access
                // without touching a file already in that folder.
                var filePath = path + "\\" + Path.GetRandomFileName();
                File.WriteAllText(filePath, "test");
                File.Delete(filePath);
            }
            catch
            {
                err = "当前路径：" + path + "无写入权限，请检查!";
                return false;
            }

            return true;
        }

        #endregion

        #region 类

        /// <summary>
        /// The static field is initialized on first access to this nested class, which makes
        /// creation lazy and runs it once under CLR type initialization.
        /// </summary>
        class NestedClass
        {
            public static readonly FileConvertChannel Singleton = new FileConvertChannel();
        }

        #endregion
    }

    /// <summary>
    /// 用于兼容老接口
    /// </summary>
    public class OldWindow : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// Raw window handle wrapped so it can be passed where Windows Forms expects an
        /// IWin32Window owner.
        /// </summary>
        private IntPtr _handle;

        public OldWindow(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// Explicit interface implementation: Handle is reachable only through an IWin32Window
        /// reference.
        /// </summary>
        IntPtr System.Windows.Forms.IWin32Window.Handle => _handle;
    }

    #endregion
}
