/*
 * Lets a signed-in super-VIP user pick an mp3, choose a pause threshold and have the server
 * shorten long pauses, then preview or download the result. Selecting a file uploads it through
 * UpdateFile and remembers its url and name; the audition and export buttons both require that url
 * and call StratWork, and they differ only in what happens to the returned mp3 url. Every exit
 * path reports back through the closeCut delegate supplied by the hosting code.
 */
using 文字转语音.Api;
using 文字转语音.Utils;
using 文字转语音.Views;
using HandyControl.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace 文字转语音.UserComponent.ToolsComponent
{
    /// <summary>
    /// Shorten.xaml 的交互逻辑
    /// </summary>
    public partial class Shorten : UserControl
    {

        /// <summary>
        /// Must be assigned by the host before any close path runs, because TransData calls it
        /// without a null check; this control always passes an empty string.
        /// </summary>
        public CloseCut closeCut;
        public delegate void CloseCut(string value);

        /// <summary>
        /// Found once when the control is constructed: the first open window that is a MainWindow,
        /// otherwise null.
        /// </summary>
        MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private string SelectAudioUrl = "";
        private string AudioUrl = "";

        private int pauseMilliseconds = 120;


        public Shorten()
        {
            InitializeComponent();
        }

        private void ClickAution(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                Growl.Info("请先选择音频...");
                return;
            }


            StratWork(1);




        }

        private void ClickExport(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                Growl.Info("请先选择音频...");
                return;
            }
            StratWork(2);

        }

        private async void StratWork(int Type)
        {

            Growl.Info("正在缩短...");
            JObject result = await RequestApi.SmallTools(new JObject
            {

                { "delayThreshold", pauseMilliseconds / 1000.0},
                { "volumeThreshold", 30},

                { "mp3url", SelectAudioUrl},
                { "workType", 11},




            });
            if (result != null)
            {

                AudioUrl = result["mp3Url"].ToString();

                // 1 previews in the embedded player and keeps the control open; any other value
                // downloads and closes it.
                if (Type == 1)
                {
                    PlayAudio(AudioUrl);
                }
                else
                {
                    PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_缩短");
                    TransData("");
                }

            }
        }

        private void shortChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {




            // The cast drops the fraction, so a slider value of 250.8 becomes 250 ms in both
            // labels and in the next request.
            pauseMilliseconds = (int)shortSlider.Value;
            shortText.Text = pauseMilliseconds.ToString() + "ms";
            shortDescText.Text = "注：将时长大于" + pauseMilliseconds.ToString() + "毫秒的停顿缩短到" + pauseMilliseconds.ToString() + "毫秒";


        }

        void PlayAudio(string Url)
        {
            mediaElement.Source = new Uri(Url);
            mediaElement.Play();
        }

        private void ClickSelect(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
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

            Dictionary<string, string> dic = UpdateFile.UpdateSingleType("mp3");
            // The "FileNameIsNo" value signals that no file came back; in that case the previous
            // selection stays in place.
            if (dic["FileName"] != "FileNameIsNo")
            {

                SelectAudioUrl = dic["FileUrl"];
                OneAudio.Text = dic["FileName"];

            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void clickClose(object sender, System.Windows.RoutedEventArgs e)
        {
            TransData("");
        }

        /// <summary>
        /// 传递值给调用客户端
        /// </summary>
        private void TransData(string u)
        {
            closeCut(u);
        }
    }
}
