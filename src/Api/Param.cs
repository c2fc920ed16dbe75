/*
 * Builds the JSON envelope sent with each API command: the "cmd" name, a "base" object of device,
 * session and client fields, and the caller's "param". The machineId and sid are fetched through
 * UserInfo.GetSettingString on each call, while the user id comes from the static APP.UserId.
 */
using 文字转语音.Utils;
using 文字转语音.Common;
using Newtonsoft.Json.Linq;
using System;

namespace 文字转语音.Api
{
    public class Param
    {
        public static JObject requestParam(string cmd, JObject param)
        {
            JObject json = new JObject();
            json.Add("ap", "wifi");
            json.Add("appid", APP.AppId);//appid
            json.Add("d", UserInfo.GetSettingString("machineId"));
            json.Add("deviceid", UserInfo.GetSettingString("machineId"));
            json.Add("lg", "zh_hans");
            json.Add("df", "win");
            json.Add("osid", "win");//设备系统
            json.Add("sid", UserInfo.GetSettingString("sid"));
            json.Add("apiVersion", "3");
            json.Add("ua", "HUAWEI|PAR-AL00|PAR-AL00|8.1.0|1080*2218");
            json.Add("userid", APP.UserId);
            json.Add("sha1", "YOUR_SHA1");
            json.Add("sign", "YOUR_SIGN");
            json.Add("version", 1);
            // Unix time in whole seconds, UTC; Convert.ToInt64 rounds the fraction, so 90.6 s
            // gives 91.
            json.Add("timestamp", Convert.ToInt64((DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds));
            json.Add("viptype", "");

            return new JObject
            {
                { "cmd", cmd },
                { "base", json },
                { "param", param }
            };
        }
    }
}
