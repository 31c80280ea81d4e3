/*
 * Shrinks docx, xlsx or pptx packages by copying every zip entry into a new archive and
 * re-encoding only the images under the format's media folder. The constructor's format selects
 * the file extension, the media folder, the page-count method and which OfficeOptions quality
 * setting applies. ConvertFile writes to a unique "_压缩" name next to the output directory and
 * deletes that file on failure or cancellation, so FileConvertPath is set only for a finished
 * copy.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using SkiaSharp;

namespace PDFConvert.Common.Converters
{
    /// <summary>
    /// Office 压缩(docx、xlsx、pptx)：重新编码 media 目录中的图片(JPEG 质量为 100 - 该格式的压缩质量数值，PNG 无损最强)，
    /// 变大的图片保持原样，所有部件以最小的 Deflate 写出；部件、内容类型和关系不变
    /// </summary>
    public class OfficeCompress : AbstractConvert
    {
        /// <summary>
        /// Any value other than ofc_excel or ofc_ppt is treated as Word throughout the class.
        /// </summary>
        private readonly ConvertFormat m_Format;

        public OfficeCompress(ConvertFormat format)
        {
            m_Format = format;
        }

        /// <summary>
        /// 文件的扩展名和 media 目录
        /// </summary>
        private (string Extension, string MediaFolder) Package
        {
            get
            {
                switch (m_Format)
                {
                    case ConvertFormat.ofc_excel: return (".xlsx", "xl/media/");
                    case ConvertFormat.ofc_ppt: return (".pptx", "ppt/media/");
                    default: return (".docx", "word/media/");
                }
            }
        }

        protected override string[] GetExtensions(ConvertFormat format)
        {
            return new[] { Package.Extension };
        }

        /// <summary>
        /// 页数、工作表数或幻灯片数
        /// </summary>
        public override int GetPageCount(ItemInfomation item)
        {
            try
            {
                using (var zip = ZipFile.OpenRead(item.SourceFilePath))
                {
                    switch (m_Format)
                    {
                        case ConvertFormat.ofc_excel:
                            // A missing workbook.xml yields null, and the resulting exception is
                            // caught below as -2.
                            return ReadXml(zip, "xl/workbook.xml").Descendants().Count(x => x.Name.LocalName == "sheet");
                        case ConvertFormat.ofc_ppt:
                            // Slide parts are counted by name; relationship files under
                            // ppt/slides/_rels/ don't match the prefix.
                            return zip.Entries.Count(x => x.FullName.StartsWith("ppt/slides/slide") && x.FullName.EndsWith(".xml"));
                        default:
                            // A Word package stores no page structure, so the Pages value from
                            // docProps/app.xml is used; if it is missing or not a number, the
                            // count falls back to 1.
                            var pages = ReadXml(zip, "docProps/app.xml")?.Descendants().FirstOrDefault(x => x.Name.LocalName == "Pages");
                            return pages != null && int.TryParse(pages.Value, out int count) ? count : 1;
                    }
                }
            }
            catch (Exception ex)
            {
                item.Error = ex;
                return -2;
            }
        }

        protected override void ConvertFile(ItemInfomation item)
        {
            // For example, a WordCompressQuality of 30 gives a JPEG quality of 70.
            int quality = 100 - GetCompressQuality(item.OfficeOptions);
            var output = GetOutputPath(item, "_压缩", Path.GetExtension(item.SourceFilePath));
            try
            {
                using (var source = ZipFile.OpenRead(item.SourceFilePath))
                using (var target = ZipFile.Open(output, ZipArchiveMode.Create))
                {
                    // Entries are copied in source order with unchanged names and timestamps, so
                    // content types and relationships stay valid.
                    for (int i = 0; i < source.Entries.Count; i++)
                    {
                        if (IsStopped(item))
                        {
                            break;
                        }
                        var entry = source.Entries[i];
                        byte[] data;
                        using (var stream = entry.Open())
                        using (var memory = new MemoryStream())
                        {
                            stream.CopyTo(memory);
                            data = memory.ToArray();
                        }
                        // The media prefix is matched case-insensitively.
                        if (entry.FullName.StartsWith(Package.MediaFolder, StringComparison.OrdinalIgnoreCase))
                        {
                            data = Recompress(data, Path.GetExtension(entry.FullName).ToLowerInvariant(), quality);
                        }
                        var copy = target.CreateEntry(entry.FullName, CompressionLevel.SmallestSize);
                        copy.LastWriteTime = entry.LastWriteTime;
                        using (var stream = copy.Open())
                        {
                            stream.Write(data, 0, data.Length);
                        }
                        // Progress is capped at 90 and uses integer division; for example, entry 5
                        // of 20 reports 22.
                        item.PersentValue = 90 * (i + 1) / source.Entries.Count;
                    }
                }
            }
            catch
            {
                // The catch sits outside the using blocks, so both archives are already closed and
                // the partial output can be deleted before the exception goes back to Run.
                File.Delete(output);
                throw;
            }
            // Checked only after the archives close, so a stopped, partial file can be deleted.
            if (IsStopped(item))
            {
                File.Delete(output);
                return;
            }
            item.FileConvertPath = output;
        }

        private int GetCompressQuality(OfficeOptionsModel options)
        {
            switch (m_Format)
            {
                case ConvertFormat.ofc_excel: return options.ExcelCompressQuality;
                case ConvertFormat.ofc_ppt: return options.PPTCompressQuality;
                default: return options.WordCompressQuality;
            }
        }

        /// <summary>
        /// JPEG 以 quality 重新编码，PNG 以最强的无损设置重新编码；没有变小时返回原数据
        /// </summary>
        private static byte[] Recompress(byte[] data, string extension, int quality)
        {
            bool isJpeg = extension == ".jpg" || extension == ".jpeg";
            if (!isJpeg && extension != ".png")
            {
                return data;
            }
            using (var bitmap = SKBitmap.Decode(data))
            {
                // Bytes that SkiaSharp can't decode are kept unchanged.
                if (bitmap == null)
                {
                    return data;
                }
                using (var pixmap = bitmap.PeekPixels())
                using (var encoded = isJpeg ? pixmap.Encode(new SKJpegEncoderOptions(quality)) : pixmap.Encode(new SKPngEncoderOptions(SKPngEncoderFilterFlags.AllFilters, 9)))
                {
                    // The smaller result wins; for example, a 200 KB image that re-encodes to 150
                    // KB is replaced, while one that re-encodes to 220 KB is kept.
                    return encoded != null && encoded.Size < data.Length ? encoded.ToArray() : data;
                }
            }
        }

        private static XDocument ReadXml(ZipArchive zip, string name)
        {
            // Returns null for an absent part, so callers must handle a missing XML part.
            var entry = zip.GetEntry(name);
            if (entry == null)
            {
                return null;
            }
            using (var stream = entry.Open())
            {
                return XDocument.Load(stream);
            }
        }
    }
}
