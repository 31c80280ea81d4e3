using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
        /// 枚举值的 [Description] 文字(同值的别名中有此特性的那一个)，没有时为其名称
        /// </summary>
        public static string GetDescriptionByEnum(Enum value)
        {
            var attribute = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => value.Equals(field.GetValue(null)))
                .Select(field => field.GetCustomAttribute<DescriptionAttribute>())
                .FirstOrDefault(description => description != null);
            return attribute?.Description ?? value.ToString();
        }
    }
}
