using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using 文字转语音.Common;
using 文字转语音.Models;

namespace 文字转语音.Views
{
    /// <summary>
    /// 配音模板：Data/templates.json 中的范文，选用后成为工作区的文本
    /// </summary>
    public partial class Template : UserControl
    {
        public Template()
        {
            InitializeComponent();
            templates.ItemsSource = JsonConvert.DeserializeObject<List<TemplateModel>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "templates.json")));
        }

        private void UseTemplate(object sender, RoutedEventArgs e)
        {
            Data.TemplateContent = ((TemplateModel)((FrameworkElement)sender).DataContext).content;
        }
    }
}
