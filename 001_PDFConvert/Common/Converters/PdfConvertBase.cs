/*
 * Shared base for converters that read and write PDFs. It accepts only .pdf files, probes page
 * counts, opens sources with item.Password, and saves with an optional trial stamp and the
 * strongest Flate setting.
 */
using System;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;

namespace PDFConvert.Common.Converters
{
    /// <summary>
    /// 读写 PDF 文件的转换器的基类
    /// </summary>
    public abstract class PdfConvertBase : AbstractConvert
    {
        protected override string[] GetExtensions(ConvertFormat format)
        {
            // The same list is returned for every format.
            return new[] { ".pdf" };
        }

        public override int GetPageCount(ItemInfomation item)
        {
            bool isPasswordAsked = false;
            try
            {
                // Modify, as the converters that rewrite the file open it: only the owner password passes.
                using (var document = PdfReader.Open(item.SourceFilePath, item.Password, PdfDocumentOpenMode.Modify, args =>
                {
                    // Setting Abort makes Open throw; the flag lets the catch tell a password
                    // failure (-1) from other errors (-2, with item.Error set).
                    isPasswordAsked = true;
                    args.Abort = true;
                }))
                {
                    return document.PageCount;
                }
            }
            catch (Exception ex)
            {
                if (isPasswordAsked)
                {
                    return -1;
                }
                item.Error = ex;
                return -2;
            }
        }

        /// <summary>
        /// 用 item.Password 打开源文件
        /// </summary>
        protected static PdfDocument OpenDocument(ItemInfomation item, PdfDocumentOpenMode mode)
        {
            return PdfReader.Open(item.SourceFilePath, item.Password, mode);
        }

        /// <summary>
        /// 非会员时(除非 isTrialStampAllowed 为 false)加试用水印，以最强的 Deflate 压缩写出
        /// </summary>
        protected void SaveDocument(PdfDocument document, string path, bool isTrialStampAllowed = true)
        {
            // IsNeedToAddStamp comes from AbstractConvert and defaults to true; the preview path
            // passes false for isTrialStampAllowed.
            if (IsNeedToAddStamp && isTrialStampAllowed)
            {
                PdfStamp.AddTrialStamp(document);
            }
            // Compression is switched on at every save, whatever options the document was opened
            // with.
            document.Options.NoCompression = false;
            document.Options.CompressContentStreams = true;
            document.Options.FlateEncodeMode = PdfFlateEncodeMode.BestCompression;
            document.Save(path);
        }
    }
}
