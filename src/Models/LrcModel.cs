/*
 * Links one lyric line's text and time to the TextBlock that displays it.
 */
using System.Windows.Controls;

namespace 文字转语音.Models
{
    public class LrcModel
    {
        public TextBlock c_LrcTb { get; set; }
        public string LrcText { get; set; }
        public double Time { get; set; }
    }
}
