/*
 * Exercises three module pieces without any UI: the JSON shape of the usage-event model, the
 * output-folder write check, and the lookup from host page and child numbers to a ConvertFormat.
 */
using Newtonsoft.Json.Linq;
using PDFConvert.Common.Enums;
using PDFConvert.CppInteractive;
using PDFConvert.Model;
using ValdeLia.Model;
using ValdeLia.Utility.General;
using Xunit;

namespace PDFConvert.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void UsageEventJsonHoldsTheButtonAndTheDerivedFields()
        {
            var model = new DataCollectionModel(DataCollectionLogTypeEnum.action, DataCollectionLogContentTypeEnum.click);
            model.log_content.ext_data = new DataCollectionExtDataWithConvertModel { Function_module = GeneralUtility.GetDescriptionByEnum(ConvertFormat.Compress) };
            model.log_content.button = "开始转换";

            // Parsing the JSON back lets the asserts walk nested keys instead of comparing raw
            // text.
            var json = JObject.Parse(model.GetJSON());

            Assert.Equal("开始转换", (string)json["log_content"]["button"]);
            Assert.Equal("PDF压缩", (string)json["log_content"]["ext_data"]["Function_module"]);
            // Tick_option is never set in this test, yet the JSON holds "0" for
            // Merge_images_to_pdf, so the model fills that value itself.
            Assert.Equal("0", (string)json["log_content"]["ext_data"]["Tick_option"]["Merge_images_to_pdf"]);
        }

        [Fact]
        public void OutputFolderCheckLeavesAFileOfTheFolderAlone()
        {
            var dir = TestFiles.NewFolder();
            // The module joins a folder and a file name with a backslash.
            var userFile = dir + "\\test.txt";
            File.WriteAllText(userFile, "mine");
            string err = "";

            // The check must pass on a folder that already holds a file, and must leave that
            // file's content as it was.
            Assert.True(FileConvertChannel.IsDirHaveRight(dir, ref err));
            Assert.Equal("mine", File.ReadAllText(userFile));
        }

        [Theory]
        [InlineData(5, 3, ConvertFormat.TXT)]
        [InlineData(6, 5, ConvertFormat.DOCX)]
        [InlineData(4, 2, ConvertFormat.HTML)]
        [InlineData(4, 9, ConvertFormat.XLSX)]
        public void HostPageAndChildNumbersMapToFormats(int page, int child, ConvertFormat format)
        {
            // Two steps: the page number becomes a page enum, which with the child number picks
            // the format; page 5 with child 3 gives TXT.
            Assert.Equal(format, CsInteractiveManager.GetPageConvertFormatEnum(CsInteractiveManager.GetPageEnum(page), child));
        }
    }
}
