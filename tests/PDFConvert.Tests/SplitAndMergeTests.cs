/*
 * Tests PDF split by a fixed page count and by custom ranges on a generated five-page PDF, and
 * merging pictures of mixed formats into one PDF. The Split helper returns the page counts of the
 * output files in name order.
 */
using PDFConvert.Common.Converters;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using SkiaSharp;
using Xunit;

namespace PDFConvert.Tests
{
    public class SplitAndMergeTests
    {
        private static int[] Split(ConvertPattern pattern, string range)
        {
            var dir = TestFiles.NewFolder();
            var source = TestFiles.MakePdf(dir, "five.pdf", 5);
            var output = Path.Combine(dir, "out");
            Directory.CreateDirectory(output);
            var converter = ConvertFactory.CreateConvert(ConvertFormat.PdfSplit);
            converter.IsNeedToAddStamp = false;
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = output, Pattern = pattern, PageRangeSave = range };
            item.TotalPages = converter.GetPageCount(item);
            converter.InitPageList(item, true);
            string error = "";

            Assert.True(converter.Convert(item, ref error), error);
            // After a split FileConvertPath names the first part, five_1.pdf.
            Assert.Equal(Path.Combine(output, "five_1.pdf"), item.FileConvertPath);
            return Directory.GetFiles(output).OrderBy(x => x).Select(TestFiles.PageCount).ToArray();
        }

        [Fact]
        public void SplitEveryTwoPages()
        {
            // Five pages in groups of 2 give parts of 2, 2 and 1 pages.
            Assert.Equal(new[] { 2, 2, 1 }, Split(ConvertPattern.SplitByPage, "2"));
        }

        [Fact]
        public void SplitByCustomRanges()
        {
            // "1-2" makes one part and "5" another; pages 3 and 4 are left out.
            Assert.Equal(new[] { 2, 1 }, Split(ConvertPattern.Customize, "1-2,5"));
        }

        [Fact]
        public void PicturesMergeIntoOnePdfInListOrder()
        {
            var dir = TestFiles.NewFolder();
            var widths = new[] { 300, 100, 200 };
            var items = widths.Select((width, i) =>
            {
                // The middle picture is a JPEG and the others are PNG, so the merge must read both
                // formats.
                var path = Path.Combine(dir, i + (i == 1 ? ".jpg" : ".png"));
                File.WriteAllBytes(path, TestFiles.NoisyPicture(width, 50, i == 1 ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png));
                return new ItemInfomation { SourceFilePath = path, FileConvertPath = dir };
            }).ToArray();
            // In this test the RotatePage converter is the one that merges pictures into a PDF.
            var converter = ConvertFactory.CreateConvert(ConvertFormat.RotatePage);
            converter.IsNeedToAddStamp = false;
            string error = "";

            Assert.True(converter.ChekFileExt(".JPEG", ConvertFormat.RotatePage));
            Assert.True(converter.Convert(items, ref error), error);

            // Every item ends with the same FileConvertPath, the one merged PDF.
            Assert.All(items, x => Assert.Equal(items[0].FileConvertPath, x.FileConvertPath));
            using var document = PdfSharp.Pdf.IO.PdfReader.Open(items[0].FileConvertPath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
            // Page widths in points equal picture widths in pixels, in list order 300, 100, 200,
            // which shows one page per picture in order.
            Assert.Equal(widths, document.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(x => (int)Math.Round(x.Width.Point)).ToArray());
        }
    }
}
