using System.Windows;
using 文字转语音.Common;
using 文字转语音.Utils;

namespace 文字转语音.UserComponent
{
    /// <summary>
    /// Stand-in for WeChat sign-in, a sign-in service that is not rebuilt here: it shows a QR code
    /// of the WeChat sign-in address for this app and closes.
    /// </summary>
    public partial class WxLogin : Window
    {
        public WxLogin()
        {
            InitializeComponent();
            qrImage.Source = CreateEr.Create("https://open.weixin.qq.com/connect/qrconnect?appid=" + APP.AppId + "&response_type=code&scope=snsapi_login");
        }

        private void ClickClose(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
