// Stand-in for the online text-to-speech service (not available here): its voices and music.
using System.Collections.Generic;
using System.Linq;

namespace TtsService
{
    public class Anchor
    {
        public string Id, Name, Gender, Types, Lg, Character, IsSvip, Desc;
        /// <summary>Emotion styles with their sample names; empty for plain voices.</summary>
        public (string Style, string Name)[] Samples = new (string, string)[0];
    }

    public static class Catalog
    {
        /// <summary>The tabs in the client's order; tab n holds the anchors of type code TabCodes[n - 1].</summary>
        public static readonly string[] AnchorTypes = { "抖音热门", "广告宣传", "金牌主播", "情绪", "新闻资讯", "方言主播", "磁性男声", "温柔女声", "童声", "英语", "小语种", "中英双语" };
        public static readonly string[] TabCodes = { "12", "7", "8", "9", "10", "4", "1", "2", "6", "5", "11", "3" };

        public static readonly Anchor[] Anchors =
        {
            new Anchor { Id = "tx_101018", Name = "智靖", Gender = "1", Types = "12,1,10", Lg = "zh", Character = "低音炮,有磁性", IsSvip = "0", Desc = "大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。" },
            new Anchor { Id = "tx_101016", Name = "晓晓", Gender = "2", Types = "12,7,2", Lg = "zh", Character = "温柔,亲切", IsSvip = "0", Desc = "你好，我是晓晓，声音温柔亲切，适合讲故事和做旁白。" },
            new Anchor { Id = "tx_101021", Name = "云扬", Gender = "1", Types = "7,8", Lg = "zh", Character = "浑厚,大气", IsSvip = "1", Desc = "我是金牌主播云扬，宣传片和广告配音都可以交给我。" },
            new Anchor { Id = "tx_101050", Name = "晓悦", Gender = "2", Types = "9,2", Lg = "zh", Character = "多情绪,生动", IsSvip = "0", Desc = "我是晓悦，开心难过我都能说出来。",
                Samples = new[] { ("happy", "开心-活泼"), ("sad", "悲伤-低落"), ("angry", "生气-愤怒") } },
            new Anchor { Id = "tx_101052", Name = "云野", Gender = "1", Types = "9", Lg = "zh", Character = "多情绪,沉稳", IsSvip = "1", Desc = "我是云野，会用不同的情绪为你配音。",
                Samples = new[] { ("calm", "平静-沉稳"), ("happy", "开心-爽朗") } },
            new Anchor { Id = "tx_101030", Name = "云健", Gender = "1", Types = "10", Lg = "zh", Character = "标准,播音腔", IsSvip = "0", Desc = "各位听众大家好，我是新闻主播云健。" },
            new Anchor { Id = "tx_101040", Name = "小敏", Gender = "2", Types = "4", Lg = "yue", Character = "粤语,地道", IsSvip = "0", Desc = "大家好，我系小敏，讲广东话。" },
            new Anchor { Id = "tx_101060", Name = "小萌", Gender = "3", Types = "6", Lg = "zh", Character = "童声,可爱", IsSvip = "0", Desc = "小朋友们好，我是小萌，我们一起听故事吧。" },
            new Anchor { Id = "tx_101070", Name = "Emma", Gender = "2", Types = "5", Lg = "en", Character = "English,clear", IsSvip = "0", Desc = "Hello, I am Emma. I read English clearly and warmly." },
            new Anchor { Id = "tx_101080", Name = "七海", Gender = "2", Types = "11", Lg = "ja", Character = "日语,清新", IsSvip = "1", Desc = "こんにちは、七海です。" },
            new Anchor { Id = "tx_101090", Name = "晓双", Gender = "2", Types = "3", Lg = "zh", Character = "中英双语,自然", IsSvip = "0", Desc = "大家好，我是晓双，中文English都可以。" },
        };

        /// <summary>The music categories in the client's order, three generated tracks each.</summary>
        public static readonly string[] MusicTypes = { "轻音乐", "短视频热门", "DJ舞曲", "劲歌", "大气磅礴", "钢琴曲", "乐器", "安静感人", "轻松活泼", "节庆歌曲", "儿童歌曲", "综合" };

        public static Anchor Find(string id) => Anchors.FirstOrDefault(anchor => anchor.Id == id);

        /// <summary>Track id 100 * category + n (n = 1..3) is a tone of this frequency.</summary>
        public static int TrackFrequency(int id) => 180 + 20 * (id / 100) + 60 * (id % 100);

        public static IEnumerable<int> TrackIds(int category) => Enumerable.Range(1, 3).Select(n => 100 * category + n);
    }
}
