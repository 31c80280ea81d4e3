using System;
using Newtonsoft.Json;

namespace ValdeLia.Model
{
    public enum DataCollectionLogTypeEnum
    {
        action,
    }

    public enum DataCollectionLogContentTypeEnum
    {
        click,
        otherOperation = click,
        Conversion = click,
        文件转换,
    }

    /// <summary>
    /// 埋点扩展数据的基类
    /// </summary>
    public class DataCollectionExtDataModel
    {
    }

    /// <summary>
    /// 埋点数据，GetJSON 发给宿主程序
    /// </summary>
    public class DataCollectionModel
    {
        public DataCollectionModel(DataCollectionLogTypeEnum logType, DataCollectionLogContentTypeEnum contentType)
        {
            log_type = logType.ToString();
            log_content = new LogContent { type = contentType == DataCollectionLogContentTypeEnum.click ? "click" : contentType.ToString() };
        }

        public string log_type { get; set; }
        public string log_time { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        public LogContent log_content { get; set; }

        /// <summary>
        /// ext_data 按其实际类型写出
        /// </summary>
        public string GetJSON()
        {
            return JsonConvert.SerializeObject(this);
        }

        public class LogContent
        {
            public string type { get; set; }
            public string button { get; set; } = "";
            public DataCollectionExtDataModel ext_data { get; set; }
        }
    }
}
