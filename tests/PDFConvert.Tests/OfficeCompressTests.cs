/*
 * Tests the Office compress converters on a .docx written by hand as a ZIP package: content types,
 * relationships, a one-paragraph body, an app.xml that states three pages, and one noisy JPEG. The
 * Word converter must report the page count from that package, then write a smaller .docx beside
 * the source that keeps the same entry list and the picture's pixel width. Further tests check
 * which extensions each Office converter accepts and the -2 result for a file that is not a ZIP.
 */
using System.IO.Compression;
using System.Text;
using PDFConvert.Common.Converters;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using SkiaSharp;
using Xunit;

namespace PDFConvert.Tests
{
    public class OfficeCompressTests
    {
        /// <summary>A minimal valid .docx with a large noisy JPEG in word/media.</summary>
        private static string MakeDocx(string dir)
        {
            var path = Path.Combine(dir, "report.docx");
            // The archive is disposed when MakeDocx returns, which completes the ZIP before the
            // caller opens the path.
            using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
            // Entries default to NoCompression, so the source file's size includes every byte of
            // each part as written.
            void Add(string name, byte[] data, CompressionLevel level = CompressionLevel.NoCompression)
            {
                using var stream = zip.CreateEntry(name, level).Open();
                stream.Write(data);
            }
            void AddText(string name, string text) => Add(name, Encoding.UTF8.GetBytes(text));
            AddText("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Default Extension=\"jpeg\" ContentType=\"image/jpeg\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
            AddText("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
            AddText("word/document.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Hello</w:t></w:r></w:p></w:body></w:document>");
            AddText("word/_rels/document.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId5\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image\" Target=\"media/image1.jpeg\"/></Relationships>");
            // The test expects GetPageCount to return 3, the number stated here; the body itself
            // holds a single paragraph.
            AddText("docProps/app.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Properties xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/extended-properties\"><Pages>3</Pages></Properties>");
            // 500 by 400 random pixels encoded at quality 95 give a large JPEG that a lower
            // quality can shrink.
            Add("word/media/image1.jpeg", TestFiles.NoisyPicture(500, 400, SKEncodedImageFormat.Jpeg));
            return path;
        }

        [Fact]
        public void WordCompressGivesASmallerValidPackage()
        {
            var dir = TestFiles.NewFolder();
            var source = MakeDocx(dir);
            var converter = ConvertFactory.CreateConvert(ConvertFormat.ofc_word);
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = dir };
            // The Word compress quality is set on the item's OfficeOptions before Convert reads
            // it.
            item.OfficeOptions.WordCompressQuality = 70;
            string error = "";

            Assert.Equal(3, converter.GetPageCount(item));
            Assert.True(converter.Convert(item, ref error), error);

            // On success FileConvertPath changes from the output folder to the path of the written
            // file, so the same field is both input and result.
            Assert.EndsWith(".docx", item.FileConvertPath);
            Assert.NotEqual(source, item.FileConvertPath);
            Assert.True(new FileInfo(item.FileConvertPath).Length < new FileInfo(source).Length);
            using var before = ZipFile.OpenRead(source);
            using var after = ZipFile.OpenRead(item.FileConvertPath);
            // The same entry names in the same order show that no part was added or dropped.
            Assert.Equal(before.Entries.Select(x => x.FullName), after.Entries.Select(x => x.FullName));
            using var picture = after.GetEntry("word/media/image1.jpeg").Open();
            using var bitmap = SKBitmap.Decode(picture);
            // The picture keeps its width of 500 pixels while the package shrinks.
            Assert.Equal(500, bitmap.Width);
        }

        [Fact]
        public void EachOfficeConverterAcceptsItsOwnFormatOnly()
        {
            var word = ConvertFactory.CreateConvert(ConvertFormat.ofc_word);
            // The extension check ignores case: .DOCX passes.
            Assert.True(word.ChekFileExt(".DOCX", ConvertFormat.ofc_word));
            Assert.False(word.ChekFileExt(".xlsx", ConvertFormat.ofc_word));
            Assert.True(ConvertFactory.CreateConvert(ConvertFormat.ofc_excel).ChekFileExt(".xlsx", ConvertFormat.ofc_excel));
            // GetFileExt returns a filter string that contains the pattern *.pptx.
            Assert.Contains("*.pptx", ConvertFactory.CreateConvert(ConvertFormat.ofc_ppt).GetFileExt(ConvertFormat.ofc_ppt));
        }

        [Fact]
        public void AFileThatIsNotAPackageCannotBeRead()
        {
            var dir = TestFiles.NewFolder();
            var source = Path.Combine(dir, "broken.docx");
            File.WriteAllText(source, "not a zip");
            var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = dir };

            // -2 marks a source that cannot be opened, and the converter records an Error on the
            // item.
            Assert.Equal(-2, ConvertFactory.CreateConvert(ConvertFormat.ofc_word).GetPageCount(item));
            Assert.NotNull(item.Error);
        }
    }
}
