using System.Windows.Controls;

namespace 文字转语音.UserComponent
{
    /// <summary>
    /// 加载遮罩，TextBox 显示正在进行的事
    /// </summary>
    public partial class LoadingMask : UserControl
    {
        public LoadingMask()
        {
            InitializeComponent();
        }
    }
}
