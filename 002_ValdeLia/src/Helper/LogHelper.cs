using System;
using System.IO;

namespace ValdeLia.Helper
{
    /// <summary>
    /// 日志，写入配置目录下的 Log.txt
    /// </summary>
    public static class LogHelper
    {
        private static readonly object m_LockObject = new object();

        public static void WriteLog(string message)
        {
            lock (m_LockObject)
            {
                Directory.CreateDirectory(ConfigHelper.ConfigPathFolder);
                File.AppendAllText(Path.Combine(ConfigHelper.ConfigPathFolder, "Log.txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
