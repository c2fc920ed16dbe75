using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;
using 文字转语音.Api;
using 文字转语音.Views;

namespace 文字转语音.Utils
{
    public class Login
    {
        /// <summary>
        /// After sign-in: stores the user's id and membership, refreshes the main window and hides
        /// the loading mask LoginView showed.
        /// </summary>
        public static async void GetUserInfo()
        {
            var mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            SaveVipInfo(await RequestApi.getPaymentInfo(null));
            mainWindow.changeLoginStatus();
            mainWindow._loading.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Stores a getPaymentInfo reply the way UserInfoView.FlushVipInfo does; only status "0"
        /// is stored.
        /// </summary>
        public static void SaveVipInfo(JObject result)
        {
            if (result == null || result["status"]?.ToString() != "0")
            {
                return;
            }
            foreach (var key in new[] { "userid", "vipendtime", "vipStatus", "svipendtime", "isinsvip", "viptextnum", "freetextnum", "viptextsize" })
            {
                UserInfo.UpdateSettingString(key, result[key].ToString());
            }
        }
    }
}
