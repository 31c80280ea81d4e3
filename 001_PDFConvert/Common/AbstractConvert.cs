/*
 * Defines the shared pipeline for every converter. Subclasses supply accepted extensions, page
 * counts and ConvertFile; callers fill item.Pagelist with InitPageList and then call Convert,
 * which sends each item through Run. Run first asks the nonmember gate in SystemInfos, then resets
 * progress to 0, runs the conversion, and raises progress to 100 for items that weren't cancelled
 * or removed, so subclasses report only intermediate values. Exceptions are caught in Run and
 * recorded on every item of the batch. GetOutputPath reads item.FileConvertPath as the output
 * directory until a converter replaces it with the written file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PDFConvert.Common.BllConvert;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;

namespace PDFConvert.Common
{
    /// <summary>
    /// 转换器基类：试用拦截、取消、进度、错误与输出文件名的规则
    /// </summary>
    public abstract class AbstractConvert
    {
        /// <summary>
        /// 是否在输出上加试用水印；非会员(或没有拦截时)为 true
        /// </summary>
        public bool IsNeedToAddStamp { get; set; } = true;

        /// <summary>
        /// 该格式接受的扩展名(小写，带点)
        /// </summary>
        protected abstract string[] GetExtensions(ConvertFormat format);

        /// <summary>
        /// 文件的页数；-1 需要密码，-2 无法读取(item.Error 为原因)
        /// </summary>
        public abstract int GetPageCount(ItemInfomation item);

        /// <summary>
        /// 转换一个文件，写入 item.FileConvertPath 所指的目录
        /// </summary>
        protected abstract void ConvertFile(ItemInfomation item);

        public bool ChekFileExt(string ext, ConvertFormat format)
        {
            // A null ext becomes an empty string and is lowercased before the lookup, so ".PDF"
            // matches ".pdf".
            return GetExtensions(format).Contains((ext ?? "").ToLowerInvariant());
        }

        /// <summary>
        /// 打开文件对话框的筛选器
        /// </summary>
        public string GetFileExt(ConvertFormat format)
        {
            // For example, {".jpg", ".png"} gives the pattern "*.jpg;*.png", used both in the
            // label and as the filter.
            var patterns = string.Join(";", GetExtensions(format).Select(x => "*" + x));
            return "支持的文件(" + patterns + ")|" + patterns;
        }

        /// <summary>
        /// 按 PageRangeSave 设置 item.Pagelist："全部"或空为所有页，否则为其中的页码。
        /// isUseRange 为 false 时取所有页；isSplit 且按页分割时 PageRangeSave 是每份页数，取所有页
        /// </summary>
        public void InitPageList(ItemInfomation item, bool isUseRange, bool isSplit = false)
        {
            var range = item.PageRangeSave;
            // All pages are taken when no range is used, when the range is blank or "全部", or when
            // splitting by page, because then PageRangeSave holds a page count rather than page
            // numbers.
            bool isAll = !isUseRange || string.IsNullOrWhiteSpace(range) || range == "全部"
                || (isSplit && item.Pattern == ConvertPattern.SplitByPage);
            // Starts as pages 1..TotalPages; a TotalPages of 0 or less gives an empty list, which
            // stays in place if the range fails to parse.
            var pages = Enumerable.Range(1, Math.Max(item.TotalPages, 0)).ToList();
            // A malformed range makes FPageNum throw FormatException, which is swallowed so the
            // all-pages list is kept.
            try
            {
                if (!isAll)
                {
                    // Pages past TotalPages are dropped only when TotalPages is known; for
                    // example, "2-4,9" with 5 pages gives 2,3,4.
                    pages = FPageNum.GetPage(range).Where(x => item.TotalPages <= 0 || x <= item.TotalPages).ToList();
                }
            }
            catch (FormatException)
            {
            }
            item.Pagelist = pages;
            // MaxConvertPages changes only when the page count is known, so an unreadable file
            // keeps its previous value.
            if (item.TotalPages > 0)
            {
                item.MaxConvertPages = pages.Count;
            }
        }

        /// <summary>
        /// 转换一个文件。先经试用拦截，拒绝时状态为 Cancel；异常时状态为 Failure，返回 false
        /// </summary>
        public virtual bool Convert(ItemInfomation item, ref string error)
        {
            // A single item is wrapped in an array so that Run's batch handling covers it as well.
            return Run(new[] { item }, () => ConvertFile(item), ref error);
        }

        /// <summary>
        /// 转换多个文件，逐个转换
        /// </summary>
        public virtual bool Convert(ItemInfomation[] items, ref string error)
        {
            bool result = true;
            foreach (var item in items)
            {
                // With &=, later items still convert after a failure; the result is false if any
                // item failed, and error keeps the last failure's message.
                result &= Convert(item, ref error);
            }
            return result;
        }

        /// <summary>
        /// 经试用拦截后执行 convert：拒绝时这些文件的状态为 Cancel；异常时为 Failure(Error 为异常)，返回 false
        /// </summary>
        protected bool Run(ItemInfomation[] items, Action convert, ref string error)
        {
            // The gate receives this converter; a null gate means no check is made.
            var gate = SystemInfos.Singleton.ActionForNonmemberAchieve;
            if (gate != null && !gate(this))
            {
                foreach (var item in items)
                {
                    item.Status = StatusType.Cancel;
                }
                // A refusal returns true with the items set to Cancel, so a multi-item Convert
                // goes on to the next item.
                return true;
            }
            try
            {
                foreach (var item in items)
                {
                    item.PersentValue = 0;
                }
                convert();
                // Items cancelled or removed during the conversion keep their last progress
                // instead of 100.
                foreach (var item in items.Where(x => !IsStopped(x)))
                {
                    item.PersentValue = 100;
                }
                return true;
            }
            catch (Exception ex)
            {
                foreach (var item in items)
                {
                    item.Error = ex;
                    item.Status = StatusType.Failure;
                }
                // Only the first item's path is named, for example "a.pdf: <message>", even when
                // the batch has several items.
                error = items[0].SourceFilePath + ": " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 用户取消或移除了该文件
        /// </summary>
        protected static bool IsStopped(ItemInfomation item)
        {
            return item.Status == StatusType.Cancel || item.Status == StatusType.Remove;
        }

        /// <summary>
        /// 输出目录中不覆盖任何已有文件(包括源文件)的路径，如 "a_压缩.pdf"、"a_压缩(1).pdf"
        /// </summary>
        protected static string GetOutputPath(ItemInfomation item, string suffix, string extension)
        {
            var name = Path.GetFileNameWithoutExtension(item.SourceFilePath) + suffix;
            var path = Path.Combine(item.FileConvertPath, name + extension);
            // For example, with "a_压缩.pdf" and "a_压缩(1).pdf" present, the loop ends at
            // "a_压缩(2).pdf".
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(item.FileConvertPath, name + "(" + i + ")" + extension);
            }
            return path;
        }
    }
}
