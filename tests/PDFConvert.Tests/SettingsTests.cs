/*
 * Round-trips SystemInfos settings through the ini file: the config path points into a temp
 * folder, values are saved, overwritten in memory, then read back by LoadConfig, which must
 * restore each saved value.
 */
using PDFConvert.Common.Enums;
using PDFConvert.Common.Models;
using ValdeLia.Helper;
using Xunit;

namespace PDFConvert.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsAndTrialUsesAreThereAfterAReload()
        {
            var dir = TestFiles.NewFolder();
            // The path is set first, so the save and the load use the temp file.
            ConfigHelper.SetConfigFullPath(Path.Combine(dir, "module", "UserSetting.ini"));
            var settings = SystemInfos.Singleton;
            settings.OutputDir = Path.Combine(dir, "out");
            settings.CompressionMode = CompressionModeEnum.EnterPressurization;
            settings.CompressionLevel = CompressionLevelEnum.Strong;
            settings.CompressionStrength = 80;
            settings.IsCustomPathMode = true;
            settings.IsPDFSplitByPage = false;
            // The per-feature use count is saved along with the ordinary settings.
            settings.MaxUserOtherFeaturesValue["ofc_word"] = 1;
            settings.SaveConfig();

            settings.OutputDir = "elsewhere";
            settings.CompressionMode = CompressionModeEnum.按级别;
            settings.CompressionLevel = CompressionLevelEnum.Small;
            settings.CompressionStrength = 10;
            settings.IsCustomPathMode = false;
            settings.IsPDFSplitByPage = true;
            settings.MaxUserOtherFeaturesValue["ofc_word"] = 3;
            settings.LoadConfig();

            Assert.Equal(Path.Combine(dir, "out"), settings.OutputDir);
            // The asserts use enum member names other than the ones set, so they pass only if
            // those names share the saved values.
            Assert.Equal(CompressionModeEnum.自定义, settings.CompressionMode);
            Assert.Equal(CompressionLevelEnum.高度压缩, settings.CompressionLevel);
            Assert.Equal(80, settings.CompressionStrength);
            Assert.True(settings.IsCustomPathMode);
            Assert.False(settings.IsPDFSplitByPage);
            Assert.Equal(1, settings.MaxUserOtherFeaturesValue["ofc_word"]);
        }
    }
}
