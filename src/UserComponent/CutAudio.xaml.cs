/*
 * Lets a logged-in SVIP user pick an mp3 and play it with a seek slider. The user marks start and
 * end seconds at the current playback position, and those bounds go to the server to cut the clip.
 * While the file plays, a one-second DispatcherTimer copies the media position into the slider and
 * time text, and every path that pauses or ends playback stops it. The cut result is either played
 * back in the same player or downloaded. Every close goes through the closeCut delegate, so the
 * host must assign it before any close path runs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using 文字转语音.Api;
using 文字转语音.Utils;
using 文字转语音.Views;

namespace 文字转语音.UserComponent
{
    /// <summary>
    /// cutAudio.xaml 的交互逻辑
    /// </summary>
    public partial class CutAudio : UserControl
    {
        /// <summary>
        /// 返回数据
        /// </summary>
        /// <param name="value">返回的数据</param>
        public delegate void CloseCut(String value);
        /// <summary>
        /// Set by the host and invoked with an empty string on every close path; calling Invoke on
        /// an unassigned delegate throws.
        /// </summary>
        public CloseCut closeCut;

        /// <summary>
        /// Found once at construction among the application's open windows; used only to redirect
        /// to login or the SVIP prompt.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        //定时器
        private DispatcherTimer Timer;
        //选择的音频
        private string SelectAudioUrl = "";

        //选择的音频
        private string SelectAudioName = "";
        //返回地址
        private string AudioUrl = "";
        public CutAudio()
        {
            InitializeComponent();
            // Ticks on the UI thread so UpdateSliderValue can touch controls directly; it runs
            // only between the Start and Stop calls below.
            Timer = new DispatcherTimer();
            Timer.Interval = TimeSpan.FromMilliseconds(1000);
            Timer.Tick += UpdateSliderValue;
        }
        private void clickClose(object sender, RoutedEventArgs e)
        {
            // Playback and the timer stop before control returns to the host, so no tick keeps
            // updating a hidden control.
            mediaElement.Stop();
            Timer.Stop();
            TransData("");
        }
        void TransData(String u)
        {
            closeCut.Invoke(u);
        }

        private void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // Requires a stored user id and an SVIP flag of "1". Otherwise the panel closes and
            // the main window shows login or the SVIP prompt instead of the file picker.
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

            // UpdateSingleType returns a dictionary, and a FileName of "FileNameIsNo" means
            // nothing was chosen, so the previous selection stays as it was.
            var t = UpdateFile.UpdateSingleType("mp3");
            if (t["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = t["FileUrl"];
                mediaElement.Source = new Uri(SelectAudioUrl);
                mediaElement.Play();
                SelectAudioName = t["FileName"];
                audioMusic.Text = SelectAudioName;
                Timer.Start();
                audioContent.Visibility = Visibility.Visible;
                prePlay_.Visibility = Visibility.Hidden;
                playing_.Visibility = Visibility.Visible;

                PlayAudio(SelectAudioUrl);
            }

        }

        /// <summary>
        /// Used both for a new selection and for previewing a cut result. It loads the URL and
        /// starts the timer, but leaves SelectAudioUrl alone, so a later cut still works on the
        /// originally selected file.
        /// </summary>
        private void PlayAudio(string Url)
        {
            mediaElement.Source = new Uri(Url);
            mediaElement.Play();
            Timer.Start();
            audioContent.Visibility = Visibility.Visible;
            prePlay_.Visibility = Visibility.Hidden;
            playing_.Visibility = Visibility.Visible;
        }

        private void PrePlay(object sender, RoutedEventArgs e)
        {
            // prePlay_ and playing_ are shown one at a time: prePlay_ while paused, playing_ while
            // playing. Every handler here flips both together.
            mediaElement.Play();
            Timer.Start();
            prePlay_.Visibility = Visibility.Hidden;
            playing_.Visibility = Visibility.Visible;
        }

        private void Playing(object sender, RoutedEventArgs e)
        {
            mediaElement.Pause();
            Timer.Stop();
            prePlay_.Visibility = Visibility.Visible;
            playing_.Visibility = Visibility.Hidden;
        }

        //获取时长
        public int GetDubbingTotalTime()
        {
            // Whole seconds from the minute and second parts; for example, 2:05.7 gives 2*60+5 =
            // 125.
            return mediaElement.NaturalDuration.TimeSpan.Minutes * 60 + mediaElement.NaturalDuration.TimeSpan.Seconds;
        }

        /// <summary>
        /// 按播放位置更新进度条
        /// </summary>
        public void MedioSliderChange()
        {
            // Same minutes-and-seconds arithmetic as GetDubbingTotalTime, written straight into
            // the slider.
            audioSlider.Value = mediaElement.Position.Minutes * 60 + mediaElement.Position.Seconds;
        }

        /// <summary>
        /// 播放结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaEnded(object sender, RoutedEventArgs e)
        {
            // Stops the timer so the slider keeps its last value, and shows the play button again.
            Timer.Stop();
            prePlay_.Visibility = Visibility.Visible;
            playing_.Visibility = Visibility.Hidden;
        }

        private void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Seeking happens only when the drag finishes. The slider is in seconds because
            // MediaOpened sets its Maximum, so a value of 37.4 seeks to 37.4 s. Playback resumes
            // even if it was paused before the drag.
            mediaElement.Position = TimeSpan.FromSeconds(audioSlider.Value);
            mediaElement.Play();
            Timer.Start();
            prePlay_.Visibility = Visibility.Hidden;
            playing_.Visibility = Visibility.Visible;
        }

        private void MediaOpened(object sender, RoutedEventArgs e)
        {
            // Truncates the length to whole seconds; for example, 93.8 s gives Maximum 93 and the
            // label "93s".
            int totalDuration = (int)mediaElement.NaturalDuration.TimeSpan.TotalSeconds;
            audioSlider.Maximum = totalDuration;
            totalTime.Text = totalDuration + "s";
        }

        private void UpdateSliderValue(object sender, EventArgs e)
        {
            // The slider gets fractional seconds and the label gets truncated whole seconds.
            audioSlider.Value = mediaElement.Position.TotalSeconds;
            currentTime.Text = ((int)mediaElement.Position.TotalSeconds) + "s";
        }

        private void ClickStart(object sender, MouseButtonEventArgs e)
        {
            // Records the current position in whole seconds as the text that StratWork later
            // parses for the cut start.
            startTime.Text = ((int)mediaElement.Position.TotalSeconds) + "";
        }

        private void ClickEnd(object sender, MouseButtonEventArgs e)
        {
            // Same as ClickStart, but for the cut end bound.
            endTime.Text = ((int)mediaElement.Position.TotalSeconds) + "";
        }

        private void ClickAution(object sender, RoutedEventArgs e)
        {
            // Both buttons need a selected file and then share StratWork: mode 1 previews, mode 2
            // exports.
            if (SelectAudioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择音频...", "");
                return;
            }
            StratWork(1);
        }

        private void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择音频...", "");
                return;
            }
            StratWork(2);
        }

        private async void StratWork(int Type)
        {
            // Local playback is paused and the timer stopped before the request, so the old clip
            // doesn't keep playing under the result.
            Timer.Stop();
            prePlay_.Visibility = Visibility.Visible;
            playing_.Visibility = Visibility.Hidden;
            mediaElement.Pause();

            HandyControl.Controls.Growl.Info("正在裁剪...", "");
            // The marked bounds are sent in milliseconds with workType 4; for example, start 5 and
            // end 12 become 5000 and 12000.
            var data = new Newtonsoft.Json.Linq.JObject()
            {
                {"startTime", Convert.ToInt32(startTime.Text) * 1000},
                {"endTime", Convert.ToInt32(endTime.Text) * 1000 },
                {"mp3url",SelectAudioUrl },
                {"workType",4 }
            };
            var result = await RequestApi.SmallTools(data);
            // A null result shows a failure toast. On success, mode 1 previews the returned mp3Url
            // and keeps the panel open, while mode 2 downloads it and closes the panel.
            if (result != null)
            {
                AudioUrl = result["mp3Url"].ToString();
                if (Type == 1)
                {
                    PlayAudio(AudioUrl);
                }
                else
                {
                    PyeTools.DownloadSave(AudioUrl, "mp3", SelectAudioName + 1);
                    TransData("");
                }
            }
            else
            {
                HandyControl.Controls.Growl.Info("合成失败，请稍后重试或联系客服.", "");
            }

        }
    }
}
