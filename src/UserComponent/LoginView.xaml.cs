/*
 * Provides SMS login: it requests a verification code for the entered phone number and shows a
 * 60-second resend countdown on the clicked text. It then submits the phone number and code to the
 * third-party login endpoint. On success it stores session values, shows the main window's loading
 * overlay, closes itself through closeLogin and starts fetching user info. WeChat login instead
 * closes the panel and opens a modal window.
 */
using HandyControl.Controls;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Utils;
using 文字转语音.Views;

namespace 文字转语音.UserComponent
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : UserControl
    {
        MainWindow _mainWindow = Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// 返回数据
        /// </summary>
        /// <param name="value">返回的数据</param>
        public delegate void CloseLogin(String value);
        /// <summary>
        /// Set by the host; every close path invokes it with an empty string.
        /// </summary>
        public CloseLogin closeLogin;

        public string getCode { get; set; }
        public bool isLogining { get; set; }
        public LoginView()
        {
            InitializeComponent();
            isLogining = false;
        }

        private void clickClose(object sender, RoutedEventArgs e)
        {
            TransData("");
        }

        void TransData(String u)
        {
            closeLogin.Invoke(u);
        }


        private async void clickGetCode(object sender, MouseButtonEventArgs e)
        {
            // Only the length is checked: more than 10 characters passes, so an 11-digit number is
            // accepted and anything shorter gets a toast.
            if (MobileText.Text.Length > 10)
            {
                var data = new JObject
                {
                   {"telephone",MobileText.Text},
                };
                await RequestApi.sendAuthCode(data);

                // The countdown starts after the send request returns, whatever its result. The
                // clicked TextBlock is disabled and relabelled each second from 59 down to 0, then
                // its original text is restored.
                var second = 60;
                var block = sender as TextBlock;
                var originText = block.Text;
                block.IsEnabled = false;
                for (var i = second - 1; i >= 0; i--)
                {
                    block.Text = "重新获取(" + i + "s)";
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                block.IsEnabled = true;
                block.Text = originText;
            }
            else
            {
                Growl.Info("请输入正确的手机号", "");
            }

        }

        private void ClickWxLogin(object sender, MouseButtonEventArgs e)
        {
            TransData("");
            // ShowDialog blocks until the WeChat login window closes; the panel is already closed
            // by then.
            new WxLogin().ShowDialog();
        }

        private async void clickMobileLogin(object sender, RoutedEventArgs e)
        {
            // A code of at least four characters is required. The phone number fills the name,
            // telephone and unionid fields, and the auth name and password are built from it.
            if (CodeText.Text.Length >= 4)
            {
                //用户请求登录
                var data = new JObject() {
                    {"authcode",CodeText.Text},
                    {"name",MobileText.Text},
                    {"authname",MobileText.Text + "AUTH_SUFFIX_PLACEHOLDER"},
                    {"sex",0},
                    {"authtype","SMS"},
                    {"telephone",MobileText.Text},
                    {"authpassword",MobileText.Text + "AUTH_SUFFIX_PLACEHOLDER"},
                    {"authunionid",MobileText.Text},
                };

                var result = await RequestApi.thirdPartyLogin(data);
                // Any non-zero status shows the server's descinfo and returns before anything is
                // stored.
                if (result["status"].ToString() != "0")
                {
                    System.Windows.MessageBox.Show(result["descinfo"].ToString());
                    return;
                }
                // Stores the user id on APP and the session id and telephone in settings before
                // the overlay appears and user info is requested.
                APP.UserId = result["userid"].ToString();
                UserInfo.UpdateSettingString("sid", result["sid"].ToString());
                UserInfo.UpdateSettingString("telephone", result["telephone"].ToString());
                if (result["status"].ToString().Equals("0"))
                {
                    _mainWindow._loading.Visibility = Visibility.Visible;
                    _mainWindow._loading.TextBox.Text = "正在登录";
                    TransData("");
                    Login.GetUserInfo();
                }
                else
                {
                    _mainWindow._loading.Visibility = Visibility.Hidden;
                    Growl.Info("登录失败，请联系客服或稍后重试", "");
                }
                return;
            }
            // Reached only when the code is shorter than four characters.
            _mainWindow._loading.Visibility = Visibility.Hidden;
            Growl.Info("请输入正确的验证码", "");

        }
    }
}
