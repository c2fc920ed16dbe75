/*
 * Wraps a single title string, set once through the constructor.
 */
namespace 文字转语音.Models
{
    public class RandomMocel
    {
        public string title { get; set;}
        public RandomMocel(string title)
        {
            this.title = title;
        }
    }
}
