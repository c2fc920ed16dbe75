/*
 * This control shows the signed-in user's profile, bill history, invoice request forms and an
 * about panel, and switches between them with four radio-button handlers that each show one panel
 * and collapse the rest. Profile text comes from stored settings read through
 * UserInfo.GetSettingString. Bills come from RequestApi.getBills and are kept in
 * recordsOfConsumptionList, and the invoice handlers take the last entry of that list when they
 * submit. FlushVipInfo waits through a countdown, writes fresh membership fields into the
 * settings, then redraws them with initUserInfo. The constructor loads bills and opens the profile
 * panel but does not call initUserInfo itself.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Models;
using 文字转语音.Utils;
using 文字转语音.Views;
using HcGrowl = HandyControl.Controls.Growl;

namespace 文字转语音.UserComponent
{
    // =============== 用户信息视图 ===============
    public partial class UserInfoView : UserControl
    {
        /// <summary>
        /// The first open MainWindow is looked up once, when this field initializer runs. If none
        /// is open then, the field stays null, and the close and logout handlers below rely on it
        /// being set.
        /// </summary>
        private MainWindow? _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Holds the bills as typed models for the invoice handlers, while the history list on
        /// screen is bound to the raw JArray.
        /// </summary>
        private List<RecordsOfConsumptionModle> recordsOfConsumptionList = new();

        public UserInfoView()
        {
            this.InitializeComponent();
            // The method is async void, so the constructor returns before the bills arrive. Until
            // the request finishes, this list is empty and both invoice handlers refuse to submit.
            initRecordsOfConsumption();
            // Passing nulls is fine because the handler ignores both arguments. It checks the
            // first menu item and shows only the profile panel.
            RadioButton1_Checked(null, null);
        }

        public void initUserInfo()
        {
            // 设置图像
            if (UserInfo.GetSettingString("userImage").Length > 0)
            {
                // The stored string is parsed as an absolute URI, and a relative value makes the
                // Uri constructor throw.
                userImage.ImageSource = new BitmapImage(new Uri(UserInfo.GetSettingString("userImage")));
            }

            // The display name falls back from user name to telephone to "用户" plus the id. For
            // example, with no name or phone and id 1024, the name shows as "用户1024".
            if (UserInfo.GetSettingString("userName").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("userName");
            }
            else if (UserInfo.GetSettingString("telephone").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("telephone");
            }
            else
            {
                userName.Text = "用户" + UserInfo.GetSettingString("userid");
            }

            if (UserInfo.GetSettingString("userid").Length > 0)
            {
                userId.Text = UserInfo.GetSettingString("userid");
            }

            // Super-VIP status is checked before ordinary VIP, and only the exact string "1"
            // counts for either.
            if (UserInfo.GetSettingString("isinsvip") == "1")
            {
                vipInfo.Text = "超级会员：" + UserInfo.GetSettingString("svipendtime");
            }
            else if (UserInfo.GetSettingString("vipStatus") == "1")
            {
                vipInfo.Text = "普通会员：" + UserInfo.GetSettingString("vipendtime");
            }
            else
            {
                vipInfo.Text = "您还不是VIP会员，充值会员享特权";
            }

            // 关于我们的版本号
            currentVersion.Text = APP.CurrentVersion;
        }

        // 用户消费记录
        public async void initRecordsOfConsumption()
        {
            var result = await RequestApi.getBills(null);
            // The list is cleared before it is refilled, so repeated loads such as each switch to
            // the history tab don't pile up duplicate bills.
            recordsOfConsumptionList.Clear();
            // A missing "history" key gives an empty list here instead of null.
            recordsOfConsumptionList.AddRange(result["history"]?.ToObject<List<RecordsOfConsumptionModle>>() ?? new());
            // Unlike the line above, this cast expects "history" to be present and to be an array.
            recordsOfConsumption.ItemsSource = (JArray)result["history"]!;
        }

        // =============== 菜单选择事件 ===============
        // 用户信息
        public void RadioButton1_Checked(object? sender, RoutedEventArgs? e)
        {
            userInfoMenu1.IsChecked = true;
            this.visibilityMyInfo.Visibility = Visibility.Visible;
            this.visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            this.visibilityInvoice.Visibility = Visibility.Collapsed;
            this.visibilityAboutUs.Visibility = Visibility.Collapsed;
        }

        // 消费记录
        public void RadioButton2_Checked(object? sender, RoutedEventArgs? e)
        {
            userInfoMenu2.IsChecked = true;
            this.visibilityMyInfo.Visibility = Visibility.Collapsed;
            this.visibilityRecordsOfConsumption.Visibility = Visibility.Visible;
            this.visibilityInvoice.Visibility = Visibility.Collapsed;
            this.visibilityAboutUs.Visibility = Visibility.Collapsed;
            // Bills are fetched again on every visit to this tab, so the invoice handlers see the
            // latest fetch.
            initRecordsOfConsumption();
        }

        // 开发票
        private void RadioButton3_Checked(object? sender, RoutedEventArgs? e)
        {
            userInfoMenu3.IsChecked = true;
            this.visibilityMyInfo.Visibility = Visibility.Collapsed;
            this.visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            this.visibilityInvoice.Visibility = Visibility.Visible;
            this.visibilityAboutUs.Visibility = Visibility.Collapsed;
        }


        // 关于我们
        public void RadioButton4_Checked(object? sender, RoutedEventArgs? e)
        {
            userInfoMenu4.IsChecked = true;
            this.visibilityMyInfo.Visibility = Visibility.Collapsed;
            this.visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            this.visibilityInvoice.Visibility = Visibility.Collapsed;
            this.visibilityAboutUs.Visibility = Visibility.Visible;
        }

        // 关闭用户中心
        private void CloseShowUserInfoPopup(object? sender, RoutedEventArgs? e)
        {
            // Closing is handed to the main window captured at construction.
            _mainWindow!.CloseShowUserinfo();
        }


        // 登出
        private void LoginOut(object? sender, RoutedEventArgs? e)
        {
            // Logout is handed to the same main window, passing nulls for its event arguments.
            _mainWindow!.LoginOut(null, null);
        }


        // 发票选择
        private void SelectedCompanyInvoice(object? sender, RoutedEventArgs? e)
        {
            // Shows the company form and its submit button and hides the personal ones, so only
            // one invoice type is on screen at a time.
            this.companyInvoice.Visibility = Visibility.Visible;
            this.companyInvoiceButton.Visibility = Visibility.Visible;
            this.personInvoice.Visibility = Visibility.Collapsed;
            this.personInvoiceButton.Visibility = Visibility.Collapsed;
            this.companyInvoiceButton.Visibility = Visibility.Visible;
            this.personInvoiceButton.Visibility = Visibility.Collapsed;
        }

        // 发票选择
        private void SelectedPersonInvoice(object? sender, RoutedEventArgs? e)
        {
            // Mirror of the company case: the personal form and button are shown and the company
            // ones hidden.
            this.companyInvoice.Visibility = Visibility.Collapsed;
            this.companyInvoiceButton.Visibility = Visibility.Collapsed;
            this.personInvoice.Visibility = Visibility.Visible;
            this.personInvoiceButton.Visibility = Visibility.Visible;
            this.companyInvoiceButton.Visibility = Visibility.Collapsed;
            this.personInvoiceButton.Visibility = Visibility.Visible;
        }

        // 提交企业信息开发票
        private void CompanyInvoiceButton(object? sender, RoutedEventArgs? e)
        {
            // Every field must hold some non-whitespace text. This runs before the phone check, so
            // an empty form is reported as incomplete rather than as a bad number.
            if ((companyName.Text.Trim().Length < 1) || (companyNumber.Text.Trim().Length < 1) || (companyEmail.Text.Trim().Length < 1) || (componyPhoneNumber.Text.Trim().Length < 1))
            {
                HcGrowl.Error("请将信息填写完整！", "");
                return;
            }

            // Only the trimmed length is tested, and at least 10 characters pass whatever they
            // contain.
            if (componyPhoneNumber.Text.Trim().Length < 10)
            {
                HcGrowl.Error("请输入正确的手机号！", "");
                return;
            }

            // The fields are sent as typed, untrimmed, even though validation trimmed them.
            JObject param = new()
            {
                { "title", companyName.Text },
                { "code", companyNumber.Text },
                { "email", companyEmail.Text },
                { "phone", componyPhoneNumber.Text },
                { "type", "2" },
                { "appname", "winp" }
            };

            // With no bills loaded, whether none exist or the fetch has not finished, there is
            // nothing to invoice.
            if (recordsOfConsumptionList.Count == 0)
            {
                HcGrowl.Info("未消费，无法开票！", "");
                return;
            }
            // Only the last bill in fetched order is invoiced, using its trade number and its fee.
            param.Add("bills", recordsOfConsumptionList.Last().tradeno);
            param.Add("fee", recordsOfConsumptionList.Last().fee);

            Invoice(param);
        }

        // 提交个人信息开发票
        private void PersonInvoiceButton(object? sender, RoutedEventArgs? e)
        {
            // Same completeness rule as the company form, applied to the personal fields.
            if ((personName.Text.Trim().Length < 1) || (personNumber.Text.Trim().Length < 1) || (personEmail.Text.Trim().Length < 1) || (personPhoneNumber.Text.Trim().Length < 1))
            {
                HcGrowl.Error("请将信息填写完整！", "");
                return;
            }

            // The same 10-character minimum applies to the personal phone number.
            if (personPhoneNumber.Text.Trim().Length < 10)
            {
                HcGrowl.Error("请输入正确的手机号！", "");
                return;
            }

            JObject param = new()
            {
                { "title", personName.Text },
                { "code", personNumber.Text },
                { "email", personEmail.Text },
                { "phone", personPhoneNumber.Text },
                { "type", "2" },
                { "appname", "winp" }
            };

            // Same empty-bill guard as the company path.
            if (recordsOfConsumptionList.Count == 0)
            {
                HcGrowl.Info("未消费过，无法开票！", "");
                return;
            }

            // As in the company path, only the last fetched bill is attached.
            param.Add("bills", recordsOfConsumptionList.Last().tradeno);
            param.Add("fee", recordsOfConsumptionList.Last().fee);

            Invoice(param);
        }

        // 发送开发票请求
        private async void Invoice(JObject param)
        {
            // The notice appears before the await, so the user gets feedback while the request is
            // pending.
            HcGrowl.Info("处理中，请稍后...", "");
            var result = await RequestApi.SendInvoice(param);
            // Only an "info" value of exactly "success" counts as success. Any other value shows
            // the failure message.
            if (result["info"]!.ToString() == "success")
            {
                HcGrowl.Success("发票创建成功，工作人员会在七个工作日内为您处理，请注意邮箱查收！", "");
            }
            else
            {
                HcGrowl.Error("发票创建失败，请联系客服！", "");
            }
        }

        // 复制用户id
        private void copyUserId(object? sender, MouseButtonEventArgs e)
        {
            // Copies the id text shown on screen, which initUserInfo fills from settings.
            Clipboard.SetDataObject(userId.Text);
        }
        // 刷新用户VIP信息
        private async void FlushVipInfo(object? sender, MouseButtonEventArgs e)
        {
            // The loop counts i from 4 down to 0, showing "4s" through "0s" one second apart, so
            // about five seconds pass before the request.
            int seconds = 5;

            for (int i = seconds - 1; i >= 0; i--)
            {
                flushVip.Text = i.ToString() + "s";
                // Awaiting the delay keeps the UI thread free while the label counts down.
                await Task.Delay(TimeSpan.FromSeconds(1)); // 使用 await Task.Delay() 实现非阻塞的等待
            }
            flushVip.Text = "刷新会员";
            var result = await RequestApi.getPaymentInfo(null);

            // Settings are overwritten only when status is "0", and each listed key is then
            // expected in the response.
            if (result["status"]!.ToString().Equals("0"))
            {
                UserInfo.UpdateSettingString("userid", result["userid"]!.ToString());
                UserInfo.UpdateSettingString("vipendtime", result["vipendtime"]!.ToString());
                UserInfo.UpdateSettingString("vipStatus", result["vipStatus"]!.ToString());
                UserInfo.UpdateSettingString("svipendtime", result["svipendtime"]!.ToString());
                UserInfo.UpdateSettingString("isinsvip", result["isinsvip"]!.ToString());
                UserInfo.UpdateSettingString("viptextnum", result["viptextnum"]!.ToString());
                UserInfo.UpdateSettingString("freetextnum", result["freetextnum"]!.ToString());
                UserInfo.UpdateSettingString("viptextsize", result["viptextsize"]!.ToString());
            }

            // This runs whether or not the refresh succeeded, redrawing the profile from whatever
            // settings are now stored.
            initUserInfo();
        }
    }
}
