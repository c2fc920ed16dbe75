/*
 * Re-encodes a chosen audio file with a channel option, sampling rate and bit rate through a
 * workType 2 request. ClickSelect uploads the file after login and membership checks, the radio
 * handlers and sliders fill sd, cy and bt, and StratWork sends whatever they hold at click time. A
 * preview plays the returned mp3, while export saves it and closes the control through closeCut.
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
    /// Extract.xaml 的交互逻辑
    /// </summary>
    public partial class Extract : UserControl
    {
        public delegate void CloseCut(String value);
        public CloseCut? closeCut;
        private MainWindow? _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private String SelectAudioUrl = "";
        private String AudioUrl = "";
        /// <summary>
        /// Channel option sent as channels; ClickType1 to ClickType3 set 0, 1 or 2, and it starts
        /// at 0.
        /// </summary>
        private int sd=0;
        /// <summary>
        /// Sent as samplingRate; starts at 8000, and cyChanged shows it with an hz suffix.
        /// </summary>
        private int cy = 8000;
        /// <summary>
        /// Sent as bitRate; starts at 32, and btChanged shows it with a k suffix.
        /// </summary>
        private int bt = 32;
        public Extract()
        {
            InitializeComponent();
        }
        private void ClickAution(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择音频...");
                return;
            }
            // Type 1 previews the converted file in the player; ClickExport passes 2 to download
            // it.
            StratWork(1);
        }
        private void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择音频...");
                return;
            }
            StratWork(2);
        }
        private async void StratWork(int Type)
        {
            HandyControl.Controls.Growl.Info("正在修改...");

            // workType 2 sets this request apart from the other tools' types 3 and 6 sent through
            // the same SmallTools call.
            var valuePairs = new Newtonsoft.Json.Linq.JObject
            {
                { "channels", sd },
                { "samplingRate", cy },
                { "bitRate", bt },
                { "mp3url", SelectAudioUrl },
                { "workType", 2 }
            };

            var result = await RequestApi.SmallTools(valuePairs);
            // A null result stops here with no further message.
            if (result != null)
            {
                AudioUrl = result["mp3Url"].ToString();
                if (Type == 1)
                {
                    PlayAudio(AudioUrl);
                }
                else
                {
                    // Saves as mp3 under the selected file's displayed name with a suffix, then
                    // closes via closeCut.
                    PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_修改");
                    TransData("");
                }
            }

        }
        private void PlayAudio(string Url)
        {
            mediaElement.Source = new Uri(Url);
            mediaElement.Play();
        }
        private void ClickSelect(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Without a stored user id the control closes and login opens; without the membership
            // flag at "1" it closes and the membership prompt shows, so no upload happens.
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
            // FileNameIsNo marks that no file was chosen, leaving the previous selection in place.
            if (dic["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = dic["FileUrl"];
                OneAudio.Text = dic["FileName"];
            }
        }

        private void ClickType1(object sender, RoutedEventArgs e)
        {
            sd = 0;
        }

        private void ClickType2(object sender, RoutedEventArgs e)
        {
            sd = 1;
        }

        private void ClickType3(object sender, RoutedEventArgs e)
        {
            sd = 2;
        }

        private void cyChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncated to int, so a slider value of 16000.9 sends 16000.
            cy = (int)cySlider.Value;
            this.cyText.Text= cy.ToString()+"hz";
        }

        private void btChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            bt = (int)btSlider.Value;
            this.btText.Text = bt.ToString()+"k";
        }
        private void clickClose(object sender, System.Windows.RoutedEventArgs e)
        {
            TransData("");
        }
        private void TransData(String u)
        {
            closeCut?.Invoke(u);
        }
    }

}
