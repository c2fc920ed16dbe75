/*
 * Backs a text-to-speech workspace: it holds the currently chosen voice anchor and the text fields
 * shown for it, fills the selection lists for tips, pause lengths, save actions, anchor categories
 * and background music, and wires each command to a handler. Anchor categories and anchor lists
 * come from RequestApi once and are then cached as JSON text in UserInfo settings, under
 * "anchorTypes" and under "AnchorDatas" plus a category number. SelectAnchorType stores that
 * number in selectedAnchorType and rebuilds AnchorOneTypeDatas from the matching cache key.
 * SelectDubbingAnchor and SelectEmotion later read the same key to copy the chosen entry into
 * anchor and the display properties. Background music is fetched per category, and a request
 * counter keeps slow replies from overwriting newer ones.
 */
using System.Collections.ObjectModel;
using 文字转语音.Models;
using Newtonsoft.Json.Linq;
using 文字转语音.Utils;
using Newtonsoft.Json;
using 文字转语音.Api;
using 文字转语音.Common;

namespace 文字转语音.ViewModels
{
    /// <summary>
    /// Every settable property below raises onPropertyChanged with its own name, so bound views
    /// refresh on each assignment, even when the value is unchanged.
    /// </summary>
    public class WorkSpaceViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts with the same id, name and icon as the anchorId, anchorName and anchorIcon
        /// defaults, so the model and the text fields agree before any selection. The setters do
        /// not keep them in step; SelectDubbingAnchor and SelectEmotion assign both sides.
        /// </summary>
        private DubbingAnchorModel _anchor = new DubbingAnchorModel("tx_101018", "智靖", "1", "https://cdn.voicestudio.example/audio/voicepersion/tx_101018_i.mp3", "大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。", null, null, "1", "1,10,12", "zh", "低音炮,有磁性", "https://cdn.voicestudio.example/app/anchor_icon1/man_153.png", null, "0", null, false, "0", "0");
        public DubbingAnchorModel anchor
        {
            get { return _anchor; }
            set { _anchor = value; onPropertyChanged("anchor"); }
        }

        private string _anchorIcon = "https://cdn.voicestudio.example/app/anchor_icon1/man_153.png";
        public string anchorIcon
        {
            get { return _anchorIcon; }
            set { _anchorIcon = value; onPropertyChanged("anchorIcon"); }
        }
        /// <summary>
        /// Uses the same format SelectDubbingAnchor builds: the category label, a dash, then the
        /// anchor name.
        /// </summary>
        private string _anchorDescription = "抖音热门-智靖";
        public string anchorDescription
        {
            get { return _anchorDescription; }
            set { _anchorDescription = value; onPropertyChanged("anchorDescription"); }
        }
        private string _anchorId = "tx_101018";
        public string anchorId
        {
            get { return _anchorId; }
            set { _anchorId = value; onPropertyChanged("anchorId"); }
        }
        private string _anchorName = "智靖";
        public string anchorName
        {
            get { return _anchorName; }
            set { _anchorName = value; onPropertyChanged("anchorName"); }
        }
        private string _anchorCharacter = "低音炮，有磁性";
        public string anchorCharacter
        {
            get { return _anchorCharacter; }
            set { _anchorCharacter = value; onPropertyChanged("anchorCharacter"); }
        }
        /// <summary>
        /// The three play-state visibilities are held as text, and they start with only the
        /// pre-play element shown.
        /// </summary>
        private string _visibilityOfPrePlay = "Visible";
        public string visibilityOfPrePlay
        {
            get { return _visibilityOfPrePlay; }
            set { _visibilityOfPrePlay = value; onPropertyChanged("visibilityOfPrePlay"); }
        }
        private string _visibilityOfPlayLoading = "Collapsed";
        public string visibilityOfPlayLoading
        {
            get { return _visibilityOfPlayLoading; }
            set { _visibilityOfPlayLoading = value; onPropertyChanged("visibilityOfPlayLoading"); }
        }
        private string _visibilityOfPlaying = "Collapsed";
        public string visibilityOfPlaying
        {
            get { return _visibilityOfPlaying; }
            set { _visibilityOfPlaying = value; onPropertyChanged("visibilityOfPlaying"); }
        }
        private string _playStatus = "Manual";
        public string playStatus
        {
            get { return _playStatus; }
            set { _playStatus = value; onPropertyChanged("playStatus"); }
        }


        public RelayCommandBase SelectTipCommand { get; set; }
        public ObservableCollection<TypeSelectionModle> SelectTips { get; set; } = new ObservableCollection<TypeSelectionModle> ();


        /// <summary>
        /// Filled by initAnchorTypes with one entry per server category, numbered from 1 in
        /// response order.
        /// </summary>
        public RelayCommandBase SelectAnchorTypeCommand { get; set; }
        public ObservableCollection<TypeSelectionModle> AnchorTypes { get; set; } = new ObservableCollection<TypeSelectionModle>();

        public RelayCommandBase SelectDubbingAnchorCommand { get; set; }
        /// <summary>
        /// Holds the anchors of the current category and is cleared and refilled by
        /// SelectAnchorType each time a category is chosen.
        /// </summary>
        public ObservableCollection<DubbingAnchorModel> AnchorOneTypeDatas { get; set; } = new ObservableCollection<DubbingAnchorModel>();



        public RelayCommandBase SelectEmotionCommand { get; set; }

        public RelayCommandBase AuditionDubbingAnchorCommand { get; set; }

        public RelayCommandBase PrePlayCommand { get; set; }

        public RelayCommandBase PlayingCommand { get; set; }


        public RelayCommandBase CollectionCommand { get; set; }
        private string isEmotion = "0";
        private string degree = "50";
        /// <summary>
        /// Overwritten from the cached entry's "gender" on every anchor or emotion selection, and
        /// not exposed as a property.
        /// </summary>
        private string anchorGender = "1";

        /// <summary>
        /// Volume and speed are kept as text, both starting at "1".
        /// </summary>
        private string _anchorVolume = "1";
        public string anchorVolume
        {
            get { return _anchorVolume; }
            set { _anchorVolume = value; onPropertyChanged("anchorVolume"); }
        }
        private string _speed = "1";
        public string speed
        {
            get { return _speed; }
            set { _speed = value; onPropertyChanged("speed"); }
        }
        private string _bgMusic = "";
        public string bgMusic
        {
            get { return _bgMusic; }
            set { _bgMusic = value; onPropertyChanged("bgMusic"); }
        }
        /// <summary>
        /// The fixed lists are filled first. initAnchorTypes and initAnchorDatas are async void, so
        /// when their cache is present they finish inside the constructor. With no cache they
        /// return at their first network await and fill in later. initBGMDatas always awaits a
        /// request, so BGMDatas is empty when construction ends.
        /// </summary>
        public WorkSpaceViewModel()
        {
            this.initSelectTips();
            this.initSelectInsertPause();
            this.initSelectSaveActionTips();
            this.SelectTipCommand = new RelayCommandBase();
            this.SelectTipCommand.DoCanExcute = o => true;
            this.SelectTipCommand.DoExcute = this.SelectTip;
            this.PrePlayCommand = new RelayCommandBase();
            this.PrePlayCommand.DoCanExcute = o => true;
            this.PrePlayCommand.DoExcute = this.PrePlay;
            #region   播放
            this.PlayingCommand = new RelayCommandBase();
            this.PlayingCommand.DoCanExcute = o => true;
            this.PlayingCommand.DoExcute = this.Playing;
            #endregion
            this.CollectionCommand = new RelayCommandBase();
            this.CollectionCommand.DoCanExcute = o => true;
            this.CollectionCommand.DoExcute = this.Collection;
            initAnchorTypes();
            initAnchorDatas();

            this.SelectAnchorTypeCommand = new RelayCommandBase();
            this.SelectAnchorTypeCommand.DoCanExcute = o => true;
            this.SelectAnchorTypeCommand.DoExcute = this.SelectAnchorType;

            this.SelectDubbingAnchorCommand = new RelayCommandBase();
            this.SelectDubbingAnchorCommand.DoCanExcute = o => true;
            this.SelectDubbingAnchorCommand.DoExcute = this.SelectDubbingAnchor;


            this.SelectEmotionCommand = new RelayCommandBase();
            this.SelectEmotionCommand.DoCanExcute = o => true;
            this.SelectEmotionCommand.DoExcute = this.SelectEmotion;

            this.AuditionDubbingAnchorCommand = new RelayCommandBase();
            this.AuditionDubbingAnchorCommand.DoCanExcute = o => true;
            this.AuditionDubbingAnchorCommand.DoExcute = this.AuditionDubbingAnchor;
            initBGMTypes();
            initBGMDatas();
            this.SelectBgmTypeCommand = new RelayCommandBase();
            this.SelectBgmTypeCommand.DoCanExcute = o => true;
            this.SelectBgmTypeCommand.DoExcute = this.SelectBgmType;
        }
        private async void PrePlay(object o)
        {
        }
        private void Playing(object o)
        {
        }
        private void Collection(object o)
        {
        }
        /// <summary>
        /// The parameter is compared as text, so a boxed 1 and the string "1" match the same
        /// branch. A null parameter throws.
        /// </summary>
        private void SelectTip(object o)
        {
            if (o.ToString() == "1")
            {

            }
            else if (o.ToString() == "2")
            {

            }
        }
        /// <summary>
        /// Ids run 1 to 9 and are positions, not durations: id 4 is the 0.5s entry and id 9 is 10s.
        /// </summary>
        private void initSelectInsertPause()
        {
            this.SelectInsertPause.Add(new TypeSelectionModle(1, " 0.1s ", false, "", null));
            this.SelectInsertPause.Add(new TypeSelectionModle(2, " 0.2s ", false, "", null));
            this.SelectInsertPause.Add(new TypeSelectionModle(3, " 0.3s ", false, "", null));
            this.SelectInsertPause.Add(new TypeSelectionModle(4, " 0.5s ", false, "", null));
            this.SelectInsertPause.Add(new TypeSelectionModle(5, " 1s ", false, "", null));
            this.SelectInsertPause.Add(new TypeSelectionModle(6, " 2s ", false, "", null));
            this.SelectInsertPause.Add(new TypeSelectionModle(7, " 3s ", false, "", null));
            this.SelectInsertPause.Add(new TypeSelectionModle(8, " 5s ", false, "", null));
            this.SelectInsertPause.Add(new TypeSelectionModle(9, " 10s ", false, "", null));
        }
        /// <summary>
        /// Only the last three entries pass a second image path, a shared badge image; the first
        /// two pass null.
        /// </summary>
        private void initSelectSaveActionTips()
        {
            this.SelectSaveActionTips.Add(new TypeSelectionModle(1, " 手机试听 ", false, "../Assets/Images/saveActionTips/1.png", null));
            this.SelectSaveActionTips.Add(new TypeSelectionModle(2, " 保存音频 ", false, "../Assets/Images/saveActionTips/2.png", null));
            this.SelectSaveActionTips.Add(new TypeSelectionModle(3, " 保存MP4 ", false, "../Assets/Images/saveActionTips/3.png", "../Assets/Images/saveActionTips/vip.png"));
            this.SelectSaveActionTips.Add(new TypeSelectionModle(4, " 分段保存音频 ", false, "../Assets/Images/saveActionTips/4.png", "../Assets/Images/saveActionTips/vip.png"));
            this.SelectSaveActionTips.Add(new TypeSelectionModle(5, " 保存字幕 ", false, "../Assets/Images/saveActionTips/5.png", "../Assets/Images/saveActionTips/vip.png"));
           
        }
        /// <summary>
        /// Twelve tip entries, each using the icon tips/{id}.png for its own id, none preselected.
        /// </summary>
        private void initSelectTips()
        {
            this.SelectTips.Add(new TypeSelectionModle(1, " 插入停顿 ", false, "../Assets/Images/tips/1.png", null));
            this.SelectTips.Add(new TypeSelectionModle(2, " 读音连续 ", false, "../Assets/Images/tips/2.png", null));
            this.SelectTips.Add(new TypeSelectionModle(3, " 局部变速 ", false, "../Assets/Images/tips/3.png", null));
            this.SelectTips.Add(new TypeSelectionModle(4, " 多音字 ", false, "../Assets/Images/tips/4.png", null));
            this.SelectTips.Add(new TypeSelectionModle(5, " 替换朗读 ", false, "../Assets/Images/tips/5.png", null));
            this.SelectTips.Add(new TypeSelectionModle(6, " 儿化音 ", false, "../Assets/Images/tips/6.png", null));
            this.SelectTips.Add(new TypeSelectionModle(7, " 特效音乐 ", false, "../Assets/Images/tips/7.png", null));
            this.SelectTips.Add(new TypeSelectionModle(8, " 多发音人 ", false, "../Assets/Images/tips/8.png", null));
            this.SelectTips.Add(new TypeSelectionModle(9, " 强调重读 ", false, "../Assets/Images/tips/9.png", null));
            this.SelectTips.Add(new TypeSelectionModle(10, " 逐句试听 ", false, "../Assets/Images/tips/10.png", null));
            this.SelectTips.Add(new TypeSelectionModle(11, " 停顿调节 ", false, "../Assets/Images/tips/11.png", null));
            this.SelectTips.Add(new TypeSelectionModle(12, " 背景音乐 ", false, "../Assets/Images/tips/12.png", null));
        }
        /// <summary>
        /// Suffix of the settings key read by SelectDubbingAnchor and SelectEmotion. It defaults to
        /// "1", which matches the first AnchorTypes entry that initAnchorTypes marks as selected.
        /// </summary>
        private string selectedAnchorType = "1";
        /// <summary>
        /// Label prefix that SelectDubbingAnchor writes into anchorDescription.
        /// </summary>
        private string anchorType = "抖音热门";
        /// <summary>
        /// Takes the category number as text and maps 1–12 to a label. Any other value leaves
        /// anchorType unchanged but still becomes selectedAnchorType. The visible list is then
        /// rebuilt from the cache key "AnchorDatas" plus that number; if that cache string is
        /// empty, the list stays empty.
        /// </summary>
        private void SelectAnchorType(object o)
        {
            this.selectedAnchorType = o.ToString();
            if ("1" == o.ToString()) { this.anchorType = "抖音热门"; }
            if ("2" == o.ToString()) { this.anchorType = "广告宣传"; }
            if ("3" == o.ToString()) { this.anchorType = "金牌主播"; }
            if ("4" == o.ToString()) { this.anchorType = "情绪"; }
            if ("5" == o.ToString()) { this.anchorType = "新闻资讯"; }
            if ("6" == o.ToString()) { this.anchorType = "方言主播"; }
            if ("7" == o.ToString()) { this.anchorType = "磁性男声"; }
            if ("8" == o.ToString()) { this.anchorType = "温柔女声"; }
            if ("9" == o.ToString()) { this.anchorType = "童声"; }
            if ("10" == o.ToString()) { this.anchorType = "英语"; }
            if ("11" == o.ToString()) { this.anchorType = "小语种"; }
            if ("12" == o.ToString()) { this.anchorType = "中英双语"; }
            AnchorOneTypeDatas.Clear();
            if (UserInfo.GetSettingString("AnchorDatas" + o.ToString()).Length > 0)
            {
                // The keys read here must match the JSON property names Json.NET wrote when
                // initAnchorDatas serialized the per-category lists. A missing key makes the
                // JObject indexer return null, and the following ToString throws.
                JArray cachedAnchors = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("AnchorDatas" + o.ToString()));
                foreach (JObject item in cachedAnchors)
                {
                    JToken samples = item["sample"];
                    ObservableCollection<DubbingAnchorSampleModel> sampleDatas = new ObservableCollection<DubbingAnchorSampleModel>();
                    foreach (JToken sample in samples)
                    {
                        // Each sample carries its parent anchor's id, which SelectEmotion uses to
                        // find the anchor again. Its image path comes from the style; style "calm"
                        // gives "../Assets/Images/moods/calm.png".
                        var sampleDat = new DubbingAnchorSampleModel(sample["degree"].ToString(), sample["desc"].ToString(), sample["name"].ToString(), sample["style"].ToString(), sample["url"].ToString(), item["id"].ToString(), "../Assets/Images/moods/" + sample["style"]?.ToString() + ".png");
                        sampleDatas.Add(sampleDat);
                    }
                    bool doSample = false;
                    // Only category "4", the one labelled 情绪 above, sets doSample to true.
                    // SelectDubbingAnchor applies the same rule.
                    if (o.ToString() == "4")
                    {
                        doSample = true;
                    }
                    // Passes the cached "index" value, whereas models built in initAnchorDatas
                    // pass "0".
                    var anchorDatas = new DubbingAnchorModel(item["id"].ToString(), item["name"].ToString(), item["vaild"].ToString(), item["url"].ToString(), item["desc"].ToString(), item["country"].ToString(), item["price"].ToString(), item["gender"].ToString(), item["type"].ToString(), item["lg"].ToString(), item["character"].ToString(), item["icon"].ToString(), item["tag"].ToString(), item["issvip"].ToString(), sampleDatas, doSample, item["index"].ToString(), "0");
                    this.AnchorOneTypeDatas.Add(anchorDatas);
                }



            }

        }

        /// <summary>
        /// With a cached "AnchorDatas1" string, it deserializes that list straight into
        /// AnchorOneTypeDatas and makes no request. Otherwise it fetches every anchor once and
        /// builds one model per anchor. It then sorts each model into twelve per-category lists by
        /// its comma-separated type codes and saves each list under its own settings key. Because
        /// of this, later category switches need no network call.
        /// </summary>
        private async void initAnchorDatas()
        {
            if (UserInfo.GetSettingString("AnchorDatas1").Length > 0)
            {
                JArray results = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("AnchorDatas1"));
                this.AnchorOneTypeDatas = results.ToObject < ObservableCollection < DubbingAnchorModel >> ();
            }
            else
            {
                ObservableCollection<DubbingAnchorModel> AnchorDatas = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas1 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas2 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas3 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas4 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas5 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas6 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas7 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas8 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas9 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas10 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas11 = new ObservableCollection<DubbingAnchorModel>();
                ObservableCollection<DubbingAnchorModel> AnchorDatas12 = new ObservableCollection<DubbingAnchorModel>();
                // The response's "anchors" array holds objects with an "anchor" part and a
                // "sample" array. Sample objects hold degree, desc, name, style and url.
                JArray items = (JArray)(await RequestApi.getAnchorDatas(null))["anchors"];
                foreach (JObject item in items)
                {
                    JToken anchor = item["anchor"];
                    JToken samples = item["sample"];
                    ObservableCollection<DubbingAnchorSampleModel> sampleDatas = new ObservableCollection<DubbingAnchorSampleModel>();
                    foreach (JToken sample in samples)
                    {
                        var sampleDat = new DubbingAnchorSampleModel(sample["degree"].ToString(), sample["desc"].ToString(), sample["name"].ToString(), sample["style"].ToString(), sample["url"].ToString(), anchor["id"].ToString(), "../Assets/Images/moods/" + sample["style"]?.ToString() + ".png");
                        sampleDatas.Add(sampleDat);
                    }
                    // The same model instance goes into the all-anchors list and into every
                    // category list it belongs to.
                    var anchorDatas = new DubbingAnchorModel(anchor["id"].ToString(), anchor["name"].ToString(), anchor["vaild"].ToString(), anchor["url"].ToString(), anchor["desc"].ToString(), anchor["country"].ToString(), anchor["price"].ToString(), anchor["gender"].ToString(), anchor["type"].ToString(), anchor["lg"].ToString(), anchor["character"].ToString(), anchor["icon"].ToString(), anchor["tag"].ToString(), anchor["issvip"].ToString(), sampleDatas, false, "0", "0");
                    AnchorDatas.Add(anchorDatas);
                    // Server type codes map to cache key numbers that are not the same: 12→1, 7→2,
                    // 8→3, 9→4, 10→5, 4→6, 1→7, 2→8, 6→9, 5→10, 11→11, 3→12. For example, type
                    // "1,10,12" lands in AnchorDatas7, AnchorDatas5 and AnchorDatas1. Codes must
                    // match exactly, so " 10" with a space matches nothing.
                    var types = anchor["type"].ToString().Split(",");
                    foreach (string type in types)
                    {
                        // Anchors with code "12" also go straight into the visible list, so key 1,
                        // the default selection, is shown on first launch without reading the
                        // cache.
                        if (type == "12")
                        {
                            this.AnchorOneTypeDatas.Add(anchorDatas);
                        }
                        if (type == "12")
                        {
                            AnchorDatas1.Add(anchorDatas);
                        }
                        if (type == "7")
                        {
                            AnchorDatas2.Add(anchorDatas);
                        }
                        if (type == "8")
                        {
                            AnchorDatas3.Add(anchorDatas);
                        }
                        if (type == "9")
                        {
                            AnchorDatas4.Add(anchorDatas);
                        }
                        if (type == "10")
                        {
                            AnchorDatas5.Add(anchorDatas);
                        }
                        if (type == "4")
                        {
                            AnchorDatas6.Add(anchorDatas);
                        }
                        if (type == "1")
                        {
                            AnchorDatas7.Add(anchorDatas);
                        }
                        if (type == "2")
                        {
                            AnchorDatas8.Add(anchorDatas);
                        }
                        if (type == "6")
                        {
                            AnchorDatas9.Add(anchorDatas);
                        }
                        if (type == "5")
                        {
                            AnchorDatas10.Add(anchorDatas);
                        }
                        if (type == "11")
                        {
                            AnchorDatas11.Add(anchorDatas);
                        }
                        if (type == "3")
                        {
                            AnchorDatas12.Add(anchorDatas);
                        }
                    }
                }
                // The cache is written only after every anchor is processed. If the request or
                // parsing throws, nothing is saved, and the next start fetches again.
                // "AnchorDatas" without a number holds all anchors.
                UserInfo.UpdateSettingString("AnchorDatas", JsonConvert.SerializeObject(AnchorDatas));
                UserInfo.UpdateSettingString("AnchorDatas1", JsonConvert.SerializeObject(AnchorDatas1));
                UserInfo.UpdateSettingString("AnchorDatas2", JsonConvert.SerializeObject(AnchorDatas2));
                UserInfo.UpdateSettingString("AnchorDatas3", JsonConvert.SerializeObject(AnchorDatas3));
                UserInfo.UpdateSettingString("AnchorDatas4", JsonConvert.SerializeObject(AnchorDatas4));
                UserInfo.UpdateSettingString("AnchorDatas5", JsonConvert.SerializeObject(AnchorDatas5));
                UserInfo.UpdateSettingString("AnchorDatas6", JsonConvert.SerializeObject(AnchorDatas6));
                UserInfo.UpdateSettingString("AnchorDatas7", JsonConvert.SerializeObject(AnchorDatas7));
                UserInfo.UpdateSettingString("AnchorDatas8", JsonConvert.SerializeObject(AnchorDatas8));
                UserInfo.UpdateSettingString("AnchorDatas9", JsonConvert.SerializeObject(AnchorDatas9));
                UserInfo.UpdateSettingString("AnchorDatas10", JsonConvert.SerializeObject(AnchorDatas10));
                UserInfo.UpdateSettingString("AnchorDatas11", JsonConvert.SerializeObject(AnchorDatas11));
                UserInfo.UpdateSettingString("AnchorDatas12", JsonConvert.SerializeObject(AnchorDatas12));
            }

        }
        /// <summary>
        /// Reads the category list from the "anchorTypes" cache or fetches and caches it, then adds
        /// one entry per item in "items". With three items, the ids are 1, 2, 3 and the selected
        /// flags are true, false, false.
        /// </summary>
        private async void initAnchorTypes()
        {
            JObject anchorTypes;
            if (UserInfo.GetSettingString("anchorTypes").Length > 0)
            {
                anchorTypes = (JObject)JsonConvert.DeserializeObject(UserInfo.GetSettingString("anchorTypes"));
            }
            else
            {
                anchorTypes = await RequestApi.getAnchorType(null);
                UserInfo.UpdateSettingString("anchorTypes", JsonConvert.SerializeObject(anchorTypes));
            }
            int index = 1;
            // Starts true so only the first entry is marked as selected; it becomes false from
            // index 2 on.
            bool is_selected = true;
            foreach (JObject anchor in (JArray)anchorTypes["items"])
            {
                if (index != 1)
                {
                    is_selected = false;
                }
                this.AnchorTypes.Add(new TypeSelectionModle(index, anchor["name"].ToString(), is_selected, "", null));
                index++;
            }
        }
        /// <summary>
        /// The parameter is the anchor's name and is matched against the cached list of the current
        /// category, not the visible collection. The loop does not stop at a match, so if names
        /// repeat, the last match wins. The new anchor model gets no samples, and doSample is set
        /// only in category "4".
        /// </summary>
        private void SelectDubbingAnchor(object o)
        {
            JArray cachedAnchors = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("AnchorDatas" + this.selectedAnchorType));
            foreach (JObject item in cachedAnchors)
            {
                if (item["name"].ToString() == o.ToString())
                {
                    this.anchorIcon = item["icon"].ToString();
                    // A category label plus a name, e.g. the label for "2", a dash, then the
                    // clicked name.
                    this.anchorDescription = this.anchorType + "-" + o.ToString();
                    this.anchorId = item["id"].ToString();
                    this.anchorGender = item["gender"].ToString();
                    this.anchorName = item["name"].ToString();
                    this.anchorCharacter = item["character"].ToString();
                    bool doSample = false;
                    if (this.selectedAnchorType == "4")
                    {
                        doSample = true;
                    }
                    this.anchor = new DubbingAnchorModel(item["id"].ToString(), item["name"].ToString(), item["vaild"].ToString(), item["url"].ToString(), item["desc"].ToString(), item["country"].ToString(), item["price"].ToString(), item["gender"].ToString(), item["type"].ToString(), item["lg"].ToString(), item["character"].ToString(), item["icon"].ToString(), item["tag"].ToString(), item["issvip"].ToString(), null, doSample, item["index"].ToString(), "0");
                }
            }
        }
        private void AuditionDubbingAnchor(object o)
        {
        }
        /// <summary>
        /// The parameter must be a DubbingAnchorSampleModel, or the cast throws. The anchor is
        /// found by the sample's id within the current category's cache, and the resulting model
        /// carries only the chosen sample, with doSample true in every category.
        /// </summary>
        private void SelectEmotion(object o)
        {
            DubbingAnchorSampleModel anchorSample = (DubbingAnchorSampleModel)o;

            JArray cachedAnchors = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("AnchorDatas" + this.selectedAnchorType));
            foreach (JObject item in cachedAnchors)
            {
                if (item["id"].ToString() == anchorSample.id)
                {
                    this.anchorIcon = item["icon"].ToString();
                    // Takes the first two characters of the sample name, so a name "abc" gives
                    // "ab". A name shorter than two characters makes Substring throw.
                    this.anchorDescription = "情绪-" + item["name"].ToString() + "-" + anchorSample.name.Substring(0,2);
                    this.anchorId = anchorSample.id;
                    this.anchorGender = item["gender"].ToString();
                    this.anchorName = item["name"].ToString();
                    this.anchorCharacter = item["character"].ToString();
                    var sampleDatas = new ObservableCollection<DubbingAnchorSampleModel>();
                    var sampleDat = new DubbingAnchorSampleModel(anchorSample.degree, anchorSample.desc, anchorSample.name, anchorSample.style, anchorSample.url, item["id"].ToString(), "../Assets/Images/moods/" + anchorSample.style + ".png");
                    sampleDatas.Add(sampleDat);
                    bool doSample = true;
                    this.anchor = new DubbingAnchorModel(item["id"].ToString(), item["name"].ToString(), item["vaild"].ToString(), item["url"].ToString(), item["desc"].ToString(), item["country"].ToString(), item["price"].ToString(), item["gender"].ToString(), item["type"].ToString(), item["lg"].ToString(), item["character"].ToString(), item["icon"].ToString(), item["tag"].ToString(), item["issvip"].ToString(), sampleDatas, doSample, item["index"].ToString(), "0");
                }
            }
        }
        /// <summary>
        /// Filled by initSelectInsertPause, initSelectSaveActionTips and initBGMTypes during
        /// construction. BGMDatas is filled from the server.
        /// </summary>
        public ObservableCollection<TypeSelectionModle> SelectInsertPause { get; set; } = new ObservableCollection<TypeSelectionModle>();
        public ObservableCollection<TypeSelectionModle> SelectSaveActionTips { get; set; } = new ObservableCollection<TypeSelectionModle>();
        public ObservableCollection<TypeSelectionModle> BGMTypes { get; set; } = new ObservableCollection<TypeSelectionModle>();
        public ObservableCollection<BackgroundMusicModel> BGMDatas { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public RelayCommandBase SelectBgmTypeCommand { get; set; }
        // Only the reply to the latest music list request fills BGMDatas.
        private int bgmRequests;
        /// <summary>
        /// The parameter is unboxed to int, so only a boxed int works; a string or long throws.
        /// Category n reads items[n - 1] of the full music list, fetched again on every call. For
        /// example, o = 3 reads items[2].
        /// </summary>
        private async void SelectBgmType(object o)
        {
            // The number taken before the await is compared after it. If another call started
            // meanwhile, the counter has moved on, and this reply is dropped.
            int request = ++this.bgmRequests;
            JArray items = (JArray)(await RequestApi.queryOnlineMusicList(null))["items"][(int)o - 1]["item"];
            if (request != this.bgmRequests)
            {
                return;
            }
            // Clearing happens only after the staleness check, so a dropped reply leaves the
            // current list intact.
            this.BGMDatas.Clear();
            foreach (JObject item in items)
            {
                var bgmData = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                BGMDatas.Add(bgmData);
            }
        }
        private async void initBGMDatas()
        {
            // Loads the first category, which matches 轻音乐 being the preselected entry in
            // initBGMTypes, unless a category is chosen before it arrives.
            int request = ++this.bgmRequests;
            JArray items = (JArray)(await RequestApi.queryOnlineMusicList(null))["items"][0]["item"];
            if (request != this.bgmRequests)
            {
                return;
            }
            // Appends without clearing because the list is still empty: this request starts in the
            // constructor, and any later category request moves the counter on and makes this
            // reply return early.
            foreach (JObject item in items)
            {
                var bgmData = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                BGMDatas.Add(bgmData);
            }
        }
        /// <summary>
        /// Ids are one-based, and SelectBgmType subtracts one to index the server's "items" array.
        /// So the entry order here must match the order of the server's categories.
        /// </summary>
        private void initBGMTypes()
        {
            BGMTypes.Add(new TypeSelectionModle(1, "轻音乐", true,"",null));
            BGMTypes.Add(new TypeSelectionModle(2, "短视频热门", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(3, "DJ舞曲", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(4, "劲歌", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(5, "大气磅礴", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(6, "钢琴曲", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(7, "乐器", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(8, "安静感人", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(9, "轻松活泼", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(10, "节庆歌曲", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(11, "儿童歌曲", false, "", null));
            BGMTypes.Add(new TypeSelectionModle(12, "综合", false, "", null));
        }
    }

}
