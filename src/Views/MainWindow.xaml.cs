/*
 * Main application window. It hosts the page area, the account and membership panels, and a
 * quick-import popup that turns a video link, an uploaded audio or video file, or a text document
 * into text for the workspace page. The workspace and works pages are built once and reused, while
 * the other menu pages are rebuilt on every switch. Login and membership state is read from and
 * cleared in settings through UserInfo, and that state sets the workspace text limit: 10000 when
 * isinsvip is "1", otherwise 5000. Link and media imports create a speech-recognition task and
 * poll its status every second on a DispatcherTimer until it ends. Updates download a replacement
 * executable next to the current one, then swap the files and restart.
 */
using HandyControl.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TencentCloud.Asr.V20190614;
using TencentCloud.Asr.V20190614.Models;
using TencentCloud.Common;
using TencentCloud.Common.Profile;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.UserComponent;
using 文字转语音.Utils;
using 文字转语音.ViewModels;
using static 文字转语音.Common.Data;

namespace 文字转语音.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Created in the constructor before changeLoginStatus runs, because that method, LoginOut,
        /// the template handler and every Use… handler write to its text box and length label.
        /// </summary>
        private WorkSpace workSpacePage;
        /// <summary>
        /// Cached so that checkedMenu4 shows the same page each time and only refreshes its
        /// content.
        /// </summary>
        private Works worksPage;
        /// <summary>
        /// A single shared instance. ClickVip adds it to stackPanel1 and closeVip removes it, so
        /// each open has to be closed before the next one can add and register it again.
        /// </summary>
        private VipView vipView = new VipView();
        public MainWindow()
        {
            InitializeComponent();
            // Both pages must exist before changeLoginStatus and checkedMenu1 below, since both
            // dereference workSpacePage.
            worksPage = new Works();
            workSpacePage = new WorkSpace();
            changeLoginStatus();
            checkedMenu1(null, null);
            // Whenever the template-content handler is raised with a string, that text replaces
            // the workspace text and the window switches back to the workspace page.
            propertyChangedHandler_templateContent += delegate (string val)
            {
                workSpacePage.text.Text = val;
                checkedMenu1(null, null);
            };
            // Runs after changeLoginStatus. When a user id is stored, the label ends up showing
            // the id even if a user name is stored too.
            if (UserInfo.GetSettingString("userid").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("userid");
            }
            // The header bindings come from MainViewViewModel; the code-behind handlers below
            // still set controls directly.
            this.DataContext = new MainViewViewModel();
            // Caps the window height at the primary screen height, so the window is never taller
            // than that screen.
            MaxHeight = SystemParameters.PrimaryScreenHeight;
     
            windowMin.Click += delegate
            {
                this.WindowState = WindowState.Minimized;
            };
            // A single button toggles between maximized and normal; any other state, such as
            // minimized, goes to maximized.
            windowMax.Click += delegate
            {
                if(this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                else
                {
                    this.WindowState = WindowState.Maximized;
                }
            };
            windowClose.Click += delegate
            {
                this.Close();
            };
        }
        #region 页面事件
        /// <summary>
        /// Must be wired to a left-button-down event. Window.DragMove throws when the primary mouse
        /// button is not pressed.
        /// </summary>
        public void windowMove(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Puts the window in normal state whatever its current state, for callers that need a
        /// minimized window back on screen.
        /// </summary>
        public void CheckMinimized()
        {
            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// A non-empty userid counts as logged in, and opens the account chooser instead of a login
        /// form. Otherwise a new LoginView is added and registered under "loginView" so that
        /// getInfo can find it by name later. WPF's RegisterName throws if that name is still
        /// registered, so getInfo has to run before another login form is opened.
        /// </summary>
        public void ClickLogin(object sender, MouseButtonEventArgs e)
        {
            if (UserInfo.GetSettingString("userid").Length > 0)
            {
                showChooseUserInfoPopop.IsOpen = true;
                return;
            }
            var loginView = new LoginView();
            this.stackPanel1.RegisterName("loginView", loginView);
            this.stackPanel1.Children.Add(loginView);
            // The login view calls getInfo when it closes; the handler is attached after the view
            // is already in the tree.
            loginView.closeLogin = new LoginView.CloseLogin(getInfo);
        }
        /// <summary>
        /// Removes and unregisters the login view, then refreshes the name, avatar and text limit
        /// from whatever the login wrote to settings. The string argument is not used.
        /// </summary>
        private void getInfo(string s)
        {
            var loginView = this.stackPanel1.FindName("loginView") as LoginView;
            this.stackPanel1.Children.Remove(loginView);
            this.stackPanel1.UnregisterName("loginView");

            changeLoginStatus();
        }
        /// <summary>
        /// Copies stored account settings into the header and the workspace limit. It only ever
        /// raises the limit to 10000; LoginOut is what sets it back to 5000.
        /// </summary>
        public void changeLoginStatus()
        {
            if (UserInfo.GetSettingString("isinsvip") == "1")
            {
                workSpacePage.text.MaxLength = 10000;
                workSpacePage.textMaxLength.Text = "10000";
            }

            // Label priority is the stored user name first, then the user id. With neither stored,
            // the label keeps its current text.
            if (UserInfo.GetSettingString("userName").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("userName");
            }
            else if (UserInfo.GetSettingString("userid").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("userid");
            }
            if (UserInfo.GetSettingString("userImage").Length > 0)
            {
                // A stored image value is taken as an absolute URI; an empty value falls back to
                // the bundled default avatar through a relative URI.
                userImage.Source = new BitmapImage(new Uri(UserInfo.GetSettingString("userImage")));
            }
            else
            {
                userImage.Source = new BitmapImage(new Uri("../Assets/images/avatar.png", UriKind.Relative));
            }
        }
        #region 根据鼠标移入判断二维码显示隐藏 小程序
        /// <summary>
        /// Closing before opening makes the popup reopen even when it is already open. The other
        /// hover popups below, except the phone one, follow the same pattern.
        /// </summary>
        private void ShowAppletPopup(object sender, MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
            showAppletPopup.IsOpen = true;
        }
        private void CloseShowAppletPopup(object sender, MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
        }
        #endregion
        #region 根据鼠标移入判断二维码显示隐藏 手机
        private void ShowPhonePopup(object sender, MouseEventArgs e)
        {
            showPhonePopup.IsOpen = true;
        }
        private void CloseShowPhonePopup(object sender, MouseEventArgs e)
        {
            showPhonePopup.IsOpen = false;
        }
        #endregion
        #region 服务、APP、微信关注
        private void ShowWechatPublicAccountPopup(object sender, MouseEventArgs e)
        {
            showWechatPublicAccountPopup.IsOpen = false;
            showWechatPublicAccountPopup.IsOpen = true;
        }
        private void CloseShowWechatPublicAccountPopup(object sender, MouseEventArgs e)
        {
            showWechatPublicAccountPopup.IsOpen = false;
        }
        private void ShowServePhoneNumberPopup(object sender, MouseEventArgs e)
        {
            showServePhoneNumberPopup.IsOpen = false;
            showServePhoneNumberPopup.IsOpen = true;
        }
        private void CloseShowServePhoneNumberPopup(object sender, MouseEventArgs e)
        {
            showServePhoneNumberPopup.IsOpen = false;
        }
        private void ShowServeWechatPopup(object sender, MouseEventArgs e)
        {
            showServeWechatPopup.IsOpen = false;
            showServeWechatPopup.IsOpen = true;
        }
        private void CloseShowServeWechatPopup(object sender, MouseEventArgs e)
        {
            showServeWechatPopup.IsOpen = false;
        }
        private void ShowServeMobileAppPopup(object sender, MouseEventArgs e)
        {
            showServeMobileAppPopup.IsOpen = false;
            showServeMobileAppPopup.IsOpen = true;
        }
        private void CloseShowServeMobileAppPopup(object sender, MouseEventArgs e)
        {
            showServeMobileAppPopup.IsOpen = false;
        }
        #endregion
        #region 展示用户信息
        /// <summary>
        /// The three account-menu entries share one path: close the chooser, show the cover and
        /// account panel, reload its data with initUserInfo, then pick a tab by calling that
        /// panel's radio handler directly with null arguments.
        /// </summary>
        private void ShowUserInfo1(object sender, System.Windows.RoutedEventArgs e)
        {
            showChooseUserInfoPopop.IsOpen = false;
            ShowUserInfo(null, null);
            userInfo.initUserInfo();
            userInfo.RadioButton1_Checked(null, null);
        }
        private void ShowUserInfo2(object sender, System.Windows.RoutedEventArgs e)
        {
            showChooseUserInfoPopop.IsOpen = false;
            ShowUserInfo(null, null);
            userInfo.initUserInfo();
            userInfo.RadioButton2_Checked(null, null);
        }
        /// <summary>
        /// This entry selects its tab through RadioButton4_Checked.
        /// </summary>
        private void ShowUserInfo3(object sender, System.Windows.RoutedEventArgs e)
        {
            showChooseUserInfoPopop.IsOpen = false;
            ShowUserInfo(null, null);
            userInfo.initUserInfo();
            userInfo.RadioButton4_Checked(null, null);
        }
        /// <summary>
        /// Shows the dimming cover together with the account panel; CloseShowUserinfo and LoginOut
        /// hide both.
        /// </summary>
        private void ShowUserInfo(object sender, MouseButtonEventArgs e)
        {
            showCover.Visibility = Visibility.Visible;
            showUserinfo.Visibility = Visibility.Visible;
        }
        #endregion
        #region 用户登出
        /// <summary>
        /// Sets every stored account and membership key to an empty string. Later checks, such as
        /// the userid length and vipStatus or isinsvip being "1", then treat the user as logged out
        /// and without membership.
        /// </summary>
        public void LoginOut(object sender, System.Windows.RoutedEventArgs e)
        {
            UserInfo.UpdateSettingString("userid", "");
            UserInfo.UpdateSettingString("vipendtime", "");
            UserInfo.UpdateSettingString("vipStatus", "");
            UserInfo.UpdateSettingString("svipendtime", "");
            UserInfo.UpdateSettingString("isinsvip", "");
            UserInfo.UpdateSettingString("viptextnum", "");
            UserInfo.UpdateSettingString("freetextnum", "");
            UserInfo.UpdateSettingString("viptextsize", "");
            UserInfo.UpdateSettingString("userName", "");
            UserInfo.UpdateSettingString("userImage", "");
            UserInfo.UpdateSettingString("telephone", "");
            UserInfo.UpdateSettingString("sid", "");
            showChooseUserInfoPopop.IsOpen = false;
            // Resets the header to the default avatar and the login/register label, closes the
            // account panel and cover, and lowers the workspace limit.
            userImage.Source = new BitmapImage(new Uri("../Assets/images/avatar.png", UriKind.Relative));
            userName.Text = "登录/注册";
            showCover.Visibility = Visibility.Collapsed;
            showUserinfo.Visibility = Visibility.Collapsed;
            // Undoes the 10000 limit that changeLoginStatus may have set for isinsvip "1".
            workSpacePage.text.MaxLength = 5000;
            workSpacePage.textMaxLength.Text = "5000";
        }
        #endregion
        #region 关闭用户信息窗体
        public void CloseShowUserinfo()
        {
            showCover.Visibility = Visibility.Collapsed;
            showUserinfo.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region 界面切换
        /**
         * 菜单切换
         */
        private void checkedMenu1(object sender, RoutedEventArgs e)
        {
            // The constructor and the template handler also call this, with null arguments, so
            // Menu1 is checked here to keep the menu in line with the shown page. Each switch
            // wraps the page in a new Frame, but workSpacePage itself is reused, so its text
            // survives.
            Menu1.IsChecked = true;
            Page_Change.Content = new Frame
            {
                Content = workSpacePage
            };
        }
        public void checkedMenu2(object sender, RoutedEventArgs e)
        {
            // A new page on every switch, so nothing entered on it survives leaving and coming
            // back.
            var dubbing = new DialogueDubbing();
            Page_Change.Content = new Frame
            {
                Content = dubbing
            };
        }
        private void checkedMenu3(object sender, RoutedEventArgs e)
        {
            // Also rebuilt on every switch.
            var template = new Template();
            Page_Change.Content = new Frame
            {
                Content = template
            };
        }
        public void checkedMenu4(object sender, RoutedEventArgs e)
        {
            // Checks Menu4 itself because other code can call this method directly. The cached
            // works page is shown, then GoBack returns it to its first view and SelecteWorks
            // reloads its list.
            Menu4.IsChecked = true;
            Page_Change.Content = new Frame
            {
                Content = this.worksPage
            };
            worksPage.GoBack(null, null);
            worksPage.SelecteWorks();
        }
        public void checkedMenu5(object sender, RoutedEventArgs e)
        {
            // Rebuilt on every switch, like the dialogue and template pages.
            var AudioTools = new AudioTools();
            Page_Change.Content = new Frame
            {
                Content = AudioTools
            };
        }
        public void switchMenu()
        {
            // Only hides the quick-import popup; the current page stays as it is.
            showPopup.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region 会员开通入口
        /**
         * 打开会员购买页面
         */
        public void ClickVip(object sender, MouseButtonEventArgs e)
        {
            // Registering "vipView" throws while the name is still registered, so each call must
            // be matched by closeVip first. LoadUserInfo refreshes the view's account data each
            // time it opens.
            this.stackPanel1.RegisterName("vipView", vipView);
            this.stackPanel1.Children.Add(vipView);
            vipView.LoadUserInfo();
            vipView.closeVip = new VipView.CloseLVip(closeVip);
        }
        public void showSvip()
        {
            // Opens the membership page, then switches it straight to the SVIP option through
            // ClickSvip.
            this.ClickVip(null,null);
            vipView.ClickSvip(null, null);
        }
        private void closeVip(string s)
        {
            // Finds the view by its registered name, then removes and unregisters it so that
            // ClickVip can add it again. The string argument is not used.
            var vipView = this.stackPanel1.FindName("vipView") as VipView;
            this.stackPanel1.Children.Remove(vipView);
            this.stackPanel1.UnregisterName("vipView");
        }
        private void StackPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion
        #endregion

        #region 快捷导入
        public void ImprotCopywriting(object sender, MouseButtonEventArgs e)
        {
            // Clears and hides the results and use-buttons of all three import methods before
            // showing the popup, so an earlier result never reappears.
            this.improtCopywritingOfLink_import.Text = "";
            this.improtCopywritingOfLink_result.Text = "";
            this.improtCopywritingOfLink_result.Visibility = Visibility.Collapsed;
            this.userCopywritingOfLink_btn.Visibility = Visibility.Collapsed;

            this.improtCopywritingOfMedio_result.Text = "";
            this.improtCopywritingOfMedio_result.Visibility = Visibility.Collapsed;
            this.improtCopywritingOfMedio_btn.Visibility = Visibility.Collapsed;

            this.improtCopywritingOfText_result.Text = "";
            this.improtCopywritingOfText_result.Visibility = Visibility.Collapsed;
            this.improtCopywritingOfText_btn.Visibility = Visibility.Collapsed;
            this.showPopup.Visibility = Visibility.Visible;
        }
        private void CloseShowPopup(object sender, RoutedEventArgs e)
        {
            this.showPopup.Visibility = Visibility.Collapsed;
        }
        private async void ImprotCopywritingForLink(object sender, RoutedEventArgs e)
        {

            // Line breaks are removed and the text trimmed before the empty check, so a box
            // holding only blank lines counts as empty.
            var url = this.improtCopywritingOfLink_import.Text.Replace("\r\n", "").Trim();
            if (url.Length <= 0)
            {
                HandyControl.Controls.Growl.Info("请输入短视频链接");
                return;
            }
            //验证登录
            if (UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                this.ClickLogin(null, null);
                return;
            }
            // Link import needs a login and then either vipStatus "1" or isinsvip "1". Missing
            // either one opens the login form or the membership page, and nothing is requested.
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                this.ClickVip(null, null);
                return;
            }
            // This loading indicator stays visible until a failure branch here hides it, or until
            // DescribeTaskStatus sees the task finish or fail.
            this.loading_improtCopywritingForLink.Visibility = Visibility.Visible;
            var param = new JObject();
            param.Add("url",url);
            Growl.Info("视频链接检索中...");
            JObject result = await RequestApi.VideoParse(param);
            var folderUrl = "";
            // Only a response whose code is "200" goes on, and then data.url must exist. A missing
            // code or any other code is reported as a failure.
            if(result.Property("code")!=null)
            {
                if (result["code"].ToString() == "200")
                {
                    folderUrl = result["data"]["url"].ToString();
                }
                else
                {
                    Growl.Warning("解析失败");
                    this.loading_improtCopywritingForLink.Visibility = Visibility.Hidden;
                    return;
                }
            }
            else
            {
                Growl.Warning("解析失败");
                this.loading_improtCopywritingForLink.Visibility = Visibility.Hidden;
                return;
            }
            string taskId;
            try
            {
                // The recognition call waits on the network, so it runs off the UI thread.
                taskId = await System.Threading.Tasks.Task.Run(() => getTaskId(folderUrl));
            }
            catch (Exception)
            {
                // Any error from creating the task becomes an empty id, which takes the failure
                // branch below.
                taskId = "";
            }
            if (!string.IsNullOrEmpty(taskId))
            {
                Growl.Info("文案解析中...");
                // Type "1" makes DescribeTaskStatus fill the link result area and hide the link
                // loading indicator once the task ends.
                DescribeTaskStatus(taskId, "1");
            }
            else
            {
                Growl.Warning("解析失败");
                this.loading_improtCopywritingForLink.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Submits a speech-recognition task for the audio at url and returns its task id as a
        /// string. A null or empty url returns "" without a network call. The request runs
        /// synchronously, so both callers wrap it in Task.Run.
        /// </summary>
        public string getTaskId(string url)
        {
            if (url == "" || url == null)
            {
                return "";
            }
            // A new credential and client are built on every call, using the recognition keys held
            // in APP.
            Credential cred = new Credential
            {
                SecretId = APP.TxRecordID,
                SecretKey = APP.TxRecordKey
            };

            ClientProfile clientProfile = new ClientProfile();
            HttpProfile httpProfile = new HttpProfile();
            httpProfile.Endpoint = "asr.tencentcloudapi.com";
            clientProfile.HttpProfile = httpProfile;
            // The region argument is an empty string.
            AsrClient client = new AsrClient(cred, "", clientProfile);
            CreateRecTaskRequest req = new CreateRecTaskRequest();

            // The request uses engine model 16k_zh, one channel, speaker diarization off with
            // speaker number 0, result text format 0, and source type 0, with the audio fetched
            // from Url.
            req.EngineModelType = "16k_zh";
            req.ChannelNum = 1;
            req.SpeakerDiarization = 0;
            req.SpeakerNumber = 0;
            req.ResTextFormat = 0;
            req.SourceType = 0;
            req.Url = url;
            // The response is serialized back to JSON and read at Data.TaskId. A missing node
            // throws, and callers catch that.
            var result = JObject.Parse(CreateRecTaskResponse.ToJsonString(client.CreateRecTaskSync(req)));
            return result["Data"]["TaskId"].ToString();
        }
        /// <summary>
        /// Polls the task every second until it finishes or fails, then fills the import area
        /// chosen by type: "1" for link, "2" for media, "3" for text. It returns at once, and
        /// results arrive later on the UI thread through the timer.
        /// </summary>
        public void DescribeTaskStatus(string taskId, string type)
        {
            Credential cred = new Credential
            {
                SecretId = APP.TxRecordID,
                SecretKey = APP.TxRecordKey
            };
            ClientProfile clientProfile = new ClientProfile();
            HttpProfile httpProfile = new HttpProfile();
            httpProfile.Endpoint = "asr.tencentcloudapi.com";
            clientProfile.HttpProfile = httpProfile;
            AsrClient client = new AsrClient(cred, "", clientProfile);
            DescribeTaskStatusRequest req = new DescribeTaskStatusRequest();
            // taskId must be a decimal number. Convert.ToInt64 throws otherwise, before any timer
            // starts, and the exception goes to the caller.
            req.TaskId = (ulong)Convert.ToInt64(taskId);

            var timer = new System.Windows.Threading.DispatcherTimer();
            // DispatcherTimer ticks run on the UI thread, which lets the handler update controls
            // directly after each await.
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += new EventHandler(async delegate (object s, EventArgs e)
            {
                try
                {
                    // The status call waits on the network: it runs off the UI thread, with the
                    // timer paused meanwhile so that ticks don't overlap.
                    timer.Stop();
                    // The timer is restarted before the status is checked, so the finished and
                    // failed branches below stop it again to end polling.
                    JObject jsonObj = JObject.Parse(DescribeTaskStatusResponse.ToJsonString(await System.Threading.Tasks.Task.Run(() => client.DescribeTaskStatusSync(req))));
                    timer.Start();
                    // Status "2" is treated as done and "3" as failed. Any other value falls
                    // through with the timer running, so the task is queried again one second
                    // later.
                    if (jsonObj["Data"]["Status"].ToString() == "2")
                    {
                        string result = jsonObj["Data"]["Result"].ToString();
                        // Removes every square-bracketed span from the recognized text; for
                        // example, "[a]hello[b] world" becomes "hello world".
                        result = System.Text.RegularExpressions.Regex.Replace(result, @"\[[^\]]+\]", "");
                        Growl.Success("解析成功");
                        // The three type checks are independent. Only the area matching type is
                        // shown and filled, and only its loading indicator is hidden.
                        if ("1" == type)
                        {
                            this.improtCopywritingOfLink_result.Visibility = Visibility.Visible;
                            this.userCopywritingOfLink_btn.Visibility = Visibility.Visible;
                            this.improtCopywritingOfLink_result.Text = result;
                            this.loading_improtCopywritingForLink.Visibility = Visibility.Hidden;
                        }
                        if ("2" == type)
                        {

                            this.improtCopywritingOfMedio_result.Visibility = Visibility.Visible;
                            this.improtCopywritingOfMedio_btn.Visibility = Visibility.Visible;
                            this.improtCopywritingOfMedio_result.Text = result;
                            this.loading_improtCopywritingForMedio.Visibility = Visibility.Hidden;
                        }
                        if ("3" == type)
                        {
                            this.improtCopywritingOfText_result.Visibility = Visibility.Visible;
                            this.improtCopywritingOfText_btn.Visibility = Visibility.Visible;
                            this.improtCopywritingOfText_result.Text = result;
                            this.loading_improtCopywritingForText.Visibility = Visibility.Hidden;
                        }

                        timer.Stop();
                    }
                    else if (jsonObj["Data"]["Status"].ToString() == "3")
                    {
                        Growl.Warning("解析失败");
                        // On failure only the matching loading indicator is hidden; no result area
                        // or use-button is shown.
                        if ("1" == type)
                        {
                            this.loading_improtCopywritingForLink.Visibility = Visibility.Hidden;
                        }
                        if ("2" == type)
                        {
                            this.loading_improtCopywritingForMedio.Visibility = Visibility.Hidden;
                        }
                        if ("3" == type)
                        {
                            this.loading_improtCopywritingForText.Visibility = Visibility.Hidden;
                        }
                        timer.Stop();
                    }
                }
                catch
                {
                    // Any exception, from the status call, the JSON parse or a missing node, ends
                    // polling.
                    timer.Stop();
                }
            });
            timer.Start();
        }
        private void UseCopywritingForLink(object sender, RoutedEventArgs e)
        {
            // The starting value is always replaced, by 10000 when isinsvip is "1" and 5000
            // otherwise, matching the workspace limit set elsewhere.
            int maxTextLength = 1;
            if (UserInfo.GetSettingString("isinsvip") == "1")
            {
                maxTextLength = 10000;
            }
            else
            {
                maxTextLength = 5000;
            }
            // Longer text is cut to the limit before it goes into the workspace. For example, a
            // 6000-character result with limit 5000 puts the first 5000 characters there, while
            // the clipboard always gets the full result.
            if (this.improtCopywritingOfLink_result.Text.Length > maxTextLength)
            {
                this.workSpacePage.text.Text = this.improtCopywritingOfLink_result.Text.Substring(0, maxTextLength);
            }
            else
            {
                this.workSpacePage.text.Text = this.improtCopywritingOfLink_result.Text;
            }
            Clipboard.SetText(this.improtCopywritingOfLink_result.Text);
            this.showPopup.Visibility = Visibility.Collapsed;
        }
        #region 上传文件获取文案
        /// <summary>
        /// Media import runs the same login and membership checks as the link import, then uploads
        /// the chosen file and sends its URL for speech recognition.
        /// </summary>
        private async void ChooseImprotCopywritingOfMedio(object sender, MouseButtonEventArgs e)
        {
            //验证登录
            if (UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                this.ClickLogin(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                this.ClickVip(null, null);
                return;
            }

            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = "文字转语音-选择音视频文件";
            ofd.RestoreDirectory = true;
            // Multiple selection is enabled, but only FileName, the first selected file, is
            // uploaded.
            ofd.Multiselect = true;
            ofd.Filter = "音视频文件|*.mp3;*.mp4;*.wav;*.aac;*.opus";

            // ShowDialog returns false when the dialog is cancelled, in which case nothing
            // happens.
            if (ofd.ShowDialog().Value)
            {
                Growl.Info("音视频文件上传中");
                string strFileName = ofd.FileName;
                DateTime dt = DateTime.Now;
                // Builds the remote key as "web2/music/", then year, month and day, then
                // APP.UserId followed by the current Unix seconds, always ending in ".mp3"
                // whatever the source extension. Month and day are not zero-padded, so month 3
                // gives "3".
                var filePath = "web2/music/" + dt.Year.ToString() + "/" + dt.Month.ToString() + "/" + dt.Day.ToString() + "/" + APP.UserId + DateTimeOffset.Now.ToUnixTimeSeconds().ToString() + ".mp3";
                // The returned URL is what the recognition task fetches the audio from.
                var url = AliyunOssUtil.upload(filePath, strFileName);
                Growl.Success("音视频文件上传成功");
                Growl.Info("音视频文件解析中...");
                this.loading_improtCopywritingForMedio.Visibility = Visibility.Visible;
                //音视频转文案
                string taskId;
                try
                {
                    // A failure to create the task hides the media indicator and stops here,
                    // before any polling.
                    taskId = await System.Threading.Tasks.Task.Run(() => getTaskId(url));
                }
                catch (Exception)
                {
                    Growl.Warning("解析失败");
                    this.loading_improtCopywritingForMedio.Visibility = Visibility.Hidden;
                    return;
                }
                // Type "2" sends the recognized text to the media result area.
                DescribeTaskStatus(taskId, "2");
            }
        }

        /// <summary>
        /// Follows the same limit, truncation and full-text clipboard rule as
        /// UseCopywritingForLink, but hides the popup first.
        /// </summary>
        private void UseCopywritingForMedio(object sender, RoutedEventArgs e)
        {
            this.showPopup.Visibility = Visibility.Collapsed;
            int maxTextLength = 1;
            if (UserInfo.GetSettingString("isinsvip") == "1")
            {
                maxTextLength = 10000;
            }
            else
            {
                maxTextLength = 5000;
            }
            if (this.improtCopywritingOfMedio_result.Text.Length > maxTextLength)
            {
                this.workSpacePage.text.Text = this.improtCopywritingOfMedio_result.Text.Substring(0, maxTextLength);
            }
            else
            {
                this.workSpacePage.text.Text = this.improtCopywritingOfMedio_result.Text;
            }
            Clipboard.SetText(this.improtCopywritingOfMedio_result.Text);
        }
        #endregion
        #region 上传文件获取文案
        /// <summary>
        /// Text import runs the same login and membership checks, then reads the chosen file
        /// locally with no network call and shows its text straight away.
        /// </summary>
        private void ChooseImprotCopywritingOfText(object sender, MouseButtonEventArgs e)
        {
            //验证登录
            if (UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                this.ClickLogin(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                this.ClickVip(null, null);
                return;
            }
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = "文字转语音-选择文本文件";
            ofd.RestoreDirectory = true;
            ofd.Multiselect = true;
            ofd.Filter = "文本文件|*.txt;*.doc;*.docx;*.ass;*.srt";
            if (ofd.ShowDialog().Value)
            {
                Growl.Info("文本文件解析中...", "文本文件解析中...");
                this.loading_improtCopywritingForText.Visibility = Visibility.Visible;
                string strFileName = ofd.FileName;
                // The extension is taken from the part after the last backslash, without its dot.
                // Only exactly "doc" or "docx" go through ReadDocxUtil; every other file,
                // including .srt and .ass, is read as UTF-8 text.
                string fileName = strFileName.Substring(strFileName.LastIndexOf('\\') + 1);
                var newname = System.IO.Path.GetExtension(fileName).TrimStart('.');
                string text = "";
                try
                {
                    if (newname == "docx" || newname == "doc")
                    {
                        // Strips the "<br>" and "&nbsp" markers from the converted document text.
                        text = ReadDocxUtil.ReadFileContentDoc(strFileName).Replace("<br>","").Replace("&nbsp","");
                    }
                    else
                    {
                        using (StreamReader sr = new StreamReader(strFileName, Encoding.UTF8))
                        {
                            text = sr.ReadToEnd();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A read error hides the indicator and shows the exception message, and the
                    // result area stays hidden.
                    this.loading_improtCopywritingForText.Visibility = Visibility.Hidden;
                    System.Windows.MessageBox.Show(ex.Message);
                    return;
                }
                this.improtCopywritingOfText_result.Text = string.Join(Environment.NewLine, text);
                this.loading_improtCopywritingForText.Visibility = Visibility.Hidden;
                //显示转化后的文案
                this.improtCopywritingOfText_result.Visibility = Visibility.Visible;
                this.improtCopywritingOfText_btn.Visibility = Visibility.Visible;
                Growl.Success("解析成功");
            }
        }

        /// <summary>
        /// Same limit, truncation and clipboard rule as the other two Use… handlers, applied to the
        /// text-file result.
        /// </summary>
        private void UseCopywritingForText(object sender, RoutedEventArgs e)
        {
            this.showPopup.Visibility = Visibility.Collapsed;
            int maxTextLength = 1;
            if (UserInfo.GetSettingString("isinsvip") == "1")
            {
                maxTextLength = 10000;
            }
            else
            {
                maxTextLength = 5000;
            }
            if (this.improtCopywritingOfText_result.Text.Length > maxTextLength)
            {
                this.workSpacePage.text.Text = this.improtCopywritingOfText_result.Text.Substring(0, maxTextLength);
            }
            else
            {
                this.workSpacePage.text.Text = this.improtCopywritingOfText_result.Text;
            }
            Clipboard.SetText(this.improtCopywritingOfText_result.Text);
        }
        #endregion
        #endregion

        #region 改变图标
        /// <summary>
        /// These hover handlers swap each account-menu item's Tag between a highlighted icon path,
        /// whose file name ends in an extra "1", and its normal path.
        /// </summary>
        private void userInfoMenu1MouseEnter(object sender, MouseEventArgs e)
        {
            userInfoMenu_1.Tag = "../Images/tips/myicon11.png";
        }

        private void userInfoMenu1MouseLeave(object sender, MouseEventArgs e)
        {
            userInfoMenu_1.Tag = "../Images/tips/myicon1.png";
        }
        private void userInfoMenu2MouseEnter(object sender, MouseEventArgs e)
        {
            userInfoMenu_2.Tag = "../Images/tips/myicon21.png";
        }

        private void userInfoMenu2MouseLeave(object sender, MouseEventArgs e)
        {
            userInfoMenu_2.Tag = "../Images/tips/myicon2.png";
        }
        private void userInfoMenu3MouseEnter(object sender, MouseEventArgs e)
        {
            userInfoMenu_3.Tag = "../Images/tips/myicon31.png";
        }

        private void userInfoMenu3MouseLeave(object sender, MouseEventArgs e)
        {
            userInfoMenu_3.Tag = "../Images/tips/myicon3.png";
        }
        private void userInfoMenu4MouseEnter(object sender, MouseEventArgs e)
        {
            userInfoMenu_4.Tag = "../Images/tips/myicon41.png";
        }

        private void userInfoMenu4MouseLeave(object sender, MouseEventArgs e)
        {
            userInfoMenu_4.Tag = "../Images/tips/myicon4.png";
        }
        #endregion
        #region 更新
        /*
         * 强制更新
         */
        public void mandatoryUpdate()
        {
            // Shows the mandatory update popup over the dimming cover. CloseshowUpgradePopup hides
            // only the optional popup.
            this.showMandatoryUpdatePopup.Visibility = Visibility.Visible;
            this.showCover.Visibility = Visibility.Visible;
        }
        /*
        * 层级更新
        */
        public void upgrade()
        {
            // Shows the optional update popup over the cover; CloseshowUpgradePopup dismisses
            // both.
            this.showUpgradePopup.Visibility = Visibility.Visible;
            this.showCover.Visibility = Visibility.Visible;
        }
        private void downloadNewVersionAPP(object sender, MouseButtonEventArgs e)
        {
            // Hides both update popups and shows the progress panel before the download starts.
            this.showUpgradePopup.Visibility = Visibility.Collapsed;
            this.showMandatoryUpdatePopup.Visibility = Visibility.Collapsed;
            this.showDownloadPropress.Visibility = Visibility.Visible;
            //实例化WebClient类
            WebClient wc = new WebClient();
            // url stays empty unless APP.DifferentMarket is one of "0" to "5". When the UpdateUrl
            // setting is non-empty, the address actually used keeps that base and appends the part
            // of url from "/windows/app/" onward, for example the base plus
            // "/windows/app/wzzyy_update.new".
            string url = string.Empty;
            // The same APP.DifferentMarket value picks the remote file here, the file name and
            // local path below, and the path in UpdateApp, so all these chains must stay in step.
            if ("0" == APP.DifferentMarket)
            {
                url = "https://downloads.ttsapp.example/windows/app/wzzyy_update.new";
            }
            if ("1" == APP.DifferentMarket)
            {
                url = "https://downloads.ttsapp.example/windows/app/wzzyy360_update.new";
            }
            if ("2" == APP.DifferentMarket)
            {
                url = "https://downloads.ttsapp.example/windows/app/wzzyyHuaWei_update.new";
            }
            if ("3" == APP.DifferentMarket)
            {
                url = "https://downloads.ttsapp.example/windows/app/wzzyyLenovo_update.new";
            }
            if ("4" == APP.DifferentMarket)
            {
                url = "https://downloads.ttsapp.example/windows/app/wzzyyJinShan_update.new";
            }
            if ("5" == APP.DifferentMarket)
            {
                url = "https://downloads.ttsapp.example/windows/app/wzzyyOthers_update.new";
            }
            // 地址 
            string URL = UserInfo.GetSettingString("UpdateUrl") is { Length: > 0 } updateUrl ? updateUrl + url.Substring(url.IndexOf("/windows/app/")) : url;
                             //文件夹位置，当前目录
            string currPath = System.IO.Directory.GetCurrentDirectory();
            //文件名
            string FileName = string.Empty;
            string serverFileName = string.Empty;
            // FileName is passed as the download's user token. serverFileName is where the file is
            // written, in the current working directory, which is also where UpdateApp looks for
            // it.
            if ("0" == APP.DifferentMarket)
            {
                FileName = "wzzyy_update.new";
            }
            if ("1" == APP.DifferentMarket)
            {
                FileName = "wzzyy360_update.new";
            }
            if ("2" == APP.DifferentMarket)
            {
                FileName = "wzzyyHuaWei_update.new";
            }
            if ("3" == APP.DifferentMarket)
            {
                FileName = "wzzyyLenovo_update.new";
            }
            if ("4" == APP.DifferentMarket)
            {
                FileName = "wzzyyJinShan_update.new";
            }
            if ("5" == APP.DifferentMarket)
            {
                FileName = "wzzyyOthers_update.new";
            }
            if ("0" == APP.DifferentMarket)
            {
                serverFileName = System.IO.Path.Combine(currPath, "wzzyy_update.new");
            }
            if ("1" == APP.DifferentMarket)
            {
                serverFileName = System.IO.Path.Combine(currPath, "wzzyy360_update.new");
            }
            if ("2" == APP.DifferentMarket)
            {
                serverFileName = System.IO.Path.Combine(currPath, "wzzyyHuaWei_update.new");
            }
            if ("3" == APP.DifferentMarket)
            {
                serverFileName = System.IO.Path.Combine(currPath, "wzzyyLenovo_update.new");
            }
            if ("4" == APP.DifferentMarket)
            {
                serverFileName = System.IO.Path.Combine(currPath, "wzzyyJinShan_update.new");
            }
            if ("5" == APP.DifferentMarket)
            {
                serverFileName = System.IO.Path.Combine(currPath, "wzzyyOthers_update.new");
            }

            //DownloadProgressChanged 得到进度条的进度
            wc.DownloadProgressChanged += wc_DownloadProgressChanged;
            //DownloadFileCompleted 完成后的操作
            wc.DownloadFileCompleted += wc_DownloadFileCompleted;
            //开始异步下载，地址URL,本地存放地址：serverFileName
            wc.DownloadFileAsync(new Uri(URL), serverFileName, FileName);
            wc.Dispose();
        }
        #region 显示下载进度条
        /// <summary>  
        /// 显示进度  
        /// </summary>  
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // WebClient raises its events on the context that started the download, here the UI
            // thread, so controls are set directly. The bar range is the total byte count; for
            // example, 2,500,000 of 10,000,000 bytes gives Value 2,500,000 and the label "25%".
            this.proBarDownLoad.Minimum = 0;
            this.proBarDownLoad.Maximum = (int)e.TotalBytesToReceive; //通过获取参数中的最大值  
            this.proBarDownLoad.Value = (int)e.BytesReceived; //检索参数中的当前值  
            this.lblPercent.Text = e.ProgressPercentage.ToString() + "%";
        }
        #endregion
        #region 下载完毕显示
        /// <summary>  
        /// 下载完  
        /// </summary>  
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The progress panel is hidden whatever the outcome.
            this.showDownloadPropress.Visibility = Visibility.Collapsed;
            // On error, a stored newversioncode ending in "|1" brings back the mandatory popup,
            // and any other value brings back the optional one.
            if (e.Error != null)
            {
                // A failed download offers the update again instead of installing.
                Growl.Error("新版本下载失败，请稍后重试");
                (UserInfo.GetSettingString("newversioncode").EndsWith("|1") ? this.showMandatoryUpdatePopup : this.showUpgradePopup).Visibility = Visibility.Visible;
                return;
            }
            // Shown only when the download ended without an error.
            this.showDownloadComplete.Visibility = Visibility.Visible;
        }
        #endregion
        /*
         * 触发升级
         */
        private void UpdateApp(object sender, MouseButtonEventArgs e)
        {
            // Swaps executables in the working directory. The running "文字转语音.exe" is renamed to
            // "文字转语音.old", the downloaded file for this market takes its name, and the new
            // executable is started. The rename has to come first because File.Move throws when
            // the target exists. It also throws if an ".old" file is already there, which ends in
            // the catch.
            try
            {
                string currPath = System.IO.Directory.GetCurrentDirectory();
                string serverFileName = string.Empty;
                // Uses the same market-to-file mapping as downloadNewVersionAPP, so it finds the
                // file that download wrote.
                if ("0" == APP.DifferentMarket)
                {
                    serverFileName = System.IO.Path.Combine(currPath, "wzzyy_update.new");
                }
                if ("1" == APP.DifferentMarket)
                {
                    serverFileName = System.IO.Path.Combine(currPath, "wzzyy360_update.new");
                }
                if ("2" == APP.DifferentMarket)
                {
                    serverFileName = System.IO.Path.Combine(currPath, "wzzyyHuaWei_update.new");
                }
                if ("3" == APP.DifferentMarket)
                {
                    serverFileName = System.IO.Path.Combine(currPath, "wzzyyLenovo_update.new");
                }
                if ("4" == APP.DifferentMarket)
                {
                    serverFileName = System.IO.Path.Combine(currPath, "wzzyyJinShan_update.new");
                }
                if ("5" == APP.DifferentMarket)
                {
                    serverFileName = System.IO.Path.Combine(currPath, "wzzyyOthers_update.new");
                }
                string currName = System.IO.Path.Combine(currPath, "文字转语音.exe");
                string renameName = System.IO.Path.Combine(currPath, "文字转语音.old");
                // The window is closed before the files are moved and the new process starts.
                this.Close();
                System.IO.File.Move(currName, renameName);
                System.IO.File.Move(serverFileName, currName);
                Process.Start(currName);
            }
            catch (Exception ex)
            {
                // On any failure, the message is shown and the download page is opened through
                // explorer.exe.
                System.Windows.MessageBox.Show(ex.Message);
                System.Diagnostics.Process.Start("explorer.exe", "http://www.ttsapp.example/wzzyy/downloads");
            }



        }
        #region 获取浏览器路径
        /// <summary>
        /// Reads the default open command of the http protocol from HKEY_CLASSES_ROOT and splits it
        /// on double quotes, returning element 1, the text between the first pair of quotes. For
        /// example, "\"C:\\B\\b.exe\" \"%1\"" gives C:\B\b.exe. The key, its default value and at
        /// least one quoted segment must exist.
        /// </summary>
        public static string GetIERunString()
        {
            string path = string.Empty;
            RegistryKey protocol = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command");
            object protocolValue = protocol.GetValue("");
            string protocolStr = protocolValue.ToString();
            string[] protocolArry = protocolStr.Split('"');
            path = protocolArry[1];
            return path;
        }
        #endregion
        private void CloseshowUpgradePopup(object sender, MouseButtonEventArgs e)
        {
            // Also closes the settings popup and the dimming cover along with the optional update
            // popup.
            this.showSetPopup.IsOpen = false;
            this.showUpgradePopup.Visibility = Visibility.Collapsed;
            this.showCover.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region 合成loading显示
        private void CloseSynthLoading(object sender, MouseButtonEventArgs e)
        {
            // Only hides the synthesis overlay and tells the user that saving continues in the
            // background; no work is stopped here.
            Growl.Info("作品后台保存中...");
            this.synthLoading.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region 打开官网
        private void ClickWeb(object sender, MouseButtonEventArgs e)
        {
            // Hands the site address to explorer.exe, which opens it.
            System.Diagnostics.Process.Start("explorer.exe", "http://www.ttsapp.example");
        }
        #endregion
    }
}
