/*
 * End-to-end tests that drive the app's RequestApi calls, WorkSpaceViewModel and OSS upload
 * against the shared TestService, then check the results by downloading the produced audio and
 * inspecting it. Most tests synthesise the Script text through Speak and feed the returned
 * ossMp3Url to later calls, so synthesis has to work before tools, works, link import and upload
 * can pass. Durations and stream details come from the statically imported helpers and from
 * ffmpeg/ffprobe run through Media.Run. Speech is checked with Tencent Cloud ASR in Recognise, and
 * long-running view-model loads are awaited through Until.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TencentCloud.Asr.V20190614;
using TencentCloud.Asr.V20190614.Models;
using TencentCloud.Common;
using TencentCloud.Common.Profile;
using Media = TtsService.Media;
using Xunit;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Models;
using 文字转语音.Utils;
using 文字转语音.ViewModels;
using static Tests.TestService;
using Task = System.Threading.Tasks.Task;

namespace Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Two sentences with a two-second pause mark between them; the tests expect the mark to
        /// add time to the audio but never to appear in recognised text or lyrics.
        /// </summary>
        private const string Script = "大家好，欢迎收听。[2秒]今天天气很好！";

        [Fact]
        public async Task SignInGivesAnUnpaidUserAndNeedsAPhone()
        {
            // Reads Service only for whatever its getter does, so that happens before the first
            // RequestApi call.
            _ = Service;
            // An empty UserId is the signed-out state, in which getBills answers status 1 with no
            // history.
            APP.UserId = "";
            var signedOut = await RequestApi.getBills(null);
            Assert.Equal("1", signedOut["status"].ToString());
            Assert.Null(signedOut["history"]);

            // The send response never carries the code, so the test reads it through AuthCode
            // instead.
            Assert.Null((await RequestApi.sendAuthCode(new JObject { { "telephone", "13800000001" } }))["authcode"]);
            string code = await AuthCode("13800000001");
            Assert.True(code.Length >= 4);
            // A login with no authcode and one with a wrong code (the real code plus a trailing 0)
            // must both fail with status 1.
            Assert.Equal("1", (await RequestApi.thirdPartyLogin(new JObject { { "telephone", "13800000001" }, { "authtype", "SMS" } }))["status"].ToString());
            Assert.Equal("1", (await RequestApi.thirdPartyLogin(new JObject { { "telephone", "13800000001" }, { "authtype", "SMS" }, { "authcode", code + "0" } }))["status"].ToString());

            var login = await RequestApi.thirdPartyLogin(new JObject { { "telephone", "13800000001" }, { "authtype", "SMS" }, { "authcode", code } });
            Assert.Equal("0", login["status"].ToString());
            Assert.NotEmpty(login["sid"].ToString());
            // Later RequestApi calls act for APP.UserId, which is why the payment info must echo
            // this id.
            APP.UserId = login["userid"].ToString();
            var payment = await RequestApi.getPaymentInfo(null);
            Assert.Equal(APP.UserId, payment["userid"].ToString());
            // A freshly created account is neither VIP nor in-VIP, so both flags read 0.
            Assert.Equal("0", payment["vipStatus"].ToString());
            Assert.Equal("0", payment["isinsvip"].ToString());

            // Without a telephone the login is refused even though authtype is given.
            Assert.Equal("1", (await RequestApi.thirdPartyLogin(new JObject { { "authtype", "SMS" } }))["status"].ToString());
        }

        [Fact]
        public async Task WorkSpaceViewModelLoadsAndChoosesVoicesAndMusic()
        {
            _ = Service;
            // Empties the cached anchor types and all twelve AnchorDatas tabs, so the view model
            // has to fetch and store them again rather than reuse settings.
            UserInfo.UpdateSettingString("anchorTypes", "");
            for (int tab = 1; tab <= 12; tab++)
            {
                UserInfo.UpdateSettingString("AnchorDatas" + tab, "");
            }

            var model = new WorkSpaceViewModel();
            // Loading is asynchronous; this waits until all twelve types, the last tab's cached
            // data (more than two characters) and the music list exist.
            await Until(() => model.AnchorTypes.Count == 12 && UserInfo.GetSettingString("AnchorDatas12").Length > 2 && model.BGMDatas.Count > 0);

            Assert.True(model.AnchorTypes[0].isChecked);
            Assert.DoesNotContain(model.AnchorTypes.Skip(1), type => type.isChecked);
            Assert.NotEmpty(model.AnchorOneTypeDatas);
            // Although the first type is checked, the anchors shown at start are those whose
            // comma-separated type list contains 12.
            Assert.All(model.AnchorOneTypeDatas, anchor => Assert.Contains("12", anchor.type.Split(',')));
            for (int tab = 1; tab <= 12; tab++)
            {
                Assert.True(UserInfo.GetSettingString("AnchorDatas" + tab).Length > 2, "tab " + tab);
            }

            // Switching to type 4 must list only anchors that carry emotion samples, which the
            // next steps rely on.
            model.SelectAnchorTypeCommand.Execute("4");
            Assert.NotEmpty(model.AnchorOneTypeDatas);
            Assert.All(model.AnchorOneTypeDatas, anchor => Assert.NotEmpty(anchor.sample));
            DubbingAnchorModel first = model.AnchorOneTypeDatas[0], second = model.AnchorOneTypeDatas[1];

            model.SelectEmotionCommand.Execute(first.sample[0]);
            // The description is built as 情绪-, the anchor name, a dash and the first two
            // characters of the sample name.
            Assert.Equal("情绪-" + first.name + "-" + first.sample[0].name.Substring(0, 2), model.anchorDescription);
            Assert.Equal(first.sample[0].style, model.anchor.sample[0].style);

            model.SelectDubbingAnchorCommand.Execute(second.name);
            Assert.Equal(second.id, model.anchorId);
            // Choosing an anchor by name replaces the emotion choice, so the current anchor no
            // longer has a sample.
            Assert.Null(model.anchor.sample);

            model.SelectBgmTypeCommand.Execute(2);
            // The music list reloads asynchronously for type 2, so the test waits until every name
            // has that category's prefix.
            await Until(() => model.BGMDatas.Count > 0 && model.BGMDatas.All(music => music.name.StartsWith("短视频热门")));
        }

        [Fact]
        public async Task SynthGivesPlayableSpeechWithLyricsPausesAndMusic()
        {
            var plain = await Speak("大家好，欢迎收听。今天天气很好！");
            double plainSeconds = await Seconds(plain["ossMp3Url"].ToString());
            Assert.True(plainSeconds > 1);
            string lrc = await Http.GetStringAsync(plain["ossLrcUrl"].ToString());
            var lines = lrc.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            // One lyric line per sentence: the two sentences give two lines.
            Assert.Equal(2, lines.Length);
            Assert.All(lines, line => Assert.Matches(@"^\[\d\d:\d\d\.\d\d\][^\]]+$", line));
            // The first ten characters are the [mm:ss.xx] stamp, so distinct stamps mean each
            // sentence starts at its own time.
            Assert.Equal(lines.Length, lines.Select(line => line.Substring(0, 10)).Distinct().Count());

            double pausedSeconds = await Seconds((await Speak("大家好，欢迎收听。[2秒]今天天气很好！"))["ossMp3Url"].ToString());
            // The only change is the pause mark, so the length difference must be about two
            // seconds.
            Assert.InRange(pausedSeconds - plainSeconds, 1.7, 2.3);

            var music = (await RequestApi.queryOnlineMusicList(null))["items"][0]["item"][0]["url"].ToString();
            double musicSeconds = await Seconds(music);
            var twice = new JObject { { "beforeTextTime", "1" }, { "afterTextTime", "1" }, { "loopTime", "2" }, { "textInterval", "1" }, { "textVolumeRatio", "100" }, { "musicVolumeRatio", "50" } };
            double looped = await Seconds((await Speak("大家好，欢迎收听。今天天气很好！", music, twice))["ossMp3Url"].ToString());
            // Expected length is 1 s before, two plays of the speech, 1 s interval between them
            // and 1 s after; for 3.0 s of speech that is 9.0 s, accepted from 8.7 to 9.3.
            Assert.InRange(looped, 1 + 2 * plainSeconds + 1 + 1 - 0.3, 1 + 2 * plainSeconds + 1 + 1 + 0.3);

            var toEnd = new JObject { { "beforeTextTime", "0" }, { "afterTextTime", "0" }, { "loopTime", "-1" }, { "textInterval", "1" } };
            // A loopTime of -1 repeats the text until the music ends, so the result lasts as long
            // as the music.
            double untilMusicEnds = await Seconds((await Speak("大家好。", music, toEnd))["ossMp3Url"].ToString());
            Assert.InRange(untilMusicEnds, musicSeconds - 0.3, musicSeconds + 0.3);
        }

        [Fact]
        public async Task WorksAreSavedListedAndDeleted()
        {
            await SignIn("13800000002");
            var synth = await Speak(Script);
            var stored = await RequestApi.uploadFileToOss(new JObject { { "files", new JArray(synth["ossMp3Url"], synth["ossLrcUrl"]) } });
            string url = stored["ossUrl"][0].ToString(), lrcUrl = stored["ossUrl"][1].ToString();
            // The stored copy must be byte-identical to the synthesised file.
            Assert.Equal(await Http.GetByteArrayAsync(synth["ossMp3Url"].ToString()), await Http.GetByteArrayAsync(url));

            var save = new JObject
            {
                { "title", "作品一" }, { "url", url }, { "lrcUrl", lrcUrl }, { "speed", 0 }, { "musicName", "" }, { "musicUrl", "" },
                { "text", Script }, { "anchor", "tx_101018" }, { "afterTextTime", "1" }, { "beforeTextTime", "0" }, { "loopTime", "1" },
                { "musicEndTime", "-1" }, { "musicStartTime", 0 }, { "musicVolumeRatio", 50 }, { "textInterval", "1" }, { "textVolumeRatio", 100 },
                { "stopSeconds", "1" }, { "type", "0" }, { "fee", "智靖" }
            };
            // Type 0 saves a work; the same call with type 1 and an ID deletes one.
            Assert.Equal("0", (await RequestApi.managerUserWorks(save))["status"].ToString());

            var work = (JObject)(await RequestApi.getUserWorks(null))["items"][0];
            foreach (var field in new[] { "id", "title", "url", "fee", "text", "speed", "musicurl", "musicname", "anchor", "anchorVolume", "afterTextTime", "beforeTextTime", "loopTime", "musicStartTime", "musicEndTime", "musicVolumeRatio", "textInterval", "textVolumeRatio", "time", "lrcUrl", "anchorImgUrl" })
            {
                Assert.NotNull(work[field]);
            }
            Assert.Equal("作品一", work["title"].ToString());
            // Works.EditWorks fetches the lyrics through the proxy base that LrcProxyUrl names.
            string lrc = await Http.GetStringAsync(Service.StorageUrl + work["lrcUrl"].ToString().Split("com")[1]);
            Assert.Contains("今天天气很好！", lrc);

            var delete = new JObject { { "type", "1" }, { "ID", work["id"] } };
            Assert.Equal("0", (await RequestApi.managerUserWorks(delete))["status"].ToString());
            Assert.Empty((JArray)(await RequestApi.getUserWorks(null))["items"]);
            // Deleting the same ID a second time fails with status 1 because the work is already
            // gone.
            Assert.Equal("1", (await RequestApi.managerUserWorks(delete))["status"].ToString());
        }

        [Fact]
        public async Task SmallToolsChangeWhatTheyShould()
        {
            string voice = (await Speak(Script))["ossMp3Url"].ToString();
            double voiceSeconds = await Seconds(voice);
            string music = (await RequestApi.queryOnlineMusicList(null))["items"][1]["item"][0]["url"].ToString();
            // Each small tool is chosen by workType and answers with the address of the new audio
            // in mp3Url.
            async Task<string> Tool(JObject param) => (await RequestApi.SmallTools(param))["mp3Url"].ToString();

            string louder = await Tool(new JObject { { "mp3url", voice }, { "volume", "4" }, { "workType", 1 } });
            // Volume 4 must raise the mean level by more than 6 dB over the source.
            Assert.True(MeanVolume(await Download(louder)) > MeanVolume(await Download(voice)) + 6);

            string changed = await Tool(new JObject { { "mp3url", voice }, { "channels", 2 }, { "samplingRate", 16000 }, { "bitRate", 32 }, { "workType", 2 } });
            Assert.Equal("16000,2", await Probe(changed, "stream=sample_rate,channels"));

            string converted = await Tool(new JObject { { "mp3url", voice }, { "audioType", "flac" }, { "workType", 3 } });
            Assert.Equal("flac", await Probe(converted, "format=format_name"));

            // Start and end are in milliseconds, so cutting 500 to 1500 leaves about one second.
            string cut = await Tool(new JObject { { "mp3url", voice }, { "startTime", 500 }, { "endTime", 1500 }, { "workType", 4 } });
            Assert.InRange(await Seconds(cut), 0.9, 1.1);

            // musicSeconds is in milliseconds, so the mix is cut to 30 s whatever the speech
            // length.
            string mixed = await Tool(new JObject { { "mp3url", voice }, { "bgmurl", music }, { "volume", "1" }, { "bgmVolume", "1" }, { "musicSeconds", 30000 }, { "beforeTextTime", 1000 }, { "workType", 6 } });
            Assert.InRange(await Seconds(mixed), 29.7, 30.3);

            // Splicing the voice after itself with a 1 s delay gives twice the voice plus about
            // one second.
            string spliced = await Tool(new JObject { { "mp3url", voice }, { "bgmurl", voice }, { "delay", "1" }, { "workType", 7 } });
            Assert.InRange(await Seconds(spliced), 2 * voiceSeconds + 0.7, 2 * voiceSeconds + 1.3);

            string shortened = await Tool(new JObject { { "mp3url", voice }, { "delayThreshold", 0.12 }, { "volumeThreshold", 30 }, { "workType", 11 } });
            // With these thresholds, silence is shortened enough to remove most of the two-second
            // pause, so the result is over 1.7 s shorter.
            Assert.True(await Seconds(shortened) < voiceSeconds - 1.7);

            string copy = (await RequestApi.Md5modify(new JObject { { "reqUrl", voice } }))["resUrl"].ToString();
            // The copy must differ in bytes yet keep the duration within a tenth of a second.
            Assert.NotEqual(await Http.GetByteArrayAsync(voice), await Http.GetByteArrayAsync(copy));
            Assert.InRange(await Seconds(copy), voiceSeconds - 0.1, voiceSeconds + 0.1);

            // Cover and image are a single space, so the video track has to come from the tool
            // itself while the audio comes from the voice.
            string video = (await RequestApi.GenerateMp4(new JObject { { "coverUrl", " " }, { "imageUrl", " " }, { "musicUrl", voice } }))["mp4Url"].ToString();
            string streams = Media.Run("ffprobe", "-v", "error", "-show_entries", "stream=codec_type", "-of", "csv=p=0", await Download(video));
            Assert.Contains("video", streams);
            Assert.Contains("audio", streams);
        }

        [Fact]
        public async Task LinkImportFindsAServedVideoAndRecognisesItsSpeech()
        {
            string voice = (await Speak(Script))["ossMp3Url"].ToString();

            // The address is surrounded by share text, and the parser has to pick it out.
            var parsed = await RequestApi.VideoParse(new JObject { { "url", "看看这个视频 " + voice + " 复制此链接" } });
            Assert.Equal("200", parsed["code"].ToString());
            Assert.Equal(voice, parsed["data"]["url"].ToString());
            // An address the service does not serve is refused with a code other than 200.
            Assert.NotEqual("200", (await RequestApi.VideoParse(new JObject { { "url", "http://video.example/v/123" } }))["code"].ToString());

            // Recognition drops the pause mark, so only the two spoken sentences come back.
            Assert.Equal("大家好，欢迎收听。今天天气很好！", Recognise(parsed["data"]["url"].ToString()));
        }

        [Fact]
        public async Task UploadKeepsTheFileAndItsSpeechIsRecognised()
        {
            string local = await Download((await Speak(Script))["ossMp3Url"].ToString());

            // The first argument is the storage key and the second the local file; the returned
            // address must serve the same bytes.
            string url = AliyunOssUtil.upload("web2/music/2026/12/14/upload.mp3", local);

            Assert.Equal(await File.ReadAllBytesAsync(local), await Http.GetByteArrayAsync(url));
            Assert.Equal("大家好，欢迎收听。今天天气很好！", Recognise(url));
            File.WriteAllText(local, "no speech here");
            // After the file is replaced with text that has no speech, recognition must yield
            // null.
            Assert.Null(Recognise(AliyunOssUtil.upload("web2/music/2026/12/14/other.mp3", local)));
        }

        [Fact]
        public async Task InvoiceNeedsABillOfTheUsers()
        {
            string userid = await SignIn("13800000003");
            var invoice = new JObject { { "title", "公司" }, { "code", "91310000" }, { "email", "a@b.example" }, { "phone", "13800000003" }, { "type", "2" }, { "appname", "winp" }, { "bills", "T100" }, { "fee", "29" } };
            // Invoicing bill T100 fails while the user has no such bill.
            Assert.Equal("fail", (await RequestApi.SendInvoice(invoice))["info"].ToString());

            Service.AddBill(userid, "T100", "29", "VIP月卡");

            // Single asserts that the new bill is the user's only one and that it has the expected
            // trade number.
            var bill = (await RequestApi.getBills(null))["history"].ToObject<RecordsOfConsumptionModle[]>().Single();
            Assert.Equal("T100", bill.tradeno);
            Assert.Equal("success", (await RequestApi.SendInvoice(invoice))["info"].ToString());
        }

        /// <summary>What MainWindow's getTaskId and DescribeTaskStatus get back for an address.</summary>
        private static string Recognise(string url)
        {
            // The region is an empty string, and the credentials come from APP's recording id and
            // key.
            var client = new AsrClient(new Credential { SecretId = APP.TxRecordID, SecretKey = APP.TxRecordKey }, "", new ClientProfile { HttpProfile = new HttpProfile() });
            var task = JObject.Parse(CreateRecTaskResponse.ToJsonString(client.CreateRecTaskSync(new CreateRecTaskRequest { EngineModelType = "16k_zh", Url = url })));
            // Status is asked for once, right after the task is created, with no waiting in
            // between.
            var status = JObject.Parse(DescribeTaskStatusResponse.ToJsonString(client.DescribeTaskStatusSync(new DescribeTaskStatusRequest { TaskId = (ulong)task["Data"]["TaskId"] })));
            // Gives the recognised text only when the status reads 2 and returns null for every
            // other status.
            return status["Data"]["Status"].ToString() == "2" ? status["Data"]["Result"].ToString() : null;
        }

        private static double MeanVolume(string path)
        {
            // volumedetect writes its statistics to ffmpeg's output and discards the audio to the
            // null muxer.
            var match = Regex.Match(Media.Run("ffmpeg", "-i", path, "-af", "volumedetect", "-f", "null", "-"), @"mean_volume: (-?[\d.]+) dB");
            // Invariant culture makes the dot parse as a decimal point in any locale; if nothing
            // matched, the empty group makes Parse throw.
            return double.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static async Task Until(Func<bool> done)
        {
            // Checks up to 600 times, 100 ms apart, which gives the condition about a minute.
            for (int i = 0; i < 600 && !done(); i++)
            {
                await Task.Delay(100);
            }
            // Evaluates the condition once more, so a timeout fails the test instead of passing
            // silently.
            Assert.True(done());
        }
    }
}
