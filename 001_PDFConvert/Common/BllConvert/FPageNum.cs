/*
 * Parses a page-range string into a list of distinct 1-based page numbers in input order; bad
 * numbers fail through int.Parse, and pages below 1 fail with FormatException.
 */
using System;
using System.Collections.Generic;

namespace PDFConvert.Common.BllConvert
{
    /// <summary>
    /// 页码范围解析
    /// </summary>
    public static class FPageNum
    {
        /// <summary>
        /// "1-3,5" 为 1,2,3,5；分隔符可为 ","、"，"、";"。页码从1开始，保持输入的顺序，重复的只取一次
        /// </summary>
        public static List<int> GetPage(string range)
        {
            var pages = new List<int>();
            foreach (var part in range.Split(new[] { ',', '，', ';', '；' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var bounds = part.Split('-');
                int start = int.Parse(bounds[0].Trim());
                // With more than one '-', only the first and last bounds count, so "2-9-4" is read
                // as 2 to 4.
                int end = bounds.Length > 1 ? int.Parse(bounds[bounds.Length - 1].Trim()) : start;
                if (start < 1 || end < 1)
                {
                    throw new FormatException("页码从1开始: " + part);
                }
                // A descending range counts down, so "5-3" gives 5,4,3; the loop runs until it
                // passes end in the chosen direction.
                int step = start <= end ? 1 : -1;
                for (int page = start; page != end + step; page += step)
                {
                    // A duplicate keeps its first position, so "3,1-3" gives 3,1,2.
                    if (!pages.Contains(page))
                    {
                        pages.Add(page);
                    }
                }
            }
            return pages;
        }
    }
}
