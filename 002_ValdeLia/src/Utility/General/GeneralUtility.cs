using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ValdeLia.Utility.General
{
    public static class GeneralUtility
    {
        /// <summary>
        /// 在资源管理器中选中文件；文件夹则直接打开
        /// </summary>
        public static void OpenFolderAndSelectFile(string path)
        {
            if (Directory.Exists(path))
            {
                Process.Start("explorer.exe", "\"" + path + "\"");
            }
            else
            {
                Process.Start("explorer.exe", "/select,\"" + path + "\"");
            }
        }

        /// <summary>
        /// 枚举值的 [Description] 文字，没有时为其名称
        /// </summary>
        public static string GetDescriptionByEnum(Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }
    }
}
