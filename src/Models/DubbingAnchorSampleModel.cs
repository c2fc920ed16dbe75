/*
 * Holds one voice sample of an anchor: degree, description, name, style, audio url, id and an
 * emoticon image path, all strings assigned by the constructor without checks.
 */
namespace 文字转语音.Models
{
    /// <summary>
    /// 主播示例信息
    /// </summary>
    public class DubbingAnchorSampleModel
    {


        public string degree { get; set; }

        public string desc { get; set; }

        public string name { get; set; }

        public string style { get; set; }

        public string url { get; set; }

        public string id { get; set; }

        /// <summary>
        /// Relative image path; when the caller omits it, the constructor's fixed default path is
        /// used.
        /// </summary>
        public string emoticon { get; set; }


        /// <summary> 
        /// 主播示例信息
        /// </summary>
        public DubbingAnchorSampleModel(string degree, string desc, string name, string style, string url, string id, string emoticon = "../Assets/Images/moods/" + ".png")
        {
            this.degree = degree;
            this.desc = desc;
            this.name = name;
            this.style = style;
            this.url = url;
            this.id = id;
            this.emoticon = emoticon;
        }
    }
}
