/*
 * Code-behind for a user control that builds its XAML layout, then makes a new WorkSpaceViewModel
 * its binding source.
 */
using System.Windows.Controls;
using 文字转语音.ViewModels;

namespace 文字转语音.Views
{
    /// <summary>
    /// BackgroundMusic.xaml 的交互逻辑
    /// </summary>
    public partial class BackgroundMusic : UserControl
    {
        public BackgroundMusic()
        {
            InitializeComponent();
            DataContext = new WorkSpaceViewModel();
        }
    }
}
