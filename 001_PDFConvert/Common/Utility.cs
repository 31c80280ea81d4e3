/*
 * Formats small numbers as Chinese numerals for user messages.
 */
namespace PDFConvert.Common
{
    public static class Utility
    {
        private static readonly string[] Digits = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        /// <summary>
        /// 0-99 的数字转中文，如 2 为"二"，15 为"十五"，42 为"四十二"；其他数字保持阿拉伯数字
        /// </summary>
        public static string NumberToChinese(int number)
        {
            if (number >= 0 && number < 10)
            {
                return Digits[number];
            }
            if (number >= 10 && number < 100)
            {
                // The tens digit is dropped when it is one and the units when zero: 15 gives 十五,
                // 20 gives 二十, 42 gives 四十二.
                return (number / 10 == 1 ? "" : Digits[number / 10]) + "十" + (number % 10 == 0 ? "" : Digits[number % 10]);
            }
            return number.ToString();
        }
    }
}
