/*
 * Declares the enumerations shared by the conversion page, the file rows and the settings. Many
 * members are aliases: a member set equal to an earlier one takes its value, and the next plain
 * member continues from there, so ConvertFormat runs Compress 0, ofc_word 1, ofc_ppt 2, ofc_excel
 * 3, PdfSplit 4, RotatePage 5 and so on. A comparison or switch on an alias therefore matches
 * every name with that value, and ToString on such a value may return any of its names.
 */
using System.ComponentModel;

namespace PDFConvert.Common.Enums
{
    /// <summary>
    /// 转换类型。同一值的别名来自不同版本的文件
    /// </summary>
    public enum ConvertFormat
    {
        [Description("PDF压缩")]
        Compress,
        PdfCompress = Compress,
        PDFCompress = Compress,
        [Description("Word压缩")]
        ofc_word,
        Word2Pdf = ofc_word,
        MSOfficeCompress = ofc_word,
        [Description("PPT压缩")]
        ofc_ppt,
        Ppt2Pdf = ofc_ppt,
        WPSOfficeCompress = ofc_ppt,
        [Description("Excel压缩")]
        ofc_excel,
        Excel2Pdf = ofc_excel,
        OfficeCompress = ofc_excel,
        [Description("PDF分割")]
        PdfSplit,
        /// <summary>
        /// OfficeToPdf equals PdfSplit (4), so every check for OfficeToPdf also holds on the PDF
        /// split page.
        /// </summary>
        OfficeToPdf = PdfSplit,
        [Description("图片合并PDF")]
        RotatePage,
        ImgToPdf = RotatePage,
        /// <summary>
        /// JPG continues from RotatePage, so JPG and PDFToImg are 6.
        /// </summary>
        JPG,
        PDFToImg = JPG,
        Decrypt,
        PDFEncrypt = Decrypt,
        Office2Pdf,
        PDFMerge = Office2Pdf,
        [Description("PDF加水印")]
        Stamp,
        PDFStamp = Stamp,
        PDF,
        DOC,
        DOCM,
        DOCX,
        DOTM,
        DOTX,
        EPUB,
        HTML,
        JIGHG,
        OFD,
        PNG,
        PPT,
        TXT,
        WORD,
        XLSX,
        XML,
        Text2Pdf,
        Ebook2Pdf,
        Eml2Pdf,
        Pic2Pdf,
        WebPage2Pdf,
        Pdf2Img,
        Img2PDF,
        Img2BMP,
        Img2DDS,
        Img2HDR,
        Img2ICO,
        Img2J2K,
        Img2JP2,
        Img2JPC,
        Img2JPEG2000,
        Img2MAT,
        Img2MPO,
        Img2RAS,
        Img2SVG,
        Img2TGA,
        Img2TIF,
        Img2XPM,
    }

    /// <summary>
    /// 文件状态
    /// </summary>
    public enum StatusType
    {
        /// <summary>
        /// Init and Ready both equal 默认 (0), the state of a freshly added file.
        /// </summary>
        默认,
        Ready = 默认,
        Init = 默认,
        Waiting,
        Start,
        ReadyToStar = Start,
        WordToPdfing = Start,
        Finish,
        Completed = Finish,
        Succeed = Finish,
        Failure,
        Error = Failure,
        Failed = Failure,
        TipFailure,
        Cancel,
        /// <summary>
        /// Canceled and Removed share Remove's value 7; Cancel is the separate value 6.
        /// </summary>
        Remove,
        Removed = Remove,
        Canceled = Remove,
        /// <summary>
        /// SetPasswordError equals NeedDecrypt (8).
        /// </summary>
        NeedDecrypt,
        SetPasswordError = NeedDecrypt,
    }

    /// <summary>
    /// 转换方式
    /// </summary>
    public enum ConvertPattern
    {
        分割每页,
        SplitByPage = 分割每页,
        Batch = 分割每页,
        分割指定页,
        Customize = 分割指定页,
        Scope = 分割指定页,
        Speed,
        Compatibility,
    }

    /// <summary>
    /// 压缩方式：按级别或自定义强度
    /// </summary>
    public enum CompressionModeEnum
    {
        /// <summary>
        /// The order here must match the combo box items, because the page casts SelectedIndex
        /// straight to this type and back; the same holds for CompressionLevelEnum.
        /// </summary>
        按级别,
        自定义,
        EnterPressurization = 自定义,
    }

    public enum CompressionLevelEnum
    {
        轻度压缩,
        Small = 轻度压缩,
        中度压缩,
        medium = 中度压缩,
        高度压缩,
        Strong = 高度压缩,
    }

    public enum PicFormat
    {
        PNG,
        JPG,
    }

    public enum WatermarkSettingsFlip
    {
        None,
        Horizontal,
        Vertical,
    }

    public enum WatermarkSettingsLocation
    {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }

    public enum WaterSettingsType
    {
        文字,
        Text = 文字,
        图片,
        Image = 图片,
    }
}
