/*
 * Builds the inputs the tests share: a new temp folder per call, a picture of random pixels, a PDF
 * with an optional picture and passwords, and helpers that count pages and render a page. PDFs are
 * written and read with PdfSharp, pictures are made with SkiaSharp, and pages are rendered with
 * PDFtoImage.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SkiaSharp;

namespace PDFConvert.Tests
{
    /// <summary>
    /// Files the tests make: noisy pictures and PDFs.
    /// </summary>
    internal static class TestFiles
    {
        public static string NewFolder()
        {
            // GetRandomFileName gives a new name per call, under one shared pdfconvert-tests root
            // in the temp folder.
            var dir = Path.Combine(Path.GetTempPath(), "pdfconvert-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A picture of random pixels, which compresses badly at high quality.</summary>
        public static byte[] NoisyPicture(int width, int height, SKEncodedImageFormat format, int seed = 1)
        {
            // A fixed seed gives the same pixels for the same arguments, so size comparisons
            // repeat from run to run.
            var random = new Random(seed);
            using var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, new SKColor((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256)));
            // Quality 95 keeps a JPEG large, so a lower quality can shrink it.
            using var data = bitmap.Encode(format, 95);
            return data.ToArray();
        }

        /// <summary>A PDF of the given pages; with a picture, it fills the top half of every page.</summary>
        public static string MakePdf(string dir, string name, int pages, byte[] picture = null, string userPassword = null, string ownerPassword = null)
        {
            var path = Path.Combine(dir, name);
            using var document = new PdfDocument();
            using var image = picture == null ? null : XImage.FromStream(new MemoryStream(picture));
            for (int i = 0; i < pages; i++)
            {
                var page = document.AddPage();
                if (image != null)
                {
                    using var graphics = XGraphics.FromPdfPage(page);
                    // The picture is stretched to the full width and the top half of the height of
                    // the page.
                    graphics.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point / 2);
                }
            }
            // Encryption is applied only when a user password is given; an owner password alone is
            // not set.
            if (userPassword != null)
            {
                document.SecuritySettings.UserPassword = userPassword;
                document.SecuritySettings.OwnerPassword = ownerPassword;
            }
            document.Save(path);
            return path;
        }

        public static int PageCount(string path)
        {
            // Import mode opens the file for reading its pages, which is enough to count them.
            using var document = PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
            return document.PageCount;
        }

        public static SKBitmap Render(string pdfPath, int page = 0)
        {
            // The page index is zero-based, and at 36 DPI each point becomes half a pixel.
            return PDFtoImage.Conversion.ToImage(File.ReadAllBytes(pdfPath), page, null, new PDFtoImage.RenderOptions(Dpi: 36));
        }
    }
}
