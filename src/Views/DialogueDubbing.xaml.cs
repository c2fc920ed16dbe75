/*
 * Code-behind for a user control whose constructor only builds the XAML-defined layout; unlike the
 * other two views here, it assigns no DataContext itself.
 */
using System.Text.Json;
using Newtonsoft.Json;
using System.Runtime.Caching;
using Microsoft.Win32;
using NPOI.OpenXmlFormats.Dml;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using 文字转语音.ViewModels;

namespace 文字转语音.Views
{
    /// <summary>
    /// 配音系统
    /// </summary>
    public partial class DialogueDubbing : UserControl
    {
        public DialogueDubbing()
        {
            InitializeComponent();
        }
    }
}
