/*
 * Builds a PDF from images, with one page per image sized to the image's point dimensions. The
 * per-item path produces one file per item, and the array overload merges all items, in list
 * order, into a single document. Both paths go through Run, so the trial gate, failure handling
 * and final progress come from the base class.
 */
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using SkiaSharp;

namespace PDFConvert.Common.Converters
{
    /// <summary>
    /// 图片转 PDF：多张图片按列表顺序合并为一个 PDF，每张一页，页面大小同图片
    /// </summary>
    public class Img2Pdf : PdfConvertBase
    {
        protected override string[] GetExtensions(ConvertFormat format)
        {
            return new[] { ".jpg", ".jpeg", ".png", ".bmp" };
        }

        public override int GetPageCount(ItemInfomation item)
        {
            return 1;
        }

        /// <summary>
        /// Replaces the base per-item loop so that the whole batch is one Run call and one output
        /// file.
        /// </summary>
        public override bool Convert(ItemInfomation[] items, ref string error)
        {
            return Run(items, () => MergePictures(items), ref error);
        }

        protected override void ConvertFile(ItemInfomation item)
        {
            MergePictures(new[] { item });
        }

        /// <summary>
        /// 写入第一个文件的输出目录，所有文件的 FileConvertPath 设为写出的 PDF
        /// </summary>
        private void MergePictures(ItemInfomation[] items)
        {
            using (var document = new PdfDocument())
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (IsStopped(items[i]))
                    {
                        // Stopping any one item abandons the whole merge, and nothing is written.
                        return;
                    }
                    using (var image = LoadImage(items[i].SourceFilePath))
                    {
                        var page = document.AddPage();
                        page.Width = XUnit.FromPoint(image.PointWidth);
                        page.Height = XUnit.FromPoint(image.PointHeight);
                        using (var graphics = XGraphics.FromPdfPage(page))
                        {
                            graphics.DrawImage(image, 0, 0, image.PointWidth, image.PointHeight);
                        }
                    }
                    // Progress jumps to 90 as each image is placed; Run sets 100 once the file is
                    // saved.
                    items[i].PersentValue = 90;
                }
                // The output takes the first item's directory and name, for example "a_合并.pdf" for
                // several images or "a.pdf" for one.
                var output = GetOutputPath(items[0], items.Length > 1 ? "_合并" : "", ".pdf");
                SaveDocument(document, output);
                foreach (var item in items)
                {
                    // Every item in the batch points at the same merged file.
                    item.FileConvertPath = output;
                }
            }
        }

        /// <summary>
        /// JPEG 原样放入，其他图片经 SkiaSharp 转为 PNG
        /// </summary>
        private static XImage LoadImage(string path)
        {
            var extension = Path.GetExtension(path).ToLowerInvariant();
            if (extension == ".jpg" || extension == ".jpeg")
            {
                return XImage.FromFile(path);
            }
            // Non-JPEG images are decoded and re-encoded as PNG in memory before they are handed
            // to PdfSharp.
            using (var bitmap = SKBitmap.Decode(path))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            {
                return XImage.FromStream(new MemoryStream(data.ToArray()));
            }
        }
    }
}
