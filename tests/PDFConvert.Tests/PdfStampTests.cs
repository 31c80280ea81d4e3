/*
 * Tests PdfStamp and the trial watermark by rendering output pages to bitmaps and counting dark
 * pixels. StampedPage stamps a blank two-page PDF at a given location and angle and returns the
 * second page rendered; the theory compares a corner stamp with a centred stamp of the same text.
 * Two other tests render a preview PNG and check that the compress converter draws the watermark
 * only when IsNeedToAddStamp is set.
 */
using PDFConvert.Common;
using PDFConvert.Common.Converters;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using SkiaSharp;
using Xunit;

namespace PDFConvert.Tests
{
    public class PdfStampTests
    {
        /// <summary>Pixels that are not white within the given fractions of the page.</summary>
        private static int InkIn(SKBitmap bitmap, double left, double top, double right, double bottom)
        {
            int count = 0;
            // Fractions map to pixel rows and columns, and a pixel counts as ink when its red
            // channel is under 240.
            for (int y = (int)(top * bitmap.Height); y < (int)(bottom * bitmap.Height); y++)
                for (int x = (int)(left * bitmap.Width); x < (int)(right * bitmap.Width); x++)
                    if (bitmap.GetPixel(x, y).Red < 240) count++;
            return count;
        }

        private static SKBitmap StampedPage(WatermarkSettingsLocation location, float angle)
        {
            var dir = TestFiles.NewFolder();
            var item = new ItemInfomation { SourceFilePath = TestFiles.MakePdf(dir, "blank.pdf", 2), FileConvertPath = dir, TotalPages = 2 };
            var stamp = (PdfStamp)ConvertFactory.CreateConvert(ConvertFormat.Stamp);
            stamp.TextStampValue = "STAMP";
            stamp.Location = location;
            stamp.RotateAngle = angle;
            stamp.IsNeedToAddStamp = false;
            string error = "";

            Assert.True(stamp.Convert(item, ref error), error);

            Assert.EndsWith(".pdf", item.FileConvertPath);
            // Index 1 is the second of the two pages, so the stamp must reach past the first page.
            return TestFiles.Render(item.FileConvertPath, 1);
        }

        /// <summary>The stamp marks its corner, leaves the opposite quarter clean, and none of it falls off the page.</summary>
        [Theory]
        [InlineData(WatermarkSettingsLocation.TopLeft, 0, 0.5, 0.5)]
        [InlineData(WatermarkSettingsLocation.BottomRight, 45, 0, 0)]
        public void TextStampMarksItsCornerOnlyAndWholly(WatermarkSettingsLocation location, float angle, double cleanLeft, double cleanTop)
        {
            using var page = StampedPage(location, angle);
            using var centered = StampedPage(WatermarkSettingsLocation.Center, angle);

            // For TopLeft the quarter from 0.5,0.5 to 1,1 must be clean; for BottomRight the
            // quarter from 0,0 to 0.5,0.5.
            Assert.Equal(0, InkIn(page, cleanLeft, cleanTop, cleanLeft + 0.5, cleanTop + 0.5));
            int whole = InkIn(centered, 0, 0, 1, 1);
            // Ink within 5% of the centred stamp's total shows that the corner stamp is drawn
            // whole, not cut at the page edge.
            Assert.InRange(InkIn(page, 0, 0, 1, 1), whole * 0.95, whole * 1.05);
        }

        [Fact]
        public async Task GetAllImageAsyncRendersTheFirstPageToPng()
        {
            var dir = TestFiles.NewFolder();
            var item = new ItemInfomation { SourceFilePath = TestFiles.MakePdf(dir, "two.pdf", 2), TotalPages = 2 };
            var stamp = new PdfStamp();
            stamp.InitPageList(item, true);

            // 30 acts as the DPI: the width check expects 595 points × 30 / 72 ≈ 248 pixels.
            var picture = await stamp.GetAllImageAsync(item, Path.Combine(dir, "preview"), PicFormat.PNG, 30, null, 1);

            Assert.Single(Directory.GetFiles(Path.Combine(dir, "preview")));
            using var bitmap = SKBitmap.Decode(picture);
            Assert.Equal(SKEncodedImageFormat.Png, SKCodec.Create(picture).EncodedFormat);
            Assert.Equal(Math.Round(595 * 30 / 72.0), bitmap.Width, 1.0);
        }

        [Fact]
        public void CompressOutputCarriesTheTrialWatermarkOnlyWhenNeeded()
        {
            var dir = TestFiles.NewFolder();
            var source = TestFiles.MakePdf(dir, "blank.pdf", 1);
            // The watermark text is set in shared Globals before either run.
            Globals.WaterContent = "TRIAL";
            int Ink(bool isNeedToAddStamp)
            {
                var converter = ConvertFactory.CreateConvert(ConvertFormat.Compress);
                converter.IsNeedToAddStamp = isNeedToAddStamp;
                var item = new ItemInfomation { SourceFilePath = source, FileConvertPath = dir };
                string error = "";
                Assert.True(converter.Convert(item, ref error), error);
                using var page = TestFiles.Render(item.FileConvertPath);
                return InkIn(page, 0, 0, 1, 1);
            }

            // More than 50 ink pixels with the stamp on, and none with it off, on an otherwise
            // blank page.
            Assert.True(Ink(true) > 50);
            Assert.Equal(0, Ink(false));
        }
    }
}
