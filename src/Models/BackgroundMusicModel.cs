/*
 * Plain holder for one background music entry: an id, a display name and a url, all set by the
 * constructor.
 */
namespace 文字转语音.Models
{
    /// <summary>
    /// 背景音乐
    /// </summary>
    public class BackgroundMusicModel
    {

        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }

        public BackgroundMusicModel(string id, string name, string url)
        {
            this.id = id;
            this.name = name;
            this.url = url;
        }
    }
}
