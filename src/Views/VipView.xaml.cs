using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Models;
using 文字转语音.Utils;

namespace 文字转语音.Views
{
    /// <summary>
    /// 会员开通：VIP 与 SVIP 套餐，选中后显示支付二维码
    /// </summary>
    public partial class VipView : UserControl
    {
        /// <summary>
        /// 返回数据
        /// </summary>
        public delegate void CloseLVip(string value);
        public CloseLVip closeVip;

        private readonly List<VipInfoModel> vipOffers = new List<VipInfoModel>
        {
            new VipInfoModel(1, "VIP月卡", APP.WinKeyPreFix + "_vip_month", "39", "29", "1", "每次5000字", "1", false),
            new VipInfoModel(2, "VIP季卡", APP.WinKeyPreFix + "_vip_quarter", "99", "69", "3", "每次5000字", "1", false),
            new VipInfoModel(3, "VIP年卡", APP.WinKeyPreFix + "_vip_year", "299", "199", "12", "每次5000字", "1", false),
        };

        private readonly List<VipInfoModel> svipOffers = new List<VipInfoModel>
        {
            new VipInfoModel(1, "SVIP月卡", APP.WinKeyPreFix + "_svip_month", "69", "49", "1", "每次10000字", "2", false),
            new VipInfoModel(2, "SVIP季卡", APP.WinKeyPreFix + "_svip_quarter", "169", "129", "3", "每次10000字", "2", false),
            new VipInfoModel(3, "SVIP年卡", APP.WinKeyPreFix + "_svip_year", "499", "369", "12", "每次10000字", "2", false),
        };

        public VipView()
        {
            InitializeComponent();
            ClickVip(null, null);
        }

        public void LoadUserInfo()
        {
            userName.Text = UserInfo.GetSettingString("userName").Length > 0 ? UserInfo.GetSettingString("userName") : "用户" + UserInfo.GetSettingString("userid");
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
        }

        public void ClickSvip(object sender, RoutedEventArgs e)
        {
            svipTab.IsChecked = true;
            offers.ItemsSource = svipOffers;
            payPanel.Visibility = Visibility.Collapsed;
        }

        private void ClickVip(object sender, RoutedEventArgs e)
        {
            vipTab.IsChecked = true;
            offers.ItemsSource = vipOffers;
            payPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示该套餐的支付二维码
        /// </summary>
        private void ChooseOffer(object sender, MouseButtonEventArgs e)
        {
            VipInfoModel offer = (VipInfoModel)((FrameworkElement)sender).DataContext;
            payQr.Source = CreateEr.Create(APP.BaseUrl_data + "/pay?productId=" + offer.productId + "&userid=" + APP.UserId);
            payText.Text = "微信扫码支付 ¥" + offer.promotionPrice;
            payPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 支付完成：重新读取会员信息
        /// </summary>
        private async void ClickPaid(object sender, RoutedEventArgs e)
        {
            Login.SaveVipInfo(await RequestApi.getPaymentInfo(null));
            LoadUserInfo();
        }

        private void ClickClose(object sender, RoutedEventArgs e)
        {
            closeVip("");
        }
    }
}
