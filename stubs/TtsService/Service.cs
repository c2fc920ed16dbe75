// Stand-in for the online text-to-speech service that the program talks to (not available here).
// One POST address answers every RequestApi call by its "cmd"; files it makes, and files put to
// it, are served under StorageUrl. State lives in memory and files in a temp folder. Billing
// always answers unpaid: only a test's own in-process call (MarkPaid, AddBill) changes that.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace TtsService
{
    public class Service : IDisposable
    {
        private class User
        {
            public string Id, Telephone, Sid;
            public bool Vip, Svip;
            public readonly List<JObject> Bills = new List<JObject>();
            public readonly List<JObject> Works = new List<JObject>();
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TtsService-" + Guid.NewGuid().ToString("N"));
        private readonly object gate = new object();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, string> authCodes = new Dictionary<string, string>();
        /// <summary>What was said in a file, by the SHA-256 of its bytes.</summary>
        private readonly Dictionary<string, string> transcripts = new Dictionary<string, string>();
        private readonly Random random = new Random();
        /// <summary>The calls that act for the signed-in user.</summary>
        private static readonly string[] UserCalls = { "getPaymentInfo", "getBills", "SendInvoice", "managerUserWorks", "getUserWorks" };
        private int lastId;

        public string BaseUrl { get; }

        /// <summary>Files are served at StorageUrl/key. The "com" before the key is where the
        /// client cuts lyric addresses, as it does real storage addresses.</summary>
        public string StorageUrl => BaseUrl + "/oss.com";

        /// <summary>GrayControl's "version|forced".</summary>
        public string VersionCode { get; set; } = "1.1.0|0";

        public Service(int port)
        {
            BaseUrl = "http://localhost:" + port;
            Directory.CreateDirectory(folder);
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(folder, true);
        }

        /// <summary>Billing's part, for tests only: the user's membership is paid.</summary>
        public void MarkPaid(string userid, bool svip)
        {
            lock (gate)
            {
                users[userid].Vip = true;
                users[userid].Svip |= svip;
            }
        }

        /// <summary>Billing's part, for tests only: a bill of the user's.</summary>
        public void AddBill(string userid, string tradeno, string fee, string description)
        {
            lock (gate)
            {
                users[userid].Bills.Add(new JObject
                {
                    ["description"] = description, ["time"] = Now(), ["userid"] = userid, ["fee"] = fee, ["tradeno"] = tradeno, ["type"] = "1"
                });
            }
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                string key = path.StartsWith("/oss.com/") ? path.Substring("/oss.com/".Length) : null;
                if (context.Request.HttpMethod == "POST")
                {
                    var body = JObject.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    Send(response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(Call(body["cmd"].ToString(), body["base"] as JObject ?? new JObject(), body["param"] as JObject ?? new JObject()).ToString()));
                }
                else if (context.Request.HttpMethod == "PUT" && key != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
                    using (var file = File.Create(PathOf(key)))
                    {
                        context.Request.InputStream.CopyTo(file);
                    }
                    Send(response, 200, "text/plain", new byte[0]);
                }
                else if (path == "/pay")
                {
                    Send(response, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body><p>订单未支付</p></body></html>"));
                }
                else if (key != null && key.EndsWith(".txt") && Ensure(key.Substring(0, key.Length - 4)) is string audio && TranscriptOf(audio) is string said)
                {
                    Send(response, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(said));
                }
                else if (key != null && Ensure(key) is string file)
                {
                    Send(response, 200, "application/octet-stream", File.ReadAllBytes(file));
                }
                else
                {
                    Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
            }
            catch (Exception ex)
            {
                Send(response, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        private static void Send(HttpListenerResponse response, int status, string type, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body);
            response.Close();
        }

        private JObject Call(string cmd, JObject caller, JObject param)
        {
            string userid = caller["userid"]?.ToString() ?? "";
            lock (gate)
            {
                if (UserCalls.Contains(cmd) && !users.ContainsKey(userid))
                {
                    return new JObject { ["status"] = "1", ["descinfo"] = "请先登录" };
                }
            }
            switch (cmd)
            {
                case "sendAuthCode":
                    lock (gate)
                    {
                        string code = random.Next(100000, 1000000).ToString();
                        authCodes[param["telephone"].ToString()] = code;
                        // The stand-in is the SMS gateway too: the person reads the code here. The
                        // reply doesn't carry it; thirdPartyLogin checks it.
                        Console.WriteLine("SMS to " + param["telephone"] + ": " + code);
                        return new JObject { ["status"] = "0" };
                    }
                case "thirdPartyLogin":
                    return Login(param["telephone"]?.ToString() ?? "", param["authcode"]?.ToString());
                case "getPaymentInfo":
                    return Payment(userid);
                case "getBills":
                    lock (gate)
                    {
                        return new JObject { ["status"] = "0", ["history"] = new JArray(UserOf(userid).Bills) };
                    }
                case "SendInvoice":
                    lock (gate)
                    {
                        bool billed = UserOf(userid).Bills.Any(bill => bill["tradeno"].ToString() == param["bills"]?.ToString());
                        return new JObject { ["info"] = billed ? "success" : "fail" };
                    }
                case "GrayControl":
                    return new JObject { ["status"] = "0", ["TxRecordKey"] = "stand-in-key", ["TxRecordID"] = "stand-in-id", ["newversioncode"] = VersionCode };
                case "getAnchorType":
                    return new JObject { ["status"] = "0", ["items"] = new JArray(Catalog.AnchorTypes.Select(name => new JObject { ["name"] = name })) };
                case "getAnchorDatas":
                    return new JObject { ["status"] = "0", ["anchors"] = new JArray(Catalog.Anchors.Select(AnchorJson)) };
                case "queryOnlineMusicList":
                    return new JObject
                    {
                        ["status"] = "0",
                        ["items"] = new JArray(Catalog.MusicTypes.Select((type, index) => new JObject
                        {
                            ["name"] = type,
                            ["item"] = new JArray(Catalog.TrackIds(index + 1).Select(id => new JObject { ["id"] = id.ToString(), ["name"] = type + " " + id % 100, ["url"] = StorageUrl + "/music/" + id + ".mp3" }))
                        }))
                    };
                case "Synth":
                    return Synth(param);
                case "SmallTools":
                    return new JObject { ["status"] = "0", ["mp3Url"] = SmallTools(param) };
                case "Md5modify":
                    {
                        string source = FileOf(param["reqUrl"].ToString());
                        string key = NewKey("tools", Path.GetExtension(source));
                        Media.Ffmpeg("-i", source, "-map", "0", "-c", "copy", "-metadata", "comment=" + Guid.NewGuid().ToString("N"), PathOf(key));
                        return new JObject { ["status"] = "0", ["resUrl"] = Made(key, TranscriptOf(source)) };
                    }
                case "GenerateMp4":
                    {
                        string source = FileOf(param["musicUrl"].ToString());
                        string key = NewKey("tools", ".mp4");
                        Media.Ffmpeg("-f", "lavfi", "-i", "color=c=0x2d7bf4:s=640x360:r=2", "-i", source, "-shortest", "-c:v", "libx264", "-preset", "ultrafast", "-pix_fmt", "yuv420p", "-c:a", "aac", PathOf(key));
                        return new JObject { ["status"] = "0", ["mp4Url"] = Made(key, TranscriptOf(source)) };
                    }
                case "VideoParse":
                    {
                        var address = Regex.Match(param["url"]?.ToString() ?? "", @"https?://[^\s""'<>，。]+");
                        if (address.Success && address.Value.StartsWith(StorageUrl + "/") && Ensure(address.Value.Substring(StorageUrl.Length + 1)) != null)
                        {
                            return new JObject { ["code"] = 200, ["data"] = new JObject { ["url"] = address.Value, ["time"] = DateTimeOffset.Now.ToUnixTimeSeconds().ToString() } };
                        }
                        return new JObject { ["code"] = 404, ["msg"] = "video not found" };
                    }
                case "uploadFileToOss":
                    return new JObject
                    {
                        ["status"] = "0",
                        ["ossUrl"] = new JArray(param["files"].Select(url =>
                        {
                            string source = FileOf(url.ToString());
                            string key = NewKey("works", Path.GetExtension(source));
                            File.Copy(source, PathOf(key));
                            return StorageUrl + "/" + key;
                        }))
                    };
                case "managerUserWorks":
                    return ManageWorks(userid, param);
                case "getUserWorks":
                    lock (gate)
                    {
                        return new JObject { ["status"] = "0", ["items"] = new JArray(UserOf(userid).Works.AsEnumerable().Reverse()) };
                    }
                default:
                    throw new ArgumentException("unknown cmd " + cmd);
            }
        }

        private JObject Login(string telephone, string authcode)
        {
            if (telephone.Length == 0)
            {
                return new JObject { ["status"] = "1", ["descinfo"] = "手机号不能为空" };
            }
            lock (gate)
            {
                if (!authCodes.TryGetValue(telephone, out string sent) || sent != authcode)
                {
                    return new JObject { ["status"] = "1", ["descinfo"] = "验证码错误" };
                }
                var user = users.Values.FirstOrDefault(known => known.Telephone == telephone);
                if (user == null)
                {
                    user = new User { Id = (100000 + ++lastId).ToString(), Telephone = telephone };
                    users[user.Id] = user;
                }
                user.Sid = Guid.NewGuid().ToString("N");
                return new JObject { ["status"] = "0", ["userid"] = user.Id, ["sid"] = user.Sid, ["telephone"] = telephone };
            }
        }

        private JObject Payment(string userid)
        {
            lock (gate)
            {
                var user = UserOf(userid);
                string end = DateTime.Now.AddYears(1).ToString("yyyy-MM-dd");
                return new JObject
                {
                    ["status"] = "0", ["userid"] = user.Id,
                    ["vipStatus"] = user.Vip ? "1" : "0", ["vipendtime"] = user.Vip ? end : "",
                    ["isinsvip"] = user.Svip ? "1" : "0", ["svipendtime"] = user.Svip ? end : "",
                    ["viptextnum"] = user.Vip ? "5000" : "0", ["freetextnum"] = "300", ["viptextsize"] = user.Svip ? "10000" : "5000"
                };
            }
        }

        private JObject ManageWorks(string userid, JObject param)
        {
            lock (gate)
            {
                var works = UserOf(userid).Works;
                if (param["type"]?.ToString() == "1")
                {
                    int removed = works.RemoveAll(work => work["id"].ToString() == param["ID"]?.ToString());
                    return new JObject { ["status"] = removed > 0 ? "0" : "1" };
                }
                var work = new JObject { ["id"] = (++lastId).ToString(), ["time"] = Now(), ["anchorVolume"] = "100" };
                foreach (var field in new[] { "title", "url", "lrcUrl", "speed", "text", "anchor", "fee", "afterTextTime", "beforeTextTime", "loopTime", "musicStartTime", "musicEndTime", "musicVolumeRatio", "textInterval", "textVolumeRatio" })
                {
                    work[field] = param[field]?.ToString() ?? "";
                }
                work["musicname"] = param["musicName"]?.ToString() ?? "";
                work["musicurl"] = param["musicUrl"]?.ToString() ?? "";
                work["anchorImgUrl"] = StorageUrl + "/icon/" + work["anchor"] + ".png";
                works.Add(work);
                return new JObject { ["status"] = "0", ["id"] = work["id"] };
            }
        }

        private User UserOf(string userid)
        {
            return users.TryGetValue(userid, out var user) ? user : throw new ArgumentException("unknown user " + userid);
        }

        private JObject AnchorJson(Anchor anchor)
        {
            return new JObject
            {
                ["anchor"] = new JObject
                {
                    ["id"] = anchor.Id, ["name"] = anchor.Name, ["vaild"] = "1", ["url"] = StorageUrl + "/audition/" + anchor.Id + ".mp3",
                    ["desc"] = anchor.Desc, ["country"] = anchor.Lg == "en" ? "US" : anchor.Lg == "ja" ? "JP" : "CN", ["price"] = "0",
                    ["gender"] = anchor.Gender, ["type"] = anchor.Types, ["lg"] = anchor.Lg, ["character"] = anchor.Character,
                    ["icon"] = StorageUrl + "/icon/" + anchor.Id + ".png", ["tag"] = anchor.IsSvip == "1" ? "SVIP" : "", ["issvip"] = anchor.IsSvip
                },
                ["sample"] = new JArray(anchor.Samples.Select(sample => new JObject
                {
                    ["degree"] = "50", ["desc"] = anchor.Name + "的" + sample.Name, ["name"] = sample.Name, ["style"] = sample.Style,
                    ["url"] = StorageUrl + "/sample/" + anchor.Id + "-" + sample.Style + ".mp3"
                }))
            };
        }

        /// <summary>Speech at the asked speed, "[N秒]" as N s of silence, "[字=pin1]" and "[儿]"
        /// read as their character; with bgMusic, the voice over the music as "advance" asks.
        /// The LRC has one timed line a sentence.</summary>
        private JObject Synth(JObject param)
        {
            var anchor = Catalog.Find(param["anchor"]?.ToString()) ?? Catalog.Anchors[0];
            int speed = (int)Number(param["speed"], 0);
            string style = param["isEmotion"]?.ToString() == "1" ? param["style"]?.ToString() : "";
            string text = Regex.Replace(param["text"]?.ToString() ?? "", @"\[(.)=[a-zA-Zü]+\d?\]", "$1").Replace("[儿]", "儿");

            var voice = new MemoryStream();
            var sentences = new List<(double Start, string Text)>();
            foreach (string part in Regex.Split(text, @"(\[\d+(?:\.\d+)?秒\])"))
            {
                var pause = Regex.Match(part, @"^\[(\d+(?:\.\d+)?)秒\]$");
                if (pause.Success)
                {
                    voice.Write(Media.Silence(double.Parse(pause.Groups[1].Value, CultureInfo.InvariantCulture)));
                    continue;
                }
                foreach (Match sentence in Regex.Matches(part, @"[^。！？!?；;\n]+[。！？!?；;]*"))
                {
                    string said = sentence.Value.Trim();
                    if (said.Any(char.IsLetterOrDigit))
                    {
                        sentences.Add((Media.Seconds(voice.Length), said));
                        voice.Write(Media.Speak(said, anchor, speed, style));
                    }
                }
            }
            byte[] speech = voice.ToArray();
            string transcript = string.Join("", sentences.Select(sentence => sentence.Text));

            string wav = PathOf(NewKey("tts", ".wav"));
            string mp3Key = NewKey("tts", ".mp3");
            var lines = new List<(double Start, string Text)>();
            string music = param["bgMusic"]?.ToString() ?? "";
            if (music.Length == 0)
            {
                Media.WriteWav(wav, speech);
                Media.Ffmpeg("-i", wav, "-c:a", "libmp3lame", "-b:a", "64k", PathOf(mp3Key));
                lines.AddRange(sentences);
            }
            else
            {
                var advance = param["advance"] as JObject ?? new JObject();
                string musicFile = FileOf(music);
                double before = Number(advance["beforeTextTime"], 0), after = Number(advance["afterTextTime"], 0), interval = Number(advance["textInterval"], 0);
                int loops = (int)Number(advance["loopTime"], 1);
                double musicSeconds = Media.Duration(musicFile), speechSeconds = Media.Seconds(speech.Length);
                int repeats = loops >= 1 ? loops : Math.Max(1, (int)((musicSeconds - before + interval) / (speechSeconds + interval)));
                double total = loops >= 1 ? before + repeats * speechSeconds + (repeats - 1) * interval + after : Math.Max(musicSeconds, before + speechSeconds);

                var track = new MemoryStream();
                track.Write(Media.Silence(before));
                for (int i = 0; i < repeats; i++)
                {
                    double offset = Media.Seconds(track.Length);
                    lines.AddRange(sentences.Select(sentence => (offset + sentence.Start, sentence.Text)));
                    track.Write(speech);
                    track.Write(Media.Silence(i < repeats - 1 ? interval : 0));
                }
                track.Write(Media.Silence(total - Media.Seconds(track.Length)));
                Media.WriteWav(wav, track.ToArray());
                string textVolume = (Number(advance["textVolumeRatio"], 100) / 100).ToString(CultureInfo.InvariantCulture);
                string musicVolume = (Number(advance["musicVolumeRatio"], 50) / 100).ToString(CultureInfo.InvariantCulture);
                Media.Ffmpeg("-i", wav, "-stream_loop", "-1", "-i", musicFile, "-filter_complex",
                    "[0:a]volume=" + textVolume + "[v];[1:a]volume=" + musicVolume + "[m];[v][m]amix=inputs=2:duration=first:normalize=0",
                    "-t", total.ToString(CultureInfo.InvariantCulture), "-c:a", "libmp3lame", "-b:a", "96k", PathOf(mp3Key));
            }
            File.Delete(wav);

            string lrcKey = NewKey("tts", ".lrc");
            File.WriteAllText(PathOf(lrcKey), string.Concat(lines.Select(line => LrcTime(line.Start) + line.Text + "\n")));
            return new JObject { ["status"] = "0", ["ossMp3Url"] = Made(mp3Key, transcript), ["ossLrcUrl"] = StorageUrl + "/" + lrcKey };
        }

        private string SmallTools(JObject param)
        {
            string source = FileOf(param["mp3url"].ToString());
            string said = TranscriptOf(source);
            string key = NewKey("tools", ".mp3");
            string volume = Number(param["volume"], 1).ToString(CultureInfo.InvariantCulture);
            switch (param["workType"]?.ToString())
            {
                case "1":
                    Media.Ffmpeg("-i", source, "-af", "volume=" + volume, PathOf(key));
                    break;
                case "2":
                    {
                        var args = new List<string> { "-i", source };
                        int channels = (int)Number(param["channels"], 0);
                        if (channels == 1 || channels == 2)
                        {
                            args.AddRange(new[] { "-ac", channels.ToString() });
                        }
                        int asked = (int)Number(param["samplingRate"], 0);
                        if (asked > 0)
                        {
                            int[] rates = { 8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000 };
                            args.AddRange(new[] { "-ar", rates.OrderBy(rate => Math.Abs(rate - asked)).First().ToString() });
                        }
                        if (Number(param["bitRate"], 0) > 0)
                        {
                            args.AddRange(new[] { "-b:a", (int)Number(param["bitRate"], 0) + "k" });
                        }
                        args.Add(PathOf(key));
                        Media.Ffmpeg(args.ToArray());
                        break;
                    }
                case "3":
                    key = NewKey("tools", "." + param["audioType"]);
                    Media.Ffmpeg("-i", source, "-vn", PathOf(key));
                    break;
                case "4":
                    Media.Ffmpeg("-i", source, "-ss", Seconds(param["startTime"]), "-to", Seconds(param["endTime"]), PathOf(key));
                    break;
                case "6":
                    {
                        string music = FileOf(param["bgmurl"].ToString());
                        int delay = (int)Number(param["beforeTextTime"], 0);
                        double length = Number(param["musicSeconds"], 0) > 0 ? Number(param["musicSeconds"], 0) / 1000 : delay / 1000.0 + Media.Duration(source);
                        Media.Ffmpeg("-i", source, "-stream_loop", "-1", "-i", music, "-filter_complex",
                            "[0:a]volume=" + volume + ",adelay=" + delay + ":all=1[v];[1:a]volume=" + Number(param["bgmVolume"], 1).ToString(CultureInfo.InvariantCulture) + "[m];[v][m]amix=inputs=2:duration=longest:normalize=0",
                            "-t", length.ToString(CultureInfo.InvariantCulture), PathOf(key));
                        break;
                    }
                case "7":
                    {
                        string second = FileOf(param["bgmurl"].ToString());
                        Media.Ffmpeg("-i", source, "-i", second, "-filter_complex",
                            "[0:a]aformat=sample_rates=44100:channel_layouts=stereo,apad=pad_dur=" + Number(param["delay"], 0).ToString(CultureInfo.InvariantCulture) +
                            "[a];[1:a]aformat=sample_rates=44100:channel_layouts=stereo[b];[a][b]concat=n=2:v=0:a=1", PathOf(key));
                        said = said == null && TranscriptOf(second) == null ? null : said + TranscriptOf(second);
                        break;
                    }
                case "11":
                    {
                        string keep = Number(param["delayThreshold"], 0.5).ToString(CultureInfo.InvariantCulture);
                        Media.Ffmpeg("-i", source, "-af", "silenceremove=stop_periods=-1:stop_duration=" + keep + ":stop_threshold=-" + Number(param["volumeThreshold"], 30).ToString(CultureInfo.InvariantCulture) + "dB:stop_silence=" + keep, PathOf(key));
                        break;
                    }
                default:
                    throw new ArgumentException("unknown workType " + param["workType"]);
            }
            return Made(key, said);
        }

        /// <summary>The local file behind one of this service's addresses; made now if it is one
        /// made on first request (auditions, samples, music, icons).</summary>
        private string FileOf(string url)
        {
            if (!url.StartsWith(StorageUrl + "/"))
            {
                throw new ArgumentException("not a file of this service: " + url);
            }
            return Ensure(url.Substring(StorageUrl.Length + 1)) ?? throw new FileNotFoundException(url);
        }

        private string Ensure(string key)
        {
            string path = PathOf(key);
            if (File.Exists(path))
            {
                return path;
            }
            var made = Regex.Match(key, @"^(audition|sample|music|icon)/([\w]+?)(?:-(\w+))?\.(mp3|png)$");
            if (!made.Success)
            {
                return null;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temporary = path + "." + Guid.NewGuid().ToString("N") + Path.GetExtension(path);
            string kind = made.Groups[1].Value, name = made.Groups[2].Value;
            if (kind == "music" && int.TryParse(name, out int track))
            {
                Media.Ffmpeg("-f", "lavfi", "-i", "sine=frequency=" + Catalog.TrackFrequency(track) + ":duration=20", "-af", "volume=0.5", temporary);
            }
            else if (kind == "icon")
            {
                Media.Ffmpeg("-f", "lavfi", "-i", "color=c=0x2d7bf4:s=64x64", "-frames:v", "1", temporary);
            }
            else if (Catalog.Find(name) is Anchor anchor)
            {
                string wav = temporary + ".wav";
                Media.WriteWav(wav, Media.Speak(anchor.Desc, anchor, 0, made.Groups[3].Value));
                Media.Ffmpeg("-i", wav, "-c:a", "libmp3lame", "-b:a", "64k", temporary);
                File.Delete(wav);
                Remember(temporary, anchor.Desc);
            }
            else
            {
                return null;
            }
            File.Move(temporary, path, true);
            return path;
        }

        private string PathOf(string key) => Path.Combine(folder, key.Replace('/', Path.DirectorySeparatorChar));

        private string NewKey(string kind, string extension)
        {
            Directory.CreateDirectory(Path.Combine(folder, kind));
            return kind + "/" + Guid.NewGuid().ToString("N") + extension;
        }

        /// <summary>The address of a file just made, keeping what is said in it.</summary>
        private string Made(string key, string transcript)
        {
            if (transcript != null)
            {
                Remember(PathOf(key), transcript);
            }
            return StorageUrl + "/" + key;
        }

        private void Remember(string file, string transcript)
        {
            string hash = Hash(file);
            lock (gate)
            {
                transcripts[hash] = transcript;
            }
        }

        private string TranscriptOf(string file)
        {
            string hash = Hash(file);
            lock (gate)
            {
                return transcripts.TryGetValue(hash, out var said) ? said : null;
            }
        }

        private static string Hash(string file) => Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(file)));

        private static double Number(JToken token, double fallback)
        {
            return double.TryParse(token?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : fallback;
        }

        private static string Seconds(JToken milliseconds) => (Number(milliseconds, 0) / 1000).ToString(CultureInfo.InvariantCulture);

        private static string LrcTime(double seconds)
        {
            long hundredths = (long)Math.Round(seconds * 100);
            return "[" + (hundredths / 6000).ToString("00") + ":" + (hundredths % 6000 / 100).ToString("00") + "." + (hundredths % 100).ToString("00") + "]";
        }

        private static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }
}
