/*
 * Holds string-valued conversion settings on top of the inherited base data model, plus two nested
 * groups: resolution fields and checkbox flags. Building the outer model builds a Tick_OptionData,
 * which reads four flags from the shared SystemInfos singleton at that moment and stores each as
 * "1" or "0".
 */
namespace PDFConvert.Model
{
    public class DataCollectionExtDataWithConvertModel : ValdeLia.Model.DataCollectionExtDataModel
    {
        public string Function_module { get; set; } = "";
        public string Export_format { get; set; } = "";
        public string Conversion_mode { get; set; } = "";
        public string Video_clarity { get; set; } = "";
        public string Quality { get; set; } = "";
        public string Bit_rate { get; set; } = "";
        public string Sampling_rate { get; set; } = "";
        public string Soundtrack { get; set; } = "";
        public string Pagination_settings { get; set; } = "";
        /// <summary>
        /// Resolution has no initializer and the constructor leaves it unset, so it stays null
        /// until a caller assigns one.
        /// </summary>
        public ResolutionData Resolution { get; set; }
        public Tick_OptionData Tick_option { get; set; }
        public DataCollectionExtDataWithConvertModel()
        {
            Tick_option = new Tick_OptionData();
        }
        public class ResolutionData
        {
            public string Resolution_options { get; set; } = "";
            public string Width { get; set; } = "";
            public string Height { get; set; } = "";

        }
        public class Tick_OptionData
        {
            public string Merge_to_one_picture { get; set; } = "0";
            public string Merge_images_to_pdf { get; set; } = "0";
            public string Image_compression { get; set; } = "0";
            public string Convert_to_image_pdf { get; set; } ="0";
            /// <summary>
            /// The field initializers set "0" first, and this body then overwrites all four values,
            /// so later changes to the singleton's flags do not reach an existing instance.
            /// </summary>
            public Tick_OptionData()
            {
                Merge_to_one_picture = Common.Models.SystemInfos.Singleton.IsCombineImages ? "1" : "0";
                Merge_images_to_pdf = Common.Models.SystemInfos.Singleton.IsCombineImagesToPDF ? "1" : "0";
                Image_compression = Common.Models.SystemInfos.Singleton.IsCompressionImagesToPDF ? "1" : "0";
                Convert_to_image_pdf = Common.Models.SystemInfos.Singleton.IsImagesPDF ? "1" : "0";
            }
        }
    }
}
