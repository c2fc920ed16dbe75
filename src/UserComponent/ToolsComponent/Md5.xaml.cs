/*
 * Uploads a chosen mp4 file and sends its URL to RequestApi.Md5modify. If the call returns a
 * result, the control downloads the returned resUrl as an mp4 and closes itself through closeCut.
 * Selecting a file first passes the same login and membership checks as the other tool controls.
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
    /// Md5.xaml 的交互逻辑
    /// </summary>
    public partial class Md5 : UserControl
    {
        public delegate void CloseCut(String value);
        public CloseCut? closeCut;
        private MainWindow? _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// URL of the uploaded mp4; the export click refuses to run while it is empty.
        /// </summary>
        private String SelectVidioUrl = "";
        public Md5()
        {
            InitializeComponent();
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
            // Asks for an mp4 upload rather than the mp3 used by the other tools; FileNameIsNo
            // means nothing was chosen.
            Dictionary<String, String> dic = UpdateFile.UpdateSingleType("mp4");
            if (dic["FileName"] != "FileNameIsNo")
            {
                SelectVidioUrl = dic["FileUrl"];
                OneAudio.Text = dic["FileName"];
            }
        }
        private async void ClickExport(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SelectVidioUrl == "")
            {
                HandyControl.Controls.Growl.Info("请先选择音频...");
                return;
            }
            HandyControl.Controls.Growl.Info("正在修改...");
            // The uploaded file's URL is the only parameter, and no workType is sent, since this
            // goes through Md5modify rather than SmallTools.
            var valuePairs = new Newtonsoft.Json.Linq.JObject
            {
                { "reqUrl", SelectVidioUrl }
            };
            var result = await RequestApi.Md5modify(valuePairs);
            if (result != null)
            {
                // The result is read from resUrl rather than mp3Url, saved as mp4 under the
                // displayed name with a suffix, and then the control closes.
                PyeTools.DownloadSave(result["resUrl"].ToString(), "mp4", OneAudio.Text + "_md5修改");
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
    }

}
