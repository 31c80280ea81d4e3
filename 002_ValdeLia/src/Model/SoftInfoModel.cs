using System.Windows.Media;

namespace ValdeLia.Model
{
    /// <summary>
    /// 软件信息
    /// </summary>
    public class SoftInfoModel
    {
        public SoftInfoModel(string softName, string softEnName, ImageSource logo, string version, string softId, string channelId, string appKey, string downloadUrl)
        {
            SoftName = softName;
            SoftEnName = softEnName;
            Logo = logo;
            Version = version;
            SoftId = softId;
            ChannelId = channelId;
            AppKey = appKey;
            DownloadUrl = downloadUrl;
        }

        public string SoftName { get; }
        public string SoftEnName { get; }
        public ImageSource Logo { get; }
        public string Version { get; }
        public string SoftId { get; }
        public string ChannelId { get; }
        public string AppKey { get; }
        public string DownloadUrl { get; }

        /// <summary>
        /// 是否会员，宿主授予前为 false
        /// </summary>
        public bool AllPermissions { get; set; }

        public bool IsUninstallPromotion { get; set; }
    }
}
