/*
 * Code-behind for a user control that builds its XAML layout and binds it to its own
 * WorkSpaceViewModel.
 */
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using 文字转语音.ViewModels;

namespace 文字转语音.Views
{
    /// <summary>
    /// DubbingAnchor.xaml 的交互逻辑
    /// </summary>
    public partial class DubbingAnchor : UserControl
    {
        public DubbingAnchor()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it replaces any DataContext the XAML assigned.
            DataContext = new WorkSpaceViewModel();
        }
    }
}
