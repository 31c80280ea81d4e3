/*
 * Checks page-range handling: FPageNum.GetPage turns range text into one-based page numbers, and
 * InitPageList fills Pagelist and MaxConvertPages from PageRangeSave and TotalPages.
 */
using PDFConvert.Common.BllConvert;
using PDFConvert.Common.Converters;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using Xunit;

namespace PDFConvert.Tests
{
    public class PageRangeTests
    {
        [Theory]
        [InlineData("1-3,5", new[] { 1, 2, 3, 5 })]
        [InlineData("2，4;6-7", new[] { 2, 4, 6, 7 })]
        [InlineData(" 3 - 4 ,3", new[] { 3, 4 })]
        public void RangesAndSeparatorsGiveOneBasedPages(string range, int[] pages)
        {
            // A full-width comma and a semicolon separate items as an ASCII comma does, spaces
            // around numbers and dashes are tolerated, and a repeated page 3 appears once.
            Assert.Equal(pages, FPageNum.GetPage(range));
        }

        [Fact]
        public void PageListFollowsTheRangeOrEveryPage()
        {
            var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
            var item = new ItemInfomation { TotalPages = 6, PageRangeSave = "全部" };
            converter.InitPageList(item, true);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, item.Pagelist);

            // Pages past TotalPages are dropped: 9 exceeds 6, leaving 2 and 3, so MaxConvertPages
            // is 2.
            item.PageRangeSave = "2-3,9";
            converter.InitPageList(item, true);
            Assert.Equal(new[] { 2, 3 }, item.Pagelist);
            Assert.Equal(2, item.MaxConvertPages);

            item.PageRangeSave = "2";
            item.Pattern = ConvertPattern.SplitByPage;
            // With SplitByPage and the third argument true, "2" is not read as a page list; all
            // six pages are listed.
            converter.InitPageList(item, true, true);
            Assert.Equal(6, item.Pagelist.Count);
        }

        [Fact]
        public void NumberToChineseNamesSmallNumbers()
        {
            Assert.Equal("二", PDFConvert.Common.Utility.NumberToChinese(2));
            Assert.Equal("十五", PDFConvert.Common.Utility.NumberToChinese(15));
            Assert.Equal("四十", PDFConvert.Common.Utility.NumberToChinese(40));
        }
    }
}
