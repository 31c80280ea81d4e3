/*
 * Compresses a PDF in place in memory. Every image object is re-encoded as JPEG where that shrinks
 * it, pages outside item.Pagelist are removed, and the result is saved under a unique "_压缩" name
 * through SaveDocument, which may add the trial stamp. Stopping the item at any point returns
 * before anything is written.
 */
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PDFConvert.Common.Models;
using SkiaSharp;

namespace PDFConvert.Common.Converters
{
    /// <summary>
    /// PDF 压缩：以 JPEG 重新编码图片(质量为 100 - PDFCompressQuality)，变大的图片保持原样，压缩写出所选的页
    /// </summary>
    public class PdfCompress : PdfConvertBase
    {
        protected override void ConvertFile(ItemInfomation item)
        {
            // For example, a PDFCompressQuality of 40 gives a JPEG quality of 60.
            int quality = 100 - item.OfficeOptions.PDFCompressQuality;
            using (var document = OpenDocument(item, PdfDocumentOpenMode.Modify))
            {
                // Scans every object in the file, not just the pages to be kept, so images on
                // removed pages are re-encoded as well.
                var images = document.Internals.GetAllObjects().OfType<PdfDictionary>()
                    .Where(x => x.Stream != null && x.Elements.GetName("/Subtype") == "/Image").ToList();
                for (int i = 0; i < images.Count; i++)
                {
                    if (IsStopped(item))
                    {
                        return;
                    }
                    RecompressImage(images[i], quality);
                    // Progress rises to 90 across the images; a file with no images skips this
                    // loop.
                    item.PersentValue = 90 * (i + 1) / images.Count;
                }

                if (item.Pagelist != null && item.Pagelist.Count > 0)
                {
                    // Pages are removed from the last one down so that earlier indices stay valid;
                    // for example, with 5 pages and Pagelist {2,4}, pages 5, 3 and 1 are removed.
                    // An empty Pagelist keeps every page.
                    for (int page = document.PageCount; page >= 1; page--)
                    {
                        if (!item.Pagelist.Contains(page))
                        {
                            document.Pages.RemoveAt(page - 1);
                        }
                    }
                }
                if (IsStopped(item))
                {
                    return;
                }
                var output = GetOutputPath(item, "_压缩", ".pdf");
                SaveDocument(document, output);
                item.FileConvertPath = output;
            }
        }

        /// <summary>
        /// JPEG 与 8 位 RGB/灰度的原始像素图片以 JPEG 重新编码，更小时才替换
        /// </summary>
        private static void RecompressImage(PdfDictionary image, int quality)
        {
            var colorSpace = image.Elements.GetName("/ColorSpace");
            // Only DeviceRGB (3 components) and DeviceGray (1 component) are handled; 0 marks any
            // other color space as skipped.
            int components = colorSpace == "/DeviceRGB" ? 3 : colorSpace == "/DeviceGray" ? 1 : 0;
            var filterItem = image.Elements["/Filter"];
            // A one-element filter array or a single filter name gives that name, no filter gives
            // "", and anything else, such as a chain of filters, gives null, which is skipped.
            var filter = filterItem is PdfArray array && array.Elements.Count == 1 ? array.Elements.GetName(0)
                : filterItem is PdfName ? image.Elements.GetName("/Filter") : filterItem == null ? "" : null;
            // Decode arrays and image masks change how samples map to colors, so those images are
            // left alone.
            if (components == 0 || filter == null || image.Elements.ContainsKey("/Decode") || image.Elements.GetBoolean("/ImageMask"))
            {
                return;
            }

            SKBitmap bitmap = null;
            try
            {
                if (filter == "/DCTDecode")
                {
                    // DCT data is already JPEG, so the stored bytes are decoded directly.
                    bitmap = SKBitmap.Decode(image.Stream.Value);
                }
                else if ((filter == "" || filter == "/FlateDecode") && image.Elements.GetInteger("/BitsPerComponent") == 8)
                {
                    // Raw or Flate-compressed 8-bit samples are read through the unfiltered bytes;
                    // any other filter leaves bitmap null.
                    bitmap = FromPixels(image.Stream.UnfilteredValue, image.Elements.GetInteger("/Width"), image.Elements.GetInteger("/Height"), components);
                }
                if (bitmap == null)
                {
                    return;
                }
                byte[] encoded;
                using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, quality))
                {
                    encoded = data.ToArray();
                }
                // Compared against the stored, still-filtered length, so a re-encode that doesn't
                // shrink the stream keeps the original.
                if (encoded.Length < image.Stream.Value.Length)
                {
                    image.Stream.Value = encoded;
                    image.Elements.SetName("/Filter", "/DCTDecode");
                    // Any old DecodeParms belonged to the previous filter and would otherwise be
                    // applied to the JPEG data.
                    image.Elements.Remove("/DecodeParms");
                }
            }
            finally
            {
                bitmap?.Dispose();
            }
        }

        private static SKBitmap FromPixels(byte[] pixels, int width, int height, int components)
        {
            // For example, a 100x50 RGB image needs at least 15000 bytes; shorter data returns
            // null and the image is skipped.
            if (width <= 0 || height <= 0 || pixels.Length < width * height * components)
            {
                return null;
            }
            var bitmap = new SKBitmap(width, height, components == 1 ? SKColorType.Gray8 : SKColorType.Rgba8888, SKAlphaType.Opaque);
            // Gray stays at 1 byte per pixel, while RGB is widened to 4 bytes per pixel to match
            // Rgba8888.
            var target = new byte[width * height * (components == 1 ? 1 : 4)];
            for (int i = 0; i < width * height; i++)
            {
                if (components == 1)
                {
                    target[i] = pixels[i];
                    continue;
                }
                target[i * 4] = pixels[i * 3];
                target[i * 4 + 1] = pixels[i * 3 + 1];
                target[i * 4 + 2] = pixels[i * 3 + 2];
                // The added alpha byte is fully opaque, matching SKAlphaType.Opaque.
                target[i * 4 + 3] = 255;
            }
            System.Runtime.InteropServices.Marshal.Copy(target, 0, bitmap.GetPixels(), target.Length);
            return bitmap;
        }
    }
}
