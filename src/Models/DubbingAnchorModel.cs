/*
 * Describes one dubbing anchor: identity, pricing, language, styling, tags and a collection of
 * voice samples. Every value except show is kept as a string, so numeric or flag-like fields such
 * as price, vaild and issvip are never parsed here. The constructor copies each argument into its
 * property with no checks, and only its last three arguments are optional.
 */
using System.Collections.ObjectModel;

namespace 文字转语音.Models
{
    /// <summary>
    /// 主播信息类
    /// </summary>
    public class DubbingAnchorModel
    {
        /// <summary>
        /// 主播ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 主播名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 有效状态
        /// </summary>
        public string vaild { get; set; }

        /// <summary>
        /// 主播试听链接
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 主播描述
        /// </summary>
        public string desc { get; set; }

        /// <summary>
        /// 主播国家
        /// </summary>
        public string country { get; set; }

        /// <summary>
        /// 点击单价
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// 主播性别
        /// </summary>
        public string gender { get; set; }

        /// <summary>
        /// 主播类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 语种类型
        /// </summary>
        public string lg { get; set; }

        /// <summary>
        /// 主播特色
        /// </summary>
        public string character { get; set; }

        /// <summary>
        /// 主播头像
        /// </summary>
        public string icon { get; set; }

        /// <summary>
        /// 主播标签
        /// </summary>
        public string tag { get; set; }

        /// <summary>
        /// 是否需要超级会员
        /// </summary>
        public string issvip { get; set; }

        /// <summary>
        /// Optional constructor argument that defaults to false.
        /// </summary>
        public bool show { get; set; }

        /// <summary>
        /// Kept as a string and defaults to "0" rather than the number 0.
        /// </summary>
        public string index { get; set; }

        /// <summary>
        /// String flag defaulting to "0" when the caller leaves it out.
        /// </summary>
        public string collection { get; set; }

        /// <summary>
        /// ObservableCollection, so a bound view sees samples added to or removed from it.
        /// </summary>
        public ObservableCollection<DubbingAnchorSampleModel> sample { get; set; }



        /// <summary>
        /// 获取主播信息类实例
        /// </summary>
        public DubbingAnchorModel(string id, string name, string vaild,
             string url, string desc, string country, string price, string gender,
             string type, string lg, string character, string icon,
             string tag, string issvip,
             ObservableCollection<DubbingAnchorSampleModel> sample,
             bool show = false, string index = "0", string collection = "0"
            )
        {
            this.id = id;
            this.name = name;
            this.vaild = vaild;
            this.url = url;
            this.desc = desc;
            this.country = country;
            this.price = price;
            this.gender = gender;
            this.type = type;
            this.lg = lg;
            this.character = character;
            this.icon = icon;
            this.tag = tag;
            this.issvip = issvip;
            // Keeps the caller's collection reference, not a copy, so later edits to that
            // collection show through sample; passing null leaves sample null.
            this.sample = sample;
            this.show = show;
            this.index = index;
            this.collection = collection;
        }
    }
}
