/*
 * Extends the base data model with a function-module name, a string-to-string Format map and
 * nested success and failure counts, all held as strings, with counts starting at "0".
 */
using System.Collections.Generic;

namespace PDFConvert.Model
{
    public class DataCollectionExtDataWithProcessModel : ValdeLia.Model.DataCollectionExtDataModel
    {
        public string Function_module { get; set; } = "";
        public Dictionary<string, string> Format { get; set; } = new Dictionary<string, string>();
        public ResultData Result { get; set; } = new ResultData();
        public class ResultData
        {
            public string Success_count { get; set; } = "0";
            public string Failures_count { get; set; } = "0";
        }
    }
}
