/*
 * Mixes a chosen voice clip with a chosen background track through a remote tool request, then
 * either previews the mix or downloads it. ClickSelect and ClickSelect2 upload the two files and
 * store their URLs, and the sliders set the volume multipliers, the lead-in delay and the tail
 * length. ClickSelect also loads the voice clip into mediaElement so that MediaOpened can record
 * its length in TotalTime. StratWork adds up those values into a workType 6 request; preview plays
 * the returned mp3, while export saves it and closes the control through closeCut.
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
    /// AddBgm.xaml 的交互逻辑
    /// </summary>
    public partial class AddBgm : UserControl
    {
        /// <summary>
        /// Signature of the host's close callback; every close path in this control passes an empty
        /// string.
        /// </summary>
        public delegate void CloseCut(String value);
        /// <summary>
        /// Seconds of background music before the voice starts, from delaySlider; sent as
        /// beforeTextTime and also counted into musicSeconds.
        /// </summary>
        private int Delay = 0;
        /// <summary>
        /// Seconds the background keeps playing after the voice ends, from continuationSlider; used
        /// only inside musicSeconds.
        /// </summary>
        private int Continuation = 0;
        public CloseCut? closeCut;
        private MainWindow? _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// URL of the uploaded voice clip; empty until ClickSelect succeeds, and both action
        /// buttons refuse to run while it is empty.
        /// </summary>
        private String SelectAudioUrl = "";
        /// <summary>
        /// URL of the uploaded background track, set by ClickSelect2.
        /// </summary>
        private String SelectAudioUrl2 = "";
        private String AudioUrl = "";

        /// <summary>
        /// Kept as strings because they go straight into the request JSON; the slider handlers
        /// store whole numbers only, so a slider at 1.8 stores "1".
        /// </summary>
        String AudioVolum = "1";
        String BgmVolum = "1";
        /// <summary>
        /// Length in whole seconds of the clip last opened in mediaElement; zero until MediaOpened
        /// has run.
        /// </summary>
        int TotalTime = 0;

        public AddBgm()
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
            if (SelectAudioUrl2 == "")
            {
                HandyControl.Controls.Growl.Info("请选择背景音乐...");
                return;
            }
            // Type 1 previews the mix in the player; ClickExport passes 2 to download instead.
            StratWork(1);
        }
        private void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择音频...");
                return;
            }
            if (SelectAudioUrl2 == "")
            {
                HandyControl.Controls.Growl.Info("请选择背景音乐...");
                return;
            }
            StratWork(2);
        }
        private async void StratWork(int Type)
        {
            HandyControl.Controls.Growl.Info("正在合成...");
            // Total background length in seconds: Delay 3, Continuation 2 and a 65-second voice
            // clip give 70, sent as 70000 ms with beforeTextTime 3000.
            int musicTime = Delay + Continuation + TotalTime;
            var valuePairs = new Newtonsoft.Json.Linq.JObject
            {
                { "bgmurl", SelectAudioUrl2 },
                { "volume", AudioVolum },
                { "bgmVolume", BgmVolum },
                { "musicSeconds", musicTime * 1000 },
                { "beforeTextTime", Delay * 1000 },
                { "mp3url", SelectAudioUrl },
                {"workType", 6 }
            };

            // Awaited without blocking the UI; a null result ends the method with no message
            // beyond the earlier info toast.
            var result = await RequestApi.SmallTools(valuePairs);
            if (result != null)
            {
                AudioUrl =result["mp3Url"].ToString();
                if (Type == 1)
                {
                   PlayAudio(AudioUrl);
                }
                else
                {
                    // Saves under the voice clip's displayed name with a suffix, then closes the
                    // control through closeCut.
                    PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text+"_3");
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
            // Without a stored user id the control closes and the main window's login opens;
            // without the membership flag set to "1" it closes and the membership prompt shows, so
            // no upload happens.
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
            // FileNameIsNo is the picker's marker for no file, which leaves any earlier selection
            // unchanged.
            if (dic["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = dic["FileUrl"];
                OneAudio.Text = dic["FileName"];

                // Play then Pause has the player open the clip without leaving it playing, which
                // lets MediaOpened fill TotalTime before mixing.
                mediaElement.Source = new Uri(SelectAudioUrl);
                mediaElement.Play();
                mediaElement.Pause();
            }
        }

        private void ClickSelect2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same upload path as ClickSelect, but with no login or membership check, and the
            // track is not loaded into the player.
            Dictionary<String, String> dic = UpdateFile.UpdateSingleType("mp3");
            if (dic["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl2 = dic["FileUrl"];
                TwoAudio.Text = dic["FileName"];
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
        private void MediaOpened(object sender, RoutedEventArgs e)
        {
            // Whole seconds, e.g. 1:05 gives 65 and 1:00:05 gives 3605.
            TotalTime = (int)mediaElement.NaturalDuration.TimeSpan.TotalSeconds;
        }

        private void MediaEnded(object sender, RoutedEventArgs e)
        {
            
        }

        private void PauseOriVoiumChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates, so the multiplier sent is always a whole number.
            AudioVolum = ((int)audioSlider.Value).ToString();
            this.oriText.Text = AudioVolum + "倍";
        }

        private void PauseBgmVoiumChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            BgmVolum = ((int)bgmSlider.Value).ToString();
            this.bgmText.Text = BgmVolum + "倍";
        }

        private void DelayChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Delay = (int)delaySlider.Value;
            this.delayText.Text = Delay.ToString() + "秒";
            this.delayDesc.Text = "原声播放延迟（背景音乐播放" + Delay.ToString() + "秒后开始播放原声）";
        }

        private void ContinuationChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Continuation = (int)continuationSlider.Value;
            this.continuationText.Text = Continuation.ToString() + "秒";
            this.continuationSliderDesc.Text="背景音乐续播（原声播放结束"+Continuation.ToString()+"秒后背景音乐停止）";
        }
    }
}
