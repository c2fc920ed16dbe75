/*
 * Converts a chosen audio file to another format through a workType 3 request and downloads the
 * result straight away. ClickSelect uploads the file after login and membership checks, and
 * ClickType1 to ClickType5 pick the target format. The export click sends the request, saves the
 * returned file using the format as its type, then closes the control through closeCut. There is
 * no preview step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using 文字转语音.Api;
using 文字转语音.Utils;
using 文字转语音.Views;

namespace 文字转语音.UserComponent.ToolsComponent
{
    /// <summary>
    /// Format.xaml 的交互逻辑
    /// </summary>
    public partial class Format : UserControl
    {
        public delegate void CloseCut(String value);
        public CloseCut? closeCut;
        private MainWindow? _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private String SelectAudioUrl = "";
        /// <summary>
        /// Serves both as the audioType sent in the request and as the type given to the download;
        /// starts as aac, and the constructor sets aac again.
        /// </summary>
        private String ForamtType = "aac";
        private String AudioUrl = "";
        public Format()
        {
            InitializeComponent();
            ForamtType = "aac";
        }
        private void ClickSelect(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Without a stored user id the control closes and login opens; without the membership
            // flag at "1" it closes and shows the membership prompt.
            if (UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                TransData("");
                _mainWindow?.ClickLogin(null, null);
                return;
            }
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                TransData("");
                _mainWindow?.showSvip();
                return;
            }
            Dictionary<String, String> dic = UpdateFile.UpdateSingleType("mp3");
            // FileNameIsNo means no file was chosen, so the earlier selection stays.
            if (dic["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = dic["FileUrl"];
                OneAudio.Text = dic["FileName"];
            }
        }
        private async void ClickExport(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择音频...");
                return;
            }
            HandyControl.Controls.Growl.Info("正在转换...");
            // workType 3 selects format conversion among the requests sent through SmallTools.
            var valuePairs = new Newtonsoft.Json.Linq.JObject
            {
                { "audioType", ForamtType },
                { "mp3url", SelectAudioUrl },
                { "workType", 3 }
            };

            var result = await RequestApi.SmallTools(valuePairs);
            // A null result ends here silently after the info toast.
            if (result != null)
            {
                AudioUrl = result["mp3Url"].ToString();
                // The chosen format is passed as the download type, and the name is the displayed
                // file name with 2 appended.
                PyeTools.DownloadSave(AudioUrl, ForamtType, OneAudio.Text + "2");
                TransData("");
            }

        }
        private void clickClose(object sender, System.Windows.RoutedEventArgs e)
        {
            TransData("");
        }
        private void TransData(String u)
        {
            closeCut?.Invoke(u);
        }

        /// <summary>
        /// ClickType1 to ClickType5 map to aac, mov, wav, flac and m4a; the last one clicked is
        /// used.
        /// </summary>
        private void ClickType1(object sender, RoutedEventArgs e)
        {
            ForamtType = "aac";
        }

        private void ClickType2(object sender, RoutedEventArgs e)
        {
            ForamtType = "mov";
        }

        private void ClickType3(object sender, RoutedEventArgs e)
        {
            ForamtType = "wav";
        }

        private void ClickType4(object sender, RoutedEventArgs e)
        {
            ForamtType = "flac";
        }

        private void ClickType5(object sender, RoutedEventArgs e)
        {
            ForamtType = "m4a";
        }
    }

}
