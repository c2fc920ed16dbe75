using System.IO;
using System.Net.Http;

namespace 文字转语音.Utils
{
    public class AliyunOssUtil
    {
        private static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Stores the local file under objectKey with an HTTP PUT and returns its address. The
        /// setting "OssUploadUrl", when set, takes the place of the storage address.
        /// </summary>
        public static string upload(string objectKey, string localPath)
        {
            string baseUrl = UserInfo.GetSettingString("OssUploadUrl");
            if (baseUrl.Length == 0)
            {
                baseUrl = "https://voicestudio-oss.example.com";
            }
            string url = baseUrl + "/" + objectKey;
            using (var file = File.OpenRead(localPath))
            {
                http.Send(new HttpRequestMessage(HttpMethod.Put, url) { Content = new StreamContent(file) }).EnsureSuccessStatusCode();
            }
            return url;
        }
    }
}
