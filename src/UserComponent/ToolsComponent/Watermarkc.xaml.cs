/*
 * Takes a link typed into the text box, asks the server to parse it, and either copies the
 * returned media url to the clipboard or downloads it as an mp4. Both buttons repeat the same
 * guards in order: non-empty link, then login, then super-VIP status, and a failed login or status
 * check closes the control before opening the matching window. The closeCut delegate supplied by
 * the host receives every close.
 */
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Utils;
using 文字转语音.Views;
using HandyControl.Controls;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;

namespace 文字转语音.UserComponent.ToolsComponent
{
    /// <summary>
    /// Watermarkc.xaml 的交互逻辑
    /// </summary>
    public partial class Watermarkc : UserControl
    {

        public CloseCut closeCut;
        public delegate void CloseCut(string value);

        MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        private string VudioUrl = "";

        public Watermarkc()
        {
            InitializeComponent();
        }

        private void ClickAution(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only an exactly empty string is rejected; text consisting of spaces passes through
            // to the server.
            if ("" == text.Text)
            {
                Growl.Info("链接不能为空...");
                return;
            }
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


            Water("0");
        }

        private void ClickExport(object sender, System.Windows.RoutedEventArgs e)
        {

            if ("" == text.Text)
            {
                Growl.Info("链接不能为空...");
                return;
            }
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

            Water("1");
        }


        /// <summary>
        /// "0" copies the url and keeps the control open; any other value downloads and closes.
        /// </summary>
        private async void Water(string type)
        {

            Growl.Info("正在生成...");
            JObject result = await RequestApi.VideoParse(new JObject { { "url", text.Text } });
            if (result != null)
            {
                int code = (int)result["code"];
                // Only code 200 counts as success; any other code is shown to the user, for
                // example 解析失败500.
                if (code == 200)
                {
                    if (type == "0")
                    {
                        Clipboard.SetText(result["data"]["url"].ToString());

                        Growl.Info("链接已经复制");


                        return;
                    }


                    // If "time" is missing, the ?. yields null and concatenation treats it as
                    // empty, so the file is named just "_去水印".
                    PyeTools.DownloadSave(result["data"]["url"].ToString(), "mp4", result["data"]["time"]?.ToString() + "_去水印");
                    TransData("");
                }
                else
                {


                    Growl.Info("解析失败" + code);
                    return;
                }
            }
            else
            {

                // A null result, rather than a non-200 code, gets this generic message.
                Growl.Info("解析失败，请稍后重试或联系客服.");
                return;
            }
        }
        private void clickClear(object sender, System.Windows.RoutedEventArgs e)
        {
            text.Text = "";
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
            // Called without a null check, so the host must assign closeCut first.
            closeCut(u);
        }
    }
}
