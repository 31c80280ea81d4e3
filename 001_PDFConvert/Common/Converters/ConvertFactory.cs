/*
 * Maps a ConvertFormat to a new converter instance; each call returns a fresh object, so
 * per-instance settings such as IsNeedToAddStamp aren't shared between calls.
 */
using System;
using PDFConvert.Common.Enums;

namespace PDFConvert.Common.Converters
{
    public static class ConvertFactory
    {
        /// <summary>
        /// 该转换类型的转换器
        /// </summary>
        public static AbstractConvert CreateConvert(ConvertFormat format)
        {
            switch (format)
            {
                case ConvertFormat.Compress:
                    return new PdfCompress();
                case ConvertFormat.ofc_word:
                // The three Office formats share one class, which keeps the format to choose its
                // package type.
                case ConvertFormat.ofc_excel:
                case ConvertFormat.ofc_ppt:
                    return new OfficeCompress(format);
                case ConvertFormat.Stamp:
                    return new PdfStamp();
                case ConvertFormat.PdfSplit:
                    return new PdfSplit();
                case ConvertFormat.RotatePage:
                    return new Img2Pdf();
                default:
                    // Any format without a case here throws instead of returning null.
                    throw new NotSupportedException("不支持的转换类型: " + format);
            }
        }
    }
}
