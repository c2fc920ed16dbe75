/*
 * A titled text template; the constructor stores title and content unchanged.
 */
namespace 文字转语音.Models
{
    public class TemplateModel
    {
        public string title { get; set; }
        public string content { get; set; }

        public TemplateModel(string title, string content)
        {
            this.title = title;
            this.content = content;
        }
    }
}
