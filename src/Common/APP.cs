using 文字转语音.Api;
using 文字转语音.Models;
using 文字转语音.Utils;
using System;
using System.Windows;

namespace 文字转语音.Common
{
    /// <summary>
    /// app基本信息
    /// </summary>
    public class APP
    {
        /// <summary>
        /// 程序名称
        /// </summary>
        public const string AppName = "文字转语音";

        /// <summary>
        /// 当前版本号, 使用适合人类阅读的方式表示, 例如: 2.1.1
        /// </summary>  
        public const string CurrentVersion = "1.1.0";
        /// <summary>
        /// appid
        /// </summary>
        public const string AppId = "YOUR_APP_ID";

        /// <summary>
        /// Starts empty.
        /// </summary>
        public static string TxRecordKey = string.Empty;

        /// <summary>
        /// 记录id
        /// </summary>
        public static string TxRecordID = string.Empty;
        /// <summary>
        /// 机器码
        /// </summary>
        public static string MachineId = UserInfo.GetSettingString("machineId");

        /// <summary>
        /// These static fields copy settings once, when APP is first used. Later setting changes do
        /// not reach them unless the fields are reassigned.
        /// </summary>
        public static string DifferentMarket = UserInfo.GetSettingString("DifferentMarket");

        /// <summary>
        /// Param sends the literal "win" as df, not this value.
        /// </summary>
        public static string Df = "wintts";

        /// <summary>
        /// 用户ID
        /// </summary> 
        public static string UserId = UserInfo.GetSettingString("userid");

        /// <summary>
        /// 用户名
        /// </summary>
        public static string UserName = UserInfo.GetSettingString("userName");

        /// <summary>
        /// 用户头像
        /// </summary>
        public static string UserImage = UserInfo.GetSettingString("userImage");

        /// <summary>
        /// sid
        /// </summary>
        public static string SId = UserInfo.GetSettingString("sid");

        /// <summary>
        /// 用户手机号
        /// </summary>
        public static string Telephone = UserInfo.GetSettingString("telephone");

        /// <summary> 
        /// Vip状态 1为开通 0为未开通
        /// </summary>
        public static string VipStatus = UserInfo.GetSettingString("vipStatus");

        /// <summary>
        /// 超级Vip状态 1为开通 0为未开通
        /// </summary>
        public static string SvipStatus = UserInfo.GetSettingString("isinsvip");

        /// <summary>
        /// Vip有效期
        /// </summary>
        public static string VipEndTime = UserInfo.GetSettingString("vipendtime");

        /// <summary>
        /// Svip有效期
        /// </summary>
        public static string SvipEndTime = UserInfo.GetSettingString("svipendtime");

        public const string WinKeyPreFix = "winp";

        /// <summary>
        /// Separate from CurrentVersion and from the "version" 1 that Param sends.
        /// </summary>
        public static string Version = "4.0";
        /// <summary>
        /// Milliseconds since the Unix epoch, fixed when APP is first used and never refreshed. It
        /// is on the order of 1.7e12, unlike Param's timestamp in seconds.
        /// </summary>
        public static string TimeStamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();

        /// <summary>
        /// 请求链接
        /// </summary>
        public static string BaseUrl_data = UserInfo.GetSettingString("BaseUrl_data") is { Length: > 0 } url ? url : "http://wibiz.tts-service.example";

        /// <summary>
        /// 数据请求链接
        /// </summary>
        public static string BaseUrl_mainData = UserInfo.GetSettingString("BaseUrl_mainData") is { Length: > 0 } url ? url : "http://windows.tts-service.example";

    }
}
