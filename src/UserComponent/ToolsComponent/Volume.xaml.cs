/*
 * Lets a signed-in super-VIP user pick an mp3 and a whole-number amplification factor, sends both
 * to the server as work type 1, and previews or downloads the louder file it returns. File
 * selection is where login and super-VIP status are checked, so the audition and export buttons
 * only need a selected url. Closing, exporting or failing those checks all report back through the
 * host's closeCut delegate.
 */
using 文字转语音.Api;
using 文字转语音.Utils;
using 文字转语音.Views;
using HandyControl.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace 文字转语音.UserComponent.ToolsComponent
{
    /// <summary>
    /// Volume.xaml 的交互逻辑
    /// </summary>
    public partial class Volume : UserControl
    {

        public CloseCut closeCut;
        public delegate void CloseCut(string value);

        /// <summary>
        /// Factor sent to the server as text; starts at "1" and is replaced by the slider's whole
        /// value.
        /// </summary>
        private string volume = "";
        private string SelectAudioUrl = "";
        private string AudioUrl = "";
        MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public Volume()
        {

            volume = "1";

            InitializeComponent();

        }
        private void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // Login is checked before super-VIP status; either failure closes this control first
            // and then opens the matching window on MainWindow.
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
            if (dic["FileName"] != "FileNameIsNo")
            {

                SelectAudioUrl = dic["FileUrl"];
                OneAudio.Text = dic["FileName"];

            }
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

            Growl.Info("正在生成...");
            JObject result = await RequestApi.SmallTools(new JObject
            {

                { "volume", volume},
                { "mp3url", SelectAudioUrl},
                { "workType", 1},




            });
            if (result != null)
            {

                AudioUrl = result["mp3Url"].ToString();

                // Type 1 plays the result and leaves the control open; export saves it with the
                // selected name plus "_放大" and closes.
                if (Type == 1)
                {
                    PlayAudio(AudioUrl);
                }
                else
                {
                    PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_放大");
                    TransData("");
                }

            }
        }

        void PlayAudio(string Url)
        {
            mediaElement.Source = new Uri(Url);
            mediaElement.Play();
        }

        private void PauseValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Casting truncates, so a slider at 2.9 gives "2" and the label reads 放大2倍.
            volume = ((int)bsSlider.Value).ToString();

            bsDesc.Text = "放大" + volume + "倍";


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
            // The host must set closeCut before this runs, since it is called without a null
            // check.
            closeCut(u);
        }
    }


}
