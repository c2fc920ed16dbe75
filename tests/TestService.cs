using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TtsService;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Utils;

namespace Tests
{
    /// <summary>
    /// The service stand-in, started once on a free loopback port, with the program's addresses
    /// pointed at it; and what the tests measure media with.
    /// </summary>
    public static class TestService
    {
        public static readonly HttpClient Http = new HttpClient();

        private static readonly Lazy<Service> service = new Lazy<Service>(() =>
        {
            // Listening on port 0 lets the system pick a free port, which is then released for the
            // service to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var started = new Service(port);
            // The Lazy has no other owner, so the service is disposed when the process exits.
            AppDomain.CurrentDomain.ProcessExit += delegate { started.Dispose(); };
            APP.BaseUrl_mainData = started.BaseUrl;
            UserInfo.UpdateSettingString("OssUploadUrl", started.StorageUrl);
            return started;
        });

        public static Service Service => service.Value;

        /// <summary>Asks for a code as LoginView does and reads it where a person does: the SMS line on the console.</summary>
        public static async Task<string> AuthCode(string telephone)
        {
            _ = Service;
            var console = Console.Out;
            var sms = new StringWriter();
            // The SMS line is written to the console in this process, so output is captured during
            // the request; finally restores the console even if the request throws.
            Console.SetOut(sms);
            try
            {
                await RequestApi.sendAuthCode(new JObject { { "telephone", telephone } });
            }
            finally
            {
                Console.SetOut(console);
            }
            // With no matching line, Groups[1].Value is "", so the code returned is empty.
            return Regex.Match(sms.ToString(), "SMS to " + telephone + ": (\\d+)").Groups[1].Value;
        }

        /// <summary>Signs in as LoginView does and makes that user the caller.</summary>
        public static async Task<string> SignIn(string telephone)
        {
            string code = await AuthCode(telephone);
            var login = await RequestApi.thirdPartyLogin(new JObject { { "telephone", telephone }, { "authtype", "SMS" }, { "authcode", code } });
            APP.UserId = login["userid"].ToString();
            return APP.UserId;
        }

        public static async Task<JObject> Speak(string text, string bgMusic = "", JObject advance = null)
        {
            _ = Service;
            return await RequestApi.Synth(new JObject
            {
                { "text", text }, { "anchor", "tx_101018" }, { "gender", "1" }, { "speed", 0 }, { "bgMusic", bgMusic },
                { "advance", advance ?? new JObject() }, { "isEmotion", 0 }, { "degree", "" }, { "style", "" }
            });
        }

        public static async Task<string> Download(string url)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(new Uri(url).AbsolutePath));
            await File.WriteAllBytesAsync(path, await Http.GetByteArrayAsync(url));
            return path;
        }

        /// <summary>ffprobe's value of one entry, e.g. "format=duration" or "stream=channels".</summary>
        public static async Task<string> Probe(string url, string entry)
        {
            // a:0 limits stream entries to the first audio stream, and csv=p=0 prints the bare
            // value, e.g. "12.345000".
            return Media.Run("ffprobe", "-v", "error", "-select_streams", "a:0", "-show_entries", entry, "-of", "csv=p=0", await Download(url)).Trim();
        }

        /// <summary>
        /// InvariantCulture keeps the dot a decimal point whatever the machine's locale.
        /// </summary>
        public static async Task<double> Seconds(string url) => double.Parse(await Probe(url, "format=duration"), System.Globalization.CultureInfo.InvariantCulture);
    }
}
