/*
 * Adds a text or image watermark to PDF pages and also renders PDF pages to image files.
 * CreateStampImage turns the text (drawn by DrawText) or the bitmap into a PNG XImage with the
 * opacity already applied, and DrawStamp places it on each page using Zoom, RotateAngle, Flip and
 * Location. AddTrialStamp reuses the same drawing with fixed settings and is called from
 * SaveDocument. GetAllImageAsync runs on a worker task and is cancelled through
 * GetAllImageAsyncTaskCancel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using SkiaSharp;

namespace PDFConvert.Common.Converters
{
    /// <summary>
    /// PDF 加水印：文字(由 SkiaSharp 画成透明图片)或图片，按位置、缩放、旋转、翻转和透明度画在所选的页上
    /// </summary>
    public class PdfStamp : PdfConvertBase
    {
        public string TextStampValue { get; set; }

        /// <summary>
        /// Used only when TextStampValue is empty.
        /// </summary>
        public Bitmap ImageStampValue { get; set; }

        public WatermarkSettingsFlip Flip { get; set; } = WatermarkSettingsFlip.None;

        public WatermarkSettingsLocation Location { get; set; } = WatermarkSettingsLocation.Center;

        /// <summary>
        /// 缩放，1 为 100%
        /// </summary>
        public float Zoom { get; set; } = 1;

        /// <summary>
        /// 不透明度，1 为不透明
        /// </summary>
        public float Transparency { get; set; } = 1;

        /// <summary>
        /// 旋转角度(度，逆时针)
        /// </summary>
        public float RotateAngle { get; set; }

        /// <summary>
        /// 为 true 时在页与页之间停止加水印
        /// </summary>
        public bool AddStampCancel { get; set; }

        /// <summary>
        /// The token is read when GetAllImageAsync starts, so replacing this source afterwards
        /// doesn't cancel a render already running.
        /// </summary>
        public CancellationTokenSource GetAllImageAsyncTaskCancel { get; set; } = new CancellationTokenSource();

        protected override void ConvertFile(ItemInfomation item)
        {
            // Pagelist is rebuilt from PageRangeSave before stamping, so any earlier list on the
            // item is replaced.
            InitPageList(item, true);
            AddStampWithItemInfomation(item, false);
        }

        /// <summary>
        /// 在 item.Pagelist 的页上加水印，写入 item.FileConvertPath 目录，并将其设为写出的文件。
        /// 预览时不加试用水印
        /// </summary>
        public void AddStampWithItemInfomation(ItemInfomation item, bool isPreview)
        {
            using (var document = OpenDocument(item, PdfDocumentOpenMode.Modify))
            using (var stamp = CreateStampImage())
            {
                // An empty or null Pagelist means every page of the document.
                var pages = item.Pagelist != null && item.Pagelist.Count > 0 ? item.Pagelist : Enumerable.Range(1, document.PageCount).ToList();
                for (int i = 0; i < pages.Count; i++)
                {
                    // Stopping returns before the save, so no file is written.
                    if (AddStampCancel || IsStopped(item))
                    {
                        return;
                    }
                    // Page numbers past the end are skipped, and a null stamp still saves an
                    // unmarked copy.
                    if (pages[i] <= document.PageCount && stamp != null)
                    {
                        DrawStamp(document.Pages[pages[i] - 1], stamp);
                    }
                    item.PersentValue = 90 * (i + 1) / pages.Count;
                }
                var output = GetOutputPath(item, "_水印", ".pdf");
                // A preview passes false so that it is saved without the trial stamp.
                SaveDocument(document, output, !isPreview);
                item.FileConvertPath = output;
            }
        }

        /// <summary>
        /// 将 item.SourceFilePath 的页(item.Pagelist 中的前 pageCount 页)按 dpi 渲染为图片，写入 imagePath 目录，
        /// 返回第一张图片的路径
        /// </summary>
        public Task<string> GetAllImageAsync(ItemInfomation item, string imagePath, PicFormat format, int dpi, Action<int> progress, int pageCount)
        {
            var token = GetAllImageAsyncTaskCancel.Token;
            return Task.Run(() =>
            {
                Directory.CreateDirectory(imagePath);
                var bytes = File.ReadAllBytes(item.SourceFilePath);
                var pages = item.Pagelist != null && item.Pagelist.Count > 0 ? item.Pagelist
                    : Enumerable.Range(1, PDFtoImage.Conversion.GetPageCount(bytes, item.Password)).ToList();
                string first = null;
                var extension = format == PicFormat.PNG ? ".png" : ".jpg";
                var name = Path.GetFileNameWithoutExtension(item.SourceFilePath);
                // At most pageCount images are produced, taken from the start of the page list.
                for (int i = 0; i < Math.Min(pageCount, pages.Count); i++)
                {
                    // Cancellation is checked before each page; the token is also given to
                    // Task.Run, so a task cancelled before it starts never runs.
                    token.ThrowIfCancellationRequested();
                    // Files are named "<name>_<page>.png" or ".jpg", and File.Create overwrites
                    // any existing file with that name.
                    var path = Path.Combine(imagePath, name + "_" + pages[i] + extension);
                    // The renderer takes zero-based page indices, hence pages[i] - 1.
                    using (var bitmap = PDFtoImage.Conversion.ToImage(bytes, pages[i] - 1, item.Password, new PDFtoImage.RenderOptions(Dpi: dpi)))
                    using (var data = bitmap.Encode(format == PicFormat.PNG ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 90))
                    using (var file = File.Create(path))
                    {
                        data.SaveTo(file);
                    }
                    first = first ?? path;
                    // The progress callback receives the number of pages rendered so far.
                    progress?.Invoke(i + 1);
                }
                // Returns null if no page was rendered.
                return first;
            }, token);
        }

        /// <summary>
        /// 在每页中央加试用水印 Globals.WaterContent
        /// </summary>
        public static void AddTrialStamp(PdfDocument document)
        {
            // A blank trial text means no stamp is drawn.
            if (string.IsNullOrWhiteSpace(Globals.WaterContent))
            {
                return;
            }
            // Every property not set here keeps its default: center location, no flip.
            var stamp = new PdfStamp { TextStampValue = Globals.WaterContent, Transparency = 0.3f, RotateAngle = 30, Zoom = 1.5f };
            using (var image = stamp.CreateStampImage())
            {
                // Every page gets the trial stamp, regardless of Pagelist.
                foreach (var page in document.Pages)
                {
                    stamp.DrawStamp(page, image);
                }
            }
        }

        /// <summary>
        /// 水印图片(PNG，已含透明度)；没有文字也没有图片时为 null
        /// </summary>
        private XImage CreateStampImage()
        {
            SKBitmap bitmap = null;
            // Text takes precedence; the image is used only when there is no text.
            if (!string.IsNullOrEmpty(TextStampValue))
            {
                bitmap = DrawText(TextStampValue);
            }
            else if (ImageStampValue != null)
            {
                using (var stream = new MemoryStream())
                {
                    // Passing the bitmap through PNG keeps its alpha channel when it moves to
                    // SkiaSharp.
                    ImageStampValue.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    bitmap = SKBitmap.Decode(stream.ToArray());
                }
            }
            if (bitmap == null)
            {
                return null;
            }
            using (bitmap)
            using (var faded = new SKBitmap(bitmap.Width, bitmap.Height, SKColorType.Rgba8888, SKAlphaType.Premul))
            {
                // The paint's alpha scales the whole image; for example, a Transparency of 0.3
                // gives alpha 76, and values outside 0 to 1 are clamped.
                using (var canvas = new SKCanvas(faded))
                using (var paint = new SKPaint { Color = SKColors.White.WithAlpha((byte)(255 * Math.Clamp(Transparency, 0, 1))) })
                using (var image = SKImage.FromBitmap(bitmap))
                {
                    canvas.Clear(SKColors.Transparent);
                    canvas.DrawImage(image, 0, 0, SKSamplingOptions.Default, paint);
                }
                // Encoded as PNG so that the transparency reaches the PDF.
                using (var data = faded.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return XImage.FromStream(new MemoryStream(data.ToArray()));
                }
            }
        }

        /// <summary>
        /// 用含有这些字的系统字体画出文字
        /// </summary>
        private static SKBitmap DrawText(string text)
        {
            // The typeface is chosen by the first non-whitespace character only, so other scripts
            // in the same text use that font.
            var typeface = SKFontManager.Default.MatchCharacter(text.First(x => !char.IsWhiteSpace(x))) ?? SKTypeface.Default;
            using (var font = new SKFont(typeface, 96))
            using (var paint = new SKPaint { Color = new SKColor(128, 128, 128), IsAntialias = true })
            {
                font.GetFontMetrics(out var metrics);
                int width = (int)Math.Ceiling(font.MeasureText(text)) + 8;
                // Adds 4 units of padding on each side; for example, an ascent of -90 and a
                // descent of 24 give a height of 122.
                int height = (int)Math.Ceiling(metrics.Descent - metrics.Ascent) + 8;
                var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.Transparent);
                    // The baseline sits at 4 - ascent because the ascent is negative, which places
                    // the top of the glyphs at the padding.
                    canvas.DrawText(text, 4, 4 - metrics.Ascent, SKTextAlign.Left, font, paint);
                }
                return bitmap;
            }
        }

        /// <summary>
        /// 水印宽为页宽的 40% 乘以缩放，旋转后的外接框放在 Location 所指的九宫格位置
        /// </summary>
        private void DrawStamp(PdfPage page, XImage image)
        {
            double pageWidth = page.Width.Point, pageHeight = page.Height.Point;
            double width = pageWidth * 0.4 * Zoom;
            // The height keeps the image's aspect ratio; for example, a 595-pt-wide page at Zoom 1
            // with a 400x100 px image gives 238 x 59.5.
            double height = width * image.PixelHeight / image.PixelWidth;
            double cos = Math.Abs(Math.Cos(RotateAngle * Math.PI / 180)), sin = Math.Abs(Math.Sin(RotateAngle * Math.PI / 180));
            // The box is the rotated rectangle's bounding box; in the example above at 30°, it is
            // about 235.9 x 170.5.
            double boxWidth = width * cos + height * sin, boxHeight = width * sin + height * cos;
            // Location's integer value v is read as column v % 3 and row v / 3, so 4 gives column
            // 1 and row 1, the page center.
            int column = (int)Location % 3, row = (int)Location / 3;
            // Edge columns and rows keep the rotated box inside the page by offsetting its center
            // by half the box size.
            double x = column == 0 ? boxWidth / 2 : column == 1 ? pageWidth / 2 : pageWidth - boxWidth / 2;
            double y = row == 0 ? boxHeight / 2 : row == 1 ? pageHeight / 2 : pageHeight - boxHeight / 2;
            // Append draws over the page's existing content.
            using (var graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
            {
                graphics.TranslateTransform(x, y);
                // The angle is negated because XGraphics rotates in y-down page coordinates.
                graphics.RotateTransform(-RotateAngle);
                // The flip is applied after the rotation, so it mirrors the stamp along its own
                // axes.
                graphics.ScaleTransform(Flip == WatermarkSettingsFlip.Horizontal ? -1 : 1, Flip == WatermarkSettingsFlip.Vertical ? -1 : 1);
                graphics.DrawImage(image, -width / 2, -height / 2, width, height);
            }
        }
    }
}
