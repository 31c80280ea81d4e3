/*
 * Models one row of a conversion list as a bindable object: setters go through SetProperty so the
 * grid refreshes, and SourceFilePath also raises the derived DisplayFileName. The page fills
 * TotalPages and FileSize from a background load and moves Status and progress as work proceeds.
 * Copy builds a separate row whose page list and compression options are its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PDFConvert.Common.Enums;
using ValdeLia.Helper;

namespace PDFConvert.Common.Models
{
    /// <summary>
    /// 转换列表中的一个文件
    /// </summary>
    public class ItemInfomation : ViewModelBase
    {
        private string sourceFilePath;
        private string fileConvertPath;
        private StatusType status = StatusType.默认;
        private bool itemIsChecked = true;
        private int totalPages;
        /// <summary>
        /// The page compares this text with "读取中" to tell a file that is still being counted, so it
        /// must stay until the page count replaces it.
        /// </summary>
        private string totalPagesStr = "读取中";
        private int maxConvertPages;
        private string pageRangeSave = "全部";
        private string pageRangeSaveShow = "全部";
        private string fileSize;
        private int fileIndex;
        private double fileNameWidth;
        private int persentValue;
        private string persentPercentStr = "0%";

        public string SourceFilePath
        {
            get => sourceFilePath;
            set
            {
                SetProperty(ref sourceFilePath, value);
                // DisplayFileName has no field of its own, so its change notice has to be raised
                // here by hand.
                OnPropertyChanged(nameof(DisplayFileName));
            }
        }

        /// <summary>
        /// 输出目录；转换完成后为写出的文件
        /// </summary>
        public string FileConvertPath { get => fileConvertPath; set => SetProperty(ref fileConvertPath, value); }

        /// <summary>
        /// Path.GetFileName keeps the part after the last separator, e.g. "report.pdf" from a full
        /// path.
        /// </summary>
        public string DisplayFileName => Path.GetFileName(SourceFilePath);

        public AbstractConvert Converter { get; set; }

        public StatusType Status { get => status; set => SetProperty(ref status, value); }

        /// <summary>
        /// Set when reading fails; the page shows its Message when the page count comes back as -2.
        /// </summary>
        public Exception Error { get; set; }

        public bool ItemIsChecked { get => itemIsChecked; set => SetProperty(ref itemIsChecked, value); }

        /// <summary>
        /// 打开文档的密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 解密时输入的原密码
        /// </summary>
        public string OwnPassword { get; set; }

        public int TotalPages { get => totalPages; set => SetProperty(ref totalPages, value); }

        /// <summary>
        /// 页数读出前为"读取中"
        /// </summary>
        public string TotalPagesStr { get => totalPagesStr; set => SetProperty(ref totalPagesStr, value); }

        public int MaxConvertPages { get => maxConvertPages; set => SetProperty(ref maxConvertPages, value); }

        /// <summary>
        /// 页码范围，如 "全部"、"1-3,5"，按页分割时为每份的页数
        /// </summary>
        public string PageRangeSave { get => pageRangeSave; set => SetProperty(ref pageRangeSave, value); }

        public string PageRangeSaveShow { get => pageRangeSaveShow; set => SetProperty(ref pageRangeSaveShow, value); }

        /// <summary>
        /// Speed by default; the page switches it to Compatibility, Batch or Scope from its
        /// settings.
        /// </summary>
        public ConvertPattern Pattern { get; set; } = ConvertPattern.Speed;

        /// <summary>
        /// 要转换的页(从1开始)
        /// </summary>
        public List<int> Pagelist { get; set; } = new List<int>();

        public string FileSize { get => fileSize; set => SetProperty(ref fileSize, value); }

        public int FileIndex { get => fileIndex; set => SetProperty(ref fileIndex, value); }

        public double FileNameWidth { get => fileNameWidth; set => SetProperty(ref fileNameWidth, value); }

        /// <summary>
        /// 进度 0-100，同时设置 PersentPercentStr
        /// </summary>
        public int PersentValue
        {
            get => persentValue;
            set
            {
                SetProperty(ref persentValue, value);
                // Keeps the text in step, e.g. 45 gives "45%"; Copy relies on this, since it sets
                // only PersentValue.
                PersentPercentStr = value + "%";
            }
        }

        public string PersentPercentStr { get => persentPercentStr; set => SetProperty(ref persentPercentStr, value); }

        public OfficeOptionsModel OfficeOptions { get; private set; } = new OfficeOptionsModel();

        /// <summary>
        /// 独立的副本
        /// </summary>
        public ItemInfomation Copy()
        {
            // Converter and Error are shared references, Pagelist gets a new list with null turned
            // into an empty one, and OfficeOptions gets a member-wise copy, so editing the copy's
            // pages or quality leaves the source row alone.
            return new ItemInfomation
            {
                SourceFilePath = SourceFilePath,
                FileConvertPath = FileConvertPath,
                Converter = Converter,
                Status = Status,
                Error = Error,
                ItemIsChecked = ItemIsChecked,
                Password = Password,
                OwnPassword = OwnPassword,
                TotalPages = TotalPages,
                TotalPagesStr = TotalPagesStr,
                MaxConvertPages = MaxConvertPages,
                PageRangeSave = PageRangeSave,
                PageRangeSaveShow = PageRangeSaveShow,
                Pattern = Pattern,
                Pagelist = new List<int>(Pagelist ?? new List<int>()),
                FileSize = FileSize,
                FileIndex = FileIndex,
                FileNameWidth = FileNameWidth,
                PersentValue = PersentValue,
                OfficeOptions = OfficeOptions.Copy(),
            };
        }
    }

    /// <summary>
    /// 压缩质量数值(越大压缩越强)
    /// </summary>
    public class OfficeOptionsModel
    {
        /// <summary>
        /// The page stores 100 minus the chosen level here, e.g. the light level 70 becomes 30.
        /// </summary>
        public int PDFCompressQuality { get; set; } = 50;
        public int WordCompressQuality { get; set; } = 50;
        public int PPTCompressQuality { get; set; } = 50;
        public int ExcelCompressQuality { get; set; } = 50;

        public OfficeOptionsModel Copy()
        {
            // A member-wise clone is a full copy here because every member is an int.
            return (OfficeOptionsModel)MemberwiseClone();
        }
    }
}
