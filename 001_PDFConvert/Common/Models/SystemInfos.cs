/*
 * Keeps the program-wide state and the user's settings in one shared instance. Creating that
 * instance runs LoadConfig, which replaces a default from ConfigHelper only where the stored text
 * parses; SaveConfig writes the same keys back as text. The conversion page reads and writes these
 * settings and changes CurrentConverterFileList only while holding CurrentConverterListLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDFConvert.Common.Enums;
using ValdeLia.Helper;

namespace PDFConvert.Common.Models
{
    /// <summary>
    /// 全局状态与用户设置；设置在首次读取 Singleton 时从配置文件载入，SaveConfig 写回
    /// </summary>
    public class SystemInfos : ViewModelBase
    {
        /// <summary>
        /// The nested class's static field is built once by the runtime's type initialization, so
        /// every caller gets the same instance and LoadConfig runs once.
        /// </summary>
        public static SystemInfos Singleton { get { return NestedClass.Singleton; } }

        private SystemInfos()
        {
            // Property initializers have already run, so each default serves as the fallback when
            // a key is absent or does not parse.
            LoadConfig();
        }

        #region 运行状态

        public int CpuNumber { get; } = Environment.ProcessorCount;

        public IntPtr ParentHwnd { get; set; }

        public bool IsFinished { get; set; } = true;

        public ConvertFormat CurrentConverter { get; set; } = ConvertFormat.Compress;

        /// <summary>
        /// Take CurrentConverterListLock around every read or change; the page copies the list
        /// under the lock before looping over it.
        /// </summary>
        public List<ItemInfomation> CurrentConverterFileList { get; } = new List<ItemInfomation>();

        public object CurrentConverterListLock { get; } = new object();

        /// <summary>
        /// 非会员的试用拦截，由模块设置
        /// </summary>
        public Func<AbstractConvert, bool> ActionForNonmemberAchieve { get; set; }

        /// <summary>
        /// 非会员每种功能的试用次数
        /// </summary>
        public int MaxUserOtherFeatures { get; } = 3;

        /// <summary>
        /// 非会员可转换的页数
        /// </summary>
        public int MaxPage { get; } = 5;

        public bool IsCombineImages { get; set; }
        public bool IsCombineImagesToPDF { get; set; }
        public bool IsCompressionImagesToPDF { get; set; }
        public bool IsImagesPDF { get; set; }

        #endregion

        #region 用户设置

        private string outputDir;

        public string OutputDir { get => outputDir; set => SetProperty(ref outputDir, value); }

        public bool IsCustomPathMode { get; set; }

        public CompressionModeEnum CompressionMode { get; set; } = CompressionModeEnum.按级别;

        public CompressionLevelEnum CompressionLevel { get; set; } = CompressionLevelEnum.中度压缩;

        public int CompressionStrength { get; set; } = 50;

        public bool IsOutNewDocument { get; set; } = true;

        public bool IsDocConvertOfSpeed { get; set; } = true;

        public bool IsAutomaticallyPaginate { get; set; } = true;

        public bool IsPDFSplitByPage { get; set; } = true;

        /// <summary>
        /// 每种功能剩余的试用次数，键为 ConvertFormat 的名称
        /// </summary>
        public Dictionary<string, int> MaxUserOtherFeaturesValue { get; } = new Dictionary<string, int>();

        #endregion

        /// <summary>
        /// Office 压缩当前的文件扩展名
        /// </summary>
        public string GetDocumentExt()
        {
            // Through the aliases this also covers the compress formats: MSOfficeCompress is
            // ofc_word, WPSOfficeCompress ofc_ppt and OfficeCompress ofc_excel; every other format
            // yields an empty string.
            switch (CurrentConverter)
            {
                case ConvertFormat.ofc_word: return ".docx";
                case ConvertFormat.ofc_excel: return ".xlsx";
                case ConvertFormat.ofc_ppt: return ".pptx";
                default: return "";
            }
        }

        /// <summary>
        /// 从配置文件读取设置
        /// </summary>
        public void LoadConfig()
        {
            // A null from ConfigHelper keeps the current value.
            OutputDir = ConfigHelper.ReadValue(nameof(OutputDir)) ?? OutputDir;
            IsCustomPathMode = ReadBool(nameof(IsCustomPathMode), IsCustomPathMode);
            // Enum.TryParse accepts any alias name, e.g. "EnterPressurization" and "自定义" both give
            // 1; null or unknown text leaves the setting as it was.
            if (Enum.TryParse(ConfigHelper.ReadValue(nameof(CompressionMode)), out CompressionModeEnum mode)) CompressionMode = mode;
            if (Enum.TryParse(ConfigHelper.ReadValue(nameof(CompressionLevel)), out CompressionLevelEnum level)) CompressionLevel = level;
            if (int.TryParse(ConfigHelper.ReadValue(nameof(CompressionStrength)), out int strength)) CompressionStrength = strength;
            IsOutNewDocument = ReadBool(nameof(IsOutNewDocument), IsOutNewDocument);
            IsDocConvertOfSpeed = ReadBool(nameof(IsDocConvertOfSpeed), IsDocConvertOfSpeed);
            IsAutomaticallyPaginate = ReadBool(nameof(IsAutomaticallyPaginate), IsAutomaticallyPaginate);
            IsPDFSplitByPage = ReadBool(nameof(IsPDFSplitByPage), IsPDFSplitByPage);
            // 形如 "ofc_word:2;ofc_ppt:3"
            var trials = ConfigHelper.ReadValue(nameof(MaxUserOtherFeaturesValue)) ?? "";
            // Empty entries are dropped, and a pair without exactly one colon or with a
            // non-numeric count is skipped; a later duplicate key overwrites, so
            // "ofc_word:2;ofc_word:1" leaves 1.
            foreach (var pair in trials.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(':')))
            {
                if (pair.Length == 2 && int.TryParse(pair[1], out int times))
                {
                    MaxUserOtherFeaturesValue[pair[0]] = times;
                }
            }
        }

        /// <summary>
        /// 将设置写入配置文件
        /// </summary>
        public void SaveConfig()
        {
            ConfigHelper.WriteValue(nameof(OutputDir), OutputDir);
            ConfigHelper.WriteValue(nameof(IsCustomPathMode), IsCustomPathMode.ToString());
            ConfigHelper.WriteValue(nameof(CompressionMode), CompressionMode.ToString());
            ConfigHelper.WriteValue(nameof(CompressionLevel), CompressionLevel.ToString());
            ConfigHelper.WriteValue(nameof(CompressionStrength), CompressionStrength.ToString());
            ConfigHelper.WriteValue(nameof(IsOutNewDocument), IsOutNewDocument.ToString());
            ConfigHelper.WriteValue(nameof(IsDocConvertOfSpeed), IsDocConvertOfSpeed.ToString());
            ConfigHelper.WriteValue(nameof(IsAutomaticallyPaginate), IsAutomaticallyPaginate.ToString());
            ConfigHelper.WriteValue(nameof(IsPDFSplitByPage), IsPDFSplitByPage.ToString());
            // Written in the same key:count;key:count form that LoadConfig parses; enum and bool
            // values go out through ToString, and their TryParse calls read them back.
            ConfigHelper.WriteValue(nameof(MaxUserOtherFeaturesValue), string.Join(";", MaxUserOtherFeaturesValue.Select(x => x.Key + ":" + x.Value)));
        }

        private static bool ReadBool(string key, bool defaultValue)
        {
            // bool.TryParse ignores case, so "True" from ToString and "true" both read back.
            return bool.TryParse(ConfigHelper.ReadValue(key), out bool value) ? value : defaultValue;
        }

        class NestedClass
        {
            public static readonly SystemInfos Singleton = new SystemInfos();
        }
    }
}
