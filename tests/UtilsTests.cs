/*
 * xUnit tests check the utility helpers: stored settings round-trip through the exe configuration,
 * text filtering, pinyin lookup, docx reading and request envelope building. The settings and
 * APP.UserId are process-wide state, so test parallelization is disabled for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NPOI.XWPF.UserModel;
using Xunit;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Utils;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class UtilsTests
    {
        [Fact]
        public void SettingsReadEmptyUntilStoredAndKeepWhatIsStored()
        {
            // A fresh GUID key means no earlier run can have stored a value, so the first read
            // must give an empty string.
            string key = "test-" + Guid.NewGuid().ToString("N");
            Assert.Equal("", UserInfo.GetSettingString(key));

            UserInfo.UpdateSettingString(key, "值1");
            UserInfo.UpdateSettingString(key, "值2");

            Assert.Equal("值2", UserInfo.GetSettingString(key));
            // Reopening the configuration from the assembly location proves the value was saved,
            // not just cached in memory.
            var reloaded = System.Configuration.ConfigurationManager.OpenExeConfiguration(typeof(UserInfo).Assembly.Location);
            Assert.Equal("值2", reloaded.AppSettings.Settings[key].Value);
        }

        [Fact]
        public void FilterTextDropsEmojiAndControlCharactersAndKeepsTextAndMarkers()
        {
            string text = "大家好😀👍🏻，欢迎收听❤️！\u0007[0.5秒]银行[行=hang2]一会[儿]\r\nHello 2024.";

            Assert.Equal("大家好，欢迎收听！[0.5秒]银行[行=hang2]一会[儿]\r\nHello 2024.", FilterTextUtil.filterText(text));
        }

        [Fact]
        public void PinyinGivesEveryReadingOfACharacter()
        {
            // 行 has more than one reading, and all of them must be returned.
            var readings = PinyinHelper.GetPinYinArray("行").Cast<string>().ToList();
            Assert.Contains("hang2", readings);
            Assert.Contains("xing2", readings);

            Assert.True(PinyinHelper.GetPinYinArray("我").Count < 2);
            // A Latin letter gives null, not an empty list.
            Assert.Null(PinyinHelper.GetPinYinArray("A"));
        }

        [Fact]
        public void ReadDocxGivesOneParagraphALine()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".docx");
            var document = new XWPFDocument();
            document.CreateParagraph().CreateRun().SetText("第一段");
            document.CreateParagraph().CreateRun().SetText("第二段");
            using (var stream = File.Create(path))
            {
                document.Write(stream);
            }

            // Paragraphs are joined by Environment.NewLine with no trailing newline.
            Assert.Equal("第一段" + Environment.NewLine + "第二段", ReadDocxUtil.ReadFileContentDoc(path));
            File.WriteAllText(path, "not a word file");
            // Any exception type is accepted for a file that is not a valid docx.
            Assert.ThrowsAny<Exception>(() => ReadDocxUtil.ReadFileContentDoc(path));
        }

        [Fact]
        public void RequestParamWrapsTheCallWithMachineAndUser()
        {
            // The stored machineId is expected under both deviceid and d.
            UserInfo.UpdateSettingString("machineId", "machine-1");
            APP.UserId = "user-7";

            JObject request = Param.requestParam("Synth", new JObject { { "text", "你好" } });

            Assert.Equal("Synth", request["cmd"].ToString());
            Assert.Equal("machine-1", request["base"]["deviceid"].ToString());
            Assert.Equal("machine-1", request["base"]["d"].ToString());
            Assert.Equal("user-7", request["base"]["userid"].ToString());
            Assert.Equal("你好", request["param"]["text"].ToString());
        }
    }
}
