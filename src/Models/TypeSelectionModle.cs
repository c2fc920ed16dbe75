/*
 * One selectable type entry with its list position, checked state and icon paths.
 */
namespace 文字转语音.Models
{
    public class TypeSelectionModle
    {
        public int index { get; set; }
        public bool isChecked { get; set; }
        public string type { get; set; }
        public string icon { get; set; }
        public string vipIcon { get; set; }

        /// <summary>
        /// Only index and type are required; isChecked defaults to false, icon to "" and vipIcon to
        /// null.
        /// </summary>
        public TypeSelectionModle(int index, string type, bool isChecked = false, string icon = "", string vipIcon = null)
        {
            this.index = index;
            this.type = type;
            this.isChecked = isChecked;
            this.icon = icon;
            this.vipIcon = vipIcon;
        }
    }
}
