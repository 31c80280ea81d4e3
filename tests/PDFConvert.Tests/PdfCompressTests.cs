/*
 * Runs the PDF compress converter end to end on PDFs made by TestFiles. The Compress helper
 * follows a fixed order: read the page count, build the page list, set the quality, then Convert.
 * The tests then check output size and page count, the chosen pages, passwords, unreadable input,
 * a refused trial, a removed item and the accepted extensions. Each test writes into its own fresh
 * temp folder, so it reads only its own files.
 */
using PDFConvert.Common;
using PDFConvert.Common.Converters;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using SkiaSharp;
using Xunit;

namespace PDFConvert.Tests
{
    public class PdfCompressTests
    {
        /// <summary>
        /// storedQuality goes to OfficeOptions.PDFCompressQuality; in the test below the stored 70
        /// gives a smaller file than 30, so a higher value is the stronger setting.
        /// </summary>
        private static ItemInfomation Compress(string source, string outDir, int storedQuality)
        {
            var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
            // With the stamp off, no trial watermark is drawn, so sizes and page counts reflect
            // compression alone.
            converter.IsNeedToAddStamp = false;
            Directory.CreateDirectory(outDir);
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = outDir, Converter = converter };
            // GetPageCount runs before InitPageList, which builds Pagelist from TotalPages.
            item.TotalPages = converter.GetPageCount(item);
            converter.InitPageList(item, true);
            item.OfficeOptions.PDFCompressQuality = storedQuality;
            string error = "";
            Assert.True(converter.Convert(item, ref error), error);
            return item;
        }

        [Fact]
        public void CompressGivesASmallerReadablePdfAndStrongerIsSmaller()
        {
            var dir = TestFiles.NewFolder();
            var source = TestFiles.MakePdf(dir, "noisy.pdf", 2, TestFiles.NoisyPicture(600, 400, SKEncodedImageFormat.Jpeg));

            // Two runs from the same source go to separate subfolders, so their outputs can be
            // compared by size.
            var strong = Compress(source, Path.Combine(dir, "strong"), 70);
            var weak = Compress(source, Path.Combine(dir, "weak"), 30);

            Assert.NotEqual(source, strong.FileConvertPath);
            Assert.Equal(2, TestFiles.PageCount(strong.FileConvertPath));
            Assert.True(new FileInfo(strong.FileConvertPath).Length < new FileInfo(source).Length);
            Assert.True(new FileInfo(weak.FileConvertPath).Length < new FileInfo(source).Length);
            Assert.True(new FileInfo(strong.FileConvertPath).Length < new FileInfo(weak.FileConvertPath).Length);
            // PersentValue reaches 100 once the conversion finishes.
            Assert.Equal(100, strong.PersentValue);
        }

        [Fact]
        public void CompressIntoTheSourceFolderNeverOverwritesTheSource()
        {
            var dir = TestFiles.NewFolder();
            var source = TestFiles.MakePdf(dir, "a.pdf", 1, TestFiles.NoisyPicture(200, 200, SKEncodedImageFormat.Png));
            var before = File.ReadAllBytes(source);

            // Both runs write into the folder that holds the source; each must choose a new name,
            // so the source bytes stay unchanged and the two output paths differ.
            var first = Compress(source, dir, 50);
            var second = Compress(source, dir, 50);

            Assert.Equal(before, File.ReadAllBytes(source));
            Assert.NotEqual(first.FileConvertPath, second.FileConvertPath);
            Assert.True(new FileInfo(first.FileConvertPath).Length < before.Length);
        }

        [Fact]
        public void CompressKeepsOnlyTheChosenPages()
        {
            var dir = TestFiles.NewFolder();
            var source = TestFiles.MakePdf(dir, "five.pdf", 5);
            var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
            converter.IsNeedToAddStamp = false;
            // "2-3,5" selects three of five pages; TotalPages is set by hand because GetPageCount
            // is not called here.
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = dir, PageRangeSave = "2-3,5", TotalPages = 5 };
            converter.InitPageList(item, true);
            string error = "";

            Assert.True(converter.Convert(item, ref error));
            Assert.Equal(3, TestFiles.PageCount(item.FileConvertPath));
        }

        [Fact]
        public void EncryptedPdfNeedsItsPassword()
        {
            var dir = TestFiles.NewFolder();
            // The user and owner passwords differ, so the test can show which one the converter
            // accepts.
            var source = TestFiles.MakePdf(dir, "locked.pdf", 3, userPassword: "secret", ownerPassword: "owner");
            var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
            converter.IsNeedToAddStamp = false;
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = dir, Converter = converter };

            // Both no password and the user password give -1; only the owner password opens the
            // file and yields 3 pages.
            Assert.Equal(-1, converter.GetPageCount(item));
            item.Password = "secret";
            Assert.Equal(-1, converter.GetPageCount(item));
            item.Password = "owner";
            item.TotalPages = converter.GetPageCount(item);
            Assert.Equal(3, item.TotalPages);
            converter.InitPageList(item, true);
            string error = "";
            Assert.True(converter.Convert(item, ref error), error);
            Assert.Equal(3, TestFiles.PageCount(item.FileConvertPath));
        }

        [Fact]
        public void AFileThatIsNotAPdfCannotBeRead()
        {
            var dir = TestFiles.NewFolder();
            var source = Path.Combine(dir, "fake.pdf");
            File.WriteAllText(source, "not a pdf at all");
            var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = dir };

            // -2 for an unreadable file, as against -1 above for a file that needs a password.
            Assert.Equal(-2, converter.GetPageCount(item));
            Assert.NotNull(item.Error);

            // Error is cleared, so the later NotNull proves that Convert sets it itself.
            item.Error = null;
            string error = "";
            Assert.False(converter.Convert(item, ref error));
            Assert.Equal(StatusType.Failure, item.Status);
            Assert.NotNull(item.Error);
            Assert.Contains("fake.pdf", error);
        }

        [Fact]
        public void ARefusedTrialCancelsAndWritesNothing()
        {
            var dir = TestFiles.NewFolder();
            var source = TestFiles.MakePdf(dir, "a.pdf", 1);
            var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = dir };
            AbstractConvert asked = null;
            // The hook receives the converter that asks to proceed, and returning false refuses;
            // the finally block resets the shared singleton, so later tests are not refused.
            SystemInfos.Singleton.ActionForNonmemberAchieve = x => { asked = x; return false; };
            try
            {
                string error = "";
                converter.Convert(item, ref error);
            }
            finally
            {
                SystemInfos.Singleton.ActionForNonmemberAchieve = null;
            }

            Assert.Same(converter, asked);
            Assert.Equal(StatusType.Cancel, item.Status);
            // Only the source remains in the folder: a refusal writes no output.
            Assert.Single(Directory.GetFiles(dir));
        }

        [Fact]
        public void ARemovedItemStopsWithoutWritingAFile()
        {
            var dir = TestFiles.NewFolder();
            var source = TestFiles.MakePdf(dir, "a.pdf", 2, TestFiles.NoisyPicture(100, 100, SKEncodedImageFormat.Jpeg));
            var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
            // An item marked Remove still makes Convert return true, yet nothing is written and
            // FileConvertPath stays the folder.
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = dir, Status = StatusType.Remove };
            string error = "";

            Assert.True(converter.Convert(item, ref error));
            Assert.Equal(dir, item.FileConvertPath);
            Assert.Single(Directory.GetFiles(dir));
        }

        [Fact]
        public void CompressAcceptsPdfFilesOnly()
        {
            var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
            Assert.True(converter.ChekFileExt(".PDF", ConvertFormat.Compress));
            Assert.False(converter.ChekFileExt(".docx", ConvertFormat.Compress));
            // The factory throws NotSupportedException for a format it does not build, EPUB here.
            Assert.Throws<NotSupportedException>(() => ConvertFactory.CreateConvert(ConvertFormat.EPUB));
        }
    }
}
