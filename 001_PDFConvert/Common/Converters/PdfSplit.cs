/*
 * Splits one PDF into several files. GetParts turns PageRangeSave into lists of page numbers,
 * either fixed-size groups when splitting by page or one list per comma-separated range when the
 * pattern is Customize. Each part is imported into a new document and saved as "<name>_<n>.pdf",
 * and item.FileConvertPath ends up pointing at the first part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PDFConvert.Common.BllConvert;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;

namespace PDFConvert.Common.Converters
{
    /// <summary>
    /// PDF 分割：按页(每 PageRangeSave 页一份)或自定义(PageRangeSave 中每个范围一份)，写出按源文件名编号的文件
    /// </summary>
    public class PdfSplit : PdfConvertBase
    {
        protected override void ConvertFile(ItemInfomation item)
        {
            //按页分割时 PageRangeSave 是每份页数，页码列表取所有页
            InitPageList(item, true, true);
            // For Customize, each range goes to FPageNum here, so a malformed range throws to Run
            // and marks the item as Failure.
            var parts = GetParts(item);
            using (var source = OpenDocument(item, PdfDocumentOpenMode.Import))
            {
                string first = null;
                for (int i = 0; i < parts.Count; i++)
                {
                    if (IsStopped(item))
                    {
                        // Stopping keeps the parts already written and leaves FileConvertPath
                        // still pointing at the directory.
                        return;
                    }
                    using (var part = new PdfDocument())
                    {
                        // Pages past the end of the source are skipped.
                        foreach (var page in parts[i].Where(x => x <= source.PageCount))
                        {
                            part.AddPage(source.Pages[page - 1]);
                        }
                        // GetOutputPath still reads item.FileConvertPath as the directory, which
                        // is why it is replaced only after the loop; the names run "a_1.pdf",
                        // "a_2.pdf" and so on.
                        var output = GetOutputPath(item, "_" + (i + 1), ".pdf");
                        SaveDocument(part, output);
                        first = first ?? output;
                    }
                    item.PersentValue = 90 * (i + 1) / parts.Count;
                }
                item.FileConvertPath = first;
            }
        }

        /// <summary>
        /// 每份的页码
        /// </summary>
        private static List<List<int>> GetParts(ItemInfomation item)
        {
            if (item.Pattern == ConvertPattern.Customize)
            {
                // Each range is one part; for example, "1-3,5" gives [1,2,3] and [5].
                return item.PageRangeSave.Split(new[] { ',', '，', ';', '；' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(FPageNum.GetPage).ToList();
            }
            // If InitPageList left the list empty because TotalPages was unknown, the fallback is
            // page 1 only.
            var pages = item.Pagelist != null && item.Pagelist.Count > 0 ? item.Pagelist : Enumerable.Range(1, Math.Max(item.TotalPages, 1)).ToList();
            // For example, 7 pages with "3" gives [1,2,3], [4,5,6] and [7]; a non-numeric or
            // non-positive value gives one page per part.
            int every = int.TryParse(item.PageRangeSave, out int value) && value > 0 ? value : 1;
            return pages.Select((page, index) => new { page, index })
                .GroupBy(x => x.index / every, x => x.page)
                .Select(x => x.ToList()).ToList();
        }
    }
}
