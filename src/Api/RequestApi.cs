using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using 文字转语音.Common;

namespace 文字转语音.Api
{
    /// <summary>
    /// The service's calls. Each posts Param.requestParam(its name, param) as JSON to
    /// APP.BaseUrl_mainData and gives the reply's JSON object, or null when the call fails.
    /// </summary>
    public class RequestApi
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        public static Task<JObject> GrayControl(JObject param) => Post(nameof(GrayControl), param);
        public static Task<JObject> getAnchorType(JObject param) => Post(nameof(getAnchorType), param);
        public static Task<JObject> getAnchorDatas(JObject param) => Post(nameof(getAnchorDatas), param);
        public static Task<JObject> queryOnlineMusicList(JObject param) => Post(nameof(queryOnlineMusicList), param);
        public static Task<JObject> Synth(JObject param) => Post(nameof(Synth), param);
        public static Task<JObject> GenerateMp4(JObject param) => Post(nameof(GenerateMp4), param);
        public static Task<JObject> uploadFileToOss(JObject param) => Post(nameof(uploadFileToOss), param);
        public static Task<JObject> managerUserWorks(JObject param) => Post(nameof(managerUserWorks), param);
        public static Task<JObject> getUserWorks(JObject param) => Post(nameof(getUserWorks), param);
        public static Task<JObject> getBills(JObject param) => Post(nameof(getBills), param);
        public static Task<JObject> SendInvoice(JObject param) => Post(nameof(SendInvoice), param);
        public static Task<JObject> getPaymentInfo(JObject param) => Post(nameof(getPaymentInfo), param);
        public static Task<JObject> sendAuthCode(JObject param) => Post(nameof(sendAuthCode), param);
        public static Task<JObject> thirdPartyLogin(JObject param) => Post(nameof(thirdPartyLogin), param);
        public static Task<JObject> SmallTools(JObject param) => Post(nameof(SmallTools), param);
        public static Task<JObject> Md5modify(JObject param) => Post(nameof(Md5modify), param);
        public static Task<JObject> VideoParse(JObject param) => Post(nameof(VideoParse), param);

        private static async Task<JObject> Post(string cmd, JObject param)
        {
            try
            {
                var body = new StringContent(Param.requestParam(cmd, param).ToString(), Encoding.UTF8, "application/json");
                using var reply = await http.PostAsync(APP.BaseUrl_mainData, body);
                return reply.IsSuccessStatusCode ? JObject.Parse(await reply.Content.ReadAsStringAsync()) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
