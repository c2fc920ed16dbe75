/*
 * Joins two mp3 files on the server. The user picks a first and a second file and sets a pause
 * length in whole seconds on a slider. Both URLs go out with the pause as workType 7. The result
 * is either previewed in the embedded player or downloaded under the first file's name with a
 * suffix, after which the panel closes through closeCut. Only the first picker checks login and
 * SVIP status.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using 文字转语音.Api;
using 文字转语音.Utils;
using 文字转语音.Views;

namespace 文字转语音.UserComponent
{
    /// <summary>
    /// Splicing.xaml 的交互逻辑
    /// </summary>
    public partial class Splicing : UserControl
    {
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        //选择的音频
        private string SelectAudioUrl = "";

        //选择的音频
        private string SelectAudioUrl2 = "";
        //返回地址
        private string AudioUrl = "";
        /// <summary>
        /// Pause length kept as text and sent unchanged as the delay field; PauseValueChanged
        /// rewrites it.
        /// </summary>
        private string delay = "";
        /// <summary>
        /// 返回数据
        /// </summary>
        /// <param name="value">返回的数据</param>
        public delegate void CloseCut(String value);
        public CloseCut closeCut;
        public Splicing()
        {
            // Default pause of one second until the slider changes it.
            delay = "1";
            InitializeComponent();
        }

        private void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // This login and SVIP gate guards only the first picker; ClickSelect2 opens the file
            // picker directly.
            if (UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                TransData("");
                _mainWindow.ClickLogin(null, null);
                return;
            }
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                TransData("");
                _mainWindow.showSvip();
                return;
            }

            // A FileName of "FileNameIsNo" means the picker returned nothing, so the previous
            // choice and its label stay.
            var t = UpdateFile.UpdateSingleType("mp3");
            if (t["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = t["FileUrl"];
                OneAudio.Text = t["FileName"];

            }
        }



        private void ClickSelect2(object sender, MouseButtonEventArgs e)
        {
            // Same sentinel check as ClickSelect, filling the second slot.
            var t = UpdateFile.UpdateSingleType("mp3");
            if (t["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl2 = t["FileUrl"];
                TwoAudio.Text = t["FileName"];
            }
        }

        private void ClickAution(object sender, RoutedEventArgs e)
        {
            // Preview (1) and export (2) both need two files and differ only inside StratWork.
            if (SelectAudioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择第一个音频...", "");
                return;
            }
            if (SelectAudioUrl2 == "")
            {
                HandyControl.Controls.Growl.Info("请选择第二个音频...", "");
                return;
            }
            StratWork(1);
        }

        private void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择第一个音频...", "");
                return;
            }
            if (SelectAudioUrl2 == "")
            {
                HandyControl.Controls.Growl.Info("请选择第二个音频...", "");
                return;
            }
            StratWork(2);
        }

        private async void StratWork(int Type)
        {
            // The second file goes out as bgmurl and the first as mp3url. A null result leaves the
            // panel as it is with no further message.
            HandyControl.Controls.Growl.Info("正在拼接...", "");
            var data = new JObject()
            {
                {"bgmurl", SelectAudioUrl2},
                {"delay",delay},
                {"mp3url",SelectAudioUrl },
                {"workType",7 }
            };
            var result = await RequestApi.SmallTools(data);
            if (result != null)
            {
                AudioUrl = result["mp3Url"].ToString();
                if (Type == 1)
                {
                    PlayAudio(AudioUrl);
                }
                else
                {
                    // Saved under the first file's displayed name plus a suffix, then the panel
                    // closes.
                    PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_拼接");
                    TransData("");
                }
            }
        }

        private void PlayAudio(string Url)
        {
            // Only loads and plays; unlike the cut panel, there is no timer or slider to update
            // here.
            mediaElement.Source = new Uri(Url);
            mediaElement.Play();
        }

        private void MediaOpened(object sender, RoutedEventArgs e)
        {

        }

        private void MediaEnded(object sender, RoutedEventArgs e)
        {

        }

        private void clickClose(object sender, RoutedEventArgs e)
        {
            TransData("");
        }

        void TransData(String u)
        {
            closeCut.Invoke(u);
        }

        private void PauseValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncates the slider value, so 2.7 becomes "2", and the description text shows that
            // same number.
            delay = ((int)pauseSlider.Value) + "";
            descText.Text = "插入" + delay + "秒停顿";
        }
    }
}
