namespace PDFConvert.Model
{
    /// <summary>
    /// 点击按钮时埋点的扩展数据
    /// </summary>
    public class DataCollectionExtDataWithClickModelOfJZCompressMaster : ValdeLia.Model.DataCollectionExtDataModel
    {
        public string Function_module { get; set; } = "";
        public string Export_format { get; set; } = "";
        public string CompressiveStrength { get; set; } = "";
        public string CompressMode { get; set; } = "";
    }
}
