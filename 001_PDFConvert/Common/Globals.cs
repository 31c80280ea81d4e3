/*
 * Holds the trial watermark text, which modules can replace at runtime.
 */
namespace PDFConvert.Common
{
    public static class Globals
    {
        /// <summary>
        /// 非会员输出上的试用水印文字，由模块设置
        /// </summary>
        public static string WaterContent { get; set; } = "试用版";
    }
}
