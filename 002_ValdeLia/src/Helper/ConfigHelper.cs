using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ValdeLia.Helper
{
    /// <summary>
    /// 用户配置文件(每行 key=value)
    /// </summary>
    public static class ConfigHelper
    {
        private static readonly object m_LockObject = new object();

        /// <summary>
        /// 当前用户的配置目录
        /// </summary>
        public static string ConfigPathFolder { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValdeLia");

        /// <summary>
        /// 之后所有读写使用的配置文件
        /// </summary>
        public static string ConfigFullPath { get; private set; } = Path.Combine(ConfigPathFolder, "UserSetting.ini");

        public static void SetConfigFullPath(string path)
        {
            ConfigFullPath = path;
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// 读取配置值，不存在时返回 null
        /// </summary>
        public static string ReadValue(string key)
        {
            lock (m_LockObject)
            {
                return ReadAll().TryGetValue(key, out var value) ? value : null;
            }
        }

        /// <summary>
        /// 写入配置值(保留其他键)
        /// </summary>
        public static void WriteValue(string key, string value)
        {
            lock (m_LockObject)
            {
                var values = ReadAll();
                values[key] = value ?? "";
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFullPath)));
                File.WriteAllLines(ConfigFullPath, values.Select(x => x.Key + "=" + x.Value));
            }
        }

        private static Dictionary<string, string> ReadAll()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(ConfigFullPath))
            {
                return values;
            }
            foreach (var line in File.ReadAllLines(ConfigFullPath))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                {
                    values[line.Substring(0, index).Trim()] = line.Substring(index + 1);
                }
            }
            return values;
        }
    }
}
