/*
 * A WPF user control that lists the signed-in user's synthesized works and opens one of them in a
 * player that highlights the LRC lyric line matching the audio position. SelecteWorks fetches the
 * works list, resolves each anchor name and binds it. EditWorks downloads the lyric text, builds
 * one TextBlock per timed line through LoadLrc, and starts a half-second DispatcherTimer whose
 * ticks call LrcRoll to update the time text, the slider and the highlighted line. GoBack stops
 * playback and clears the lyric state so another work can be opened. Delete, export and copy
 * actions read the id, URL and title that the click handlers store in the pre* fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using HandyControl.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Models;
using 文字转语音.Utils;
using 文字转语音.ViewModels;
using ListBox = System.Windows.Controls.ListBox;
using Window = System.Windows.Window;

namespace 文字转语音.Views
{
    /// <summary>
    /// Works.xaml 的交互逻辑
    /// </summary>
    public partial class Works : UserControl
    {
        /// <summary>
        /// Currently highlighted lyric line; null means none yet, and the next LrcRoll call
        /// highlights the first entry of Lrcs and returns.
        /// </summary>
        public LrcModel foucslrc { get; set; } = null;
        /// <summary>
        /// Looked up among the open windows; used for the loading overlay during MP4 generation and
        /// for the VIP prompt.
        /// </summary>
        private MainWindow _mainWindow = (MainWindow)Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow);
        /// <summary>
        /// Set by PreDeleteWorks and read by DeleteWorks after the user confirms in the popup.
        /// </summary>
        private string preDeleteWorksId = string.Empty;
        /// <summary>
        /// URL and title are set by EditWorks or PreDownloadWorks, then read by the export actions,
        /// which act on whichever work was clicked last.
        /// </summary>
        private string preSaveWorksUrl = string.Empty;
        private string preSaveWorksName = string.Empty;
        /// <summary>
        /// Text of the work opened in EditWorks, passed on by EditWorksAgain.
        /// </summary>
        private string preEditWorksContent = string.Empty;
        /// <summary>
        /// 歌词列表
        /// </summary>
        private Collection<WorksModel> WorksList = new Collection<WorksModel>();
        //定时器
        DispatcherTimer dt;
        /// <summary>
        /// The media and slider handlers are added on the first open only.
        /// </summary>
        private bool handlersAdded;
        /// <summary>
        /// 歌词字典
        /// </summary>
        public Dictionary<double, LrcModel> Lrcs = new Dictionary<double, LrcModel>();
        /// <summary>
        /// 当前焦点歌词行数
        /// </summary>
        public int FoucsLrcLocation { get; set; } = -1;
        /// <summary>
        /// 普通歌词颜色
        /// </summary>
        public SolidColorBrush NoramlLrcColor = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// 焦点歌词颜色
        /// </summary>
        public SolidColorBrush FoucsLrcColor = new SolidColorBrush(Colors.Red);
        public Works()
        {
            InitializeComponent();
            // The list is not bound through this view model: SelecteWorks assigns
            // worksList.ItemsSource directly.
            DataContext = new WorksViewModel();
        }

        /// <summary>
        /// 编辑作品
        /// </summary>
        private async void EditWorks(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is the WorksModel of its list item.
            WorksModel worksModel = (sender as FrameworkElement).DataContext as WorksModel;
            preSaveWorksUrl = worksModel.url;
            preSaveWorksName = worksModel.title;
            preEditWorksContent = worksModel.text;
            anchorNameForWokrsdetail.Text = worksModel.anchorName;
            backgroundMusicNameForWokrsdetail.Text = worksModel.musicname;
            string lrcurl = worksModel.lrcUrl;
            // Uses the LrcProxyUrl setting when it is a non-empty string, otherwise the built-in
            // proxy base.
            string lrcProxy = UserInfo.GetSettingString("LrcProxyUrl") is { Length: > 0 } proxy ? proxy : "http://windows.voicestudio.example/oss";
            string url = lrcurl != null && lrcurl.Contains("com") ? lrcProxy + lrcurl.Split("com")[1] : null;
            HttpClient httpClient = new HttpClient();
            // The view is not switched when there is no lyric URL, so the list stays visible.
            if (url == null) { Growl.Info("作品已过期，请重新合成!"); return; }
            string str = "";
            try
            {
                // Any download failure is reported the same way as an expired work and leaves the
                // list view shown.
                str = await httpClient.GetStringAsync(url);
            }
            catch
            {
                Growl.Warning("作品已过期，请重新合成！");
                return;
            }
            // The detail view is shown only after the lyric text has arrived.
            showWorks.Visibility = Visibility.Collapsed;
            showEditWorks.Visibility = Visibility.Visible;

            LoadLrc(str);
            // A new timer is created on each open; GoBack stops the previous one before another
            // work can be opened.
            dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromSeconds(.5);
            dt.Tick += delegate (object a, EventArgs b) { LrcRoll(); };

            // Starts in the paused state, showing the play button.
            Play(false);
            me.Source = new Uri(worksModel.url);
            // Pause makes the new source load without playing; MediaOpened switches to Manual so
            // the Play and Pause buttons take effect.
            me.LoadedBehavior = MediaState.Pause;
            // The MediaElement and slider keep their handlers across openings, so adding them
            // again would run each handler more than once per event.
            if (handlersAdded)
            {
                return;
            }
            handlersAdded = true;
            me.MediaOpened += delegate (object s, RoutedEventArgs ev)
            {

                mttime.Text = me.NaturalDuration.TimeSpan.ToString(@"mm") + ":" + me.NaturalDuration.TimeSpan.ToString(@"ss");
                // The slider range is whole seconds built from the Minutes and Seconds components,
                // e.g. a 3:25 track gives 205.
                sd.Maximum = me.NaturalDuration.TimeSpan.Minutes * 60 + me.NaturalDuration.TimeSpan.Seconds;
                me.LoadedBehavior = MediaState.Manual;

            };
            // Releasing the slider seeks to its value and updates the highlight at once instead of
            // waiting for the next tick.
            sd.PreviewMouseLeftButtonUp += delegate (object a, MouseButtonEventArgs b)
            {
                var t = GetStime(sd.Value);
                me.Position = new TimeSpan(0, t.m, t.s);
                LrcRoll();
            };
            // Keeps the time text in step with the slider while dragging; LrcRoll setting sd.Value
            // also fires this.
            sd.ValueChanged += delegate (object a, RoutedPropertyChangedEventArgs<double> b)
            {
                var t = GetStime(sd.Value);
                var time = new TimeSpan(0, t.m, t.s);
                metime.Text = time.ToString(@"mm") + ":" + time.ToString(@"ss");
            };
        }
        //歌词滚动
        private void LrcRoll()
        {
            metime.Text = me.Position.ToString(@"mm") + ":" + me.Position.ToString(@"ss");
            // Slider value is the position's minute and second components in seconds, e.g. 01:05.7
            // gives 65.
            sd.Value = int.Parse(me.Position.ToString(@"mm")) * 60
                + int.Parse(me.Position.ToString(@"ss"));
            LrcRoll(me.Position.TotalMilliseconds);
        }
        //开始暂停按钮切换
        private void Play(bool s)
        {
            // true means playing: pbtn is hidden and sbtn is shown; false shows the opposite.
            if (s)
            {
                pbtn.Visibility = Visibility.Collapsed;
                sbtn.Visibility = Visibility.Visible;
            }
            else
            {
                pbtn.Visibility = Visibility.Visible;
                sbtn.Visibility = Visibility.Collapsed;
            }
        }
        //播放按钮点击
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Play(true);
            // The timer runs only while playing, so the highlight stays put when paused; dt exists
            // only after EditWorks has run.
            dt.Start();
            // Manual is needed for Play() to control the MediaElement.
            me.LoadedBehavior = MediaState.Manual;
            me.Play();

        }
        //暂停按钮点击
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Play(false);
            dt.Stop();
            me.Pause();
        }
        //时间格式转换
        public STime GetStime(double v)
        {
            STime sTime = new STime();
            // Convert.ToInt32 rounds to the nearest whole second (ties to even), then Minutes and
            // Seconds split it, e.g. 125.4 gives m 2 and s 5.
            TimeSpan span = new TimeSpan(0, 0, Convert.ToInt32(v));
            sTime.m = span.Minutes;
            sTime.s = span.Seconds;
            return sTime;
        }
        /// <summary>
        /// 加载LRC歌词
        /// </summary>
        public void LoadLrc(string lrcstr)
        {
            //按行拆分
            string[] sbstr = lrcstr.Split('\n');
            // Every line containing ":" is treated as a timed lyric; e.g. "[00:12.30]Hello"
            // becomes key 12300 ms with text "Hello", and the text is whatever follows the first
            // "]".
            foreach (var item in sbstr)
            {
                // Empty lines and lines without ":" are skipped and get no TextBlock.
                if (item.Length > 0 && item.IndexOf(":") != -1)
                {
                    //获取时间
                    TimeSpan span = GetTime(item);
                    //获取歌词
                    string text = item.Split(']')[1];
                    TextBlock tb = new TextBlock();
                    tb.Text = text;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.FontSize = 13;
                    tb.FontFamily = new FontFamily("微软雅黑");
                    tb.Opacity = .5;
                    // Only lines after the first get a top margin, so the list starts flush.
                    if (c_lrc_items.Children.Count > 0)
                    {
                        tb.Margin = new Thickness(0, 10, 0, 0);
                    }
                    // Keys are milliseconds; two lines with the same timestamp make Dictionary.Add
                    // throw. LrcRoll takes the last match in enumeration order, so lines are
                    // expected in time order.
                    Lrcs.Add(span.TotalMilliseconds, new LrcModel()
                    {
                        c_LrcTb = tb,
                        LrcText = text,
                        Time = span.TotalMilliseconds
                    });
                    this.c_lrc_items.Children.Add(tb);
                }
            }
        }
        /// <summary>
        /// 歌词滚动
        /// </summary>
        /// <param name="nowtime"></param>
        public void LrcRoll(double nowtime)
        {
            // First() needs at least one lyric line; on this first call the position is ignored
            // and only the first line is highlighted.
            if (foucslrc == null)
            {
                foucslrc = Lrcs.Values.First();
                foucslrc.c_LrcTb.Foreground = FoucsLrcColor;

                return;
            }
            // All lines whose start time has passed; the last is the current line, e.g. keys 0,
            // 5000, 9000 at 6200 ms select the 5000 line.
            var Lrclist = from m in Lrcs
                          where nowtime >= m.Key
                          select m;
            // Before the first timestamp nothing matches and the highlight is left unchanged.
            if (Lrclist.Count() > 0)
            {
                var lastModel = Lrclist.Last().Value;
                foucslrc.c_LrcTb.Foreground = NoramlLrcColor;
                foucslrc = lastModel;
                foucslrc.c_LrcTb.Foreground = FoucsLrcColor;
                // The view is recentred on every tick that finds a current line.
                ResetLrcviewScroll();
            }
        }
        /// <summary>
        /// 传出时间差
        /// </summary>
        public double DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            double diff = 0;

            try
            {
                TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
                TimeSpan ts = ts1 - ts2;
                ts1.Subtract(ts2).Duration();
                // Adds the Seconds and Milliseconds components, e.g. a 2.5 s difference gives 2 +
                // 500 = 502.
                diff = ts.Seconds + ts.Milliseconds;

            }
            catch
            {

            }
            return diff;

        }
        //回滚歌词条
        public void ResetLrcviewScroll()
        {

            // Position of the highlighted TextBlock within the lyric panel.
            Point p = foucslrc.c_LrcTb.TransformToVisual(c_lrc_items).Transform(new Point(0, 0));
            // Scrolls so the line sits about mid-view, e.g. Y 400 in a 300-high viewer gives 400 -
            // 150 + 10 = 260.
            double offset = p.Y - c_scrollviewer.ActualHeight / 2 + 10;
            c_scrollviewer.ScrollToVerticalOffset(offset);

        }
        //格式化时间
        public TimeSpan GetTime(string str)
        {
            // Expects "[mm:ss.xx]". The first field goes into minutes, the second into seconds,
            // and the fraction digits are hundredths. For example, "[01:05.50]" gives 1 min
            // 5.5 s, i.e. 65500 ms.
            string tstr = str.Substring(1, 8);
            // Substring(1, 8) needs at least nine characters, so shorter timed lines throw.
            int minutes = Convert.ToInt32(tstr.Split(':')[0]);
            int seconds = 0;
            int milliseconds = 0;
            // Without a "." the fraction is taken as zero milliseconds.
            if (tstr.Split(':')[1].IndexOf(".") != -1)
            {
                seconds = Convert.ToInt32(tstr.Split(':')[1].Split('.')[0]);
                milliseconds = Convert.ToInt32(tstr.Split(':')[1].Split('.')[1]) * 10;
            }
            else
            {
                seconds = Convert.ToInt32(tstr.Split(':')[1]);
            }

            return new TimeSpan(0, 0, minutes, seconds, milliseconds);
        }

        /// <summary>
        /// 删除作品
        /// </summary>
        private void PreDeleteWorks(object sender, MouseButtonEventArgs e)
        {
            WorksModel worksModel = (sender as FrameworkElement).DataContext as WorksModel;
            preDeleteWorksId = worksModel.id;
            // Closing first makes the popup reopen for the newly clicked item even if it was
            // already open.
            showDeleteWorksPopup.IsOpen = false;
            showDeleteWorksPopup.IsOpen = true;
        }
        /// <summary>
        /// 同意删除作品
        /// </summary>
        private async void DeleteWorks(object sender, RoutedEventArgs e)
        {
            showDeleteWorksPopup.IsOpen = false;
            // Request type "1" with the stored id; the list is reloaded only when status is "0",
            // other statuses change nothing on screen.
            JObject result = await RequestApi.managerUserWorks(new JObject()
            {
                {"type","1"},
                {"ID", preDeleteWorksId },
            });
            if ("0" == result["status"].ToString())
            {
                SelecteWorks();
            }
        }
        private void worksStatus(bool status)
        {
            // Both states hide the detail view; true shows the list, false shows the empty
            // placeholder.
            if (status)
            {
                showWorksList.Visibility = Visibility.Visible;
                showEditWorks.Visibility = Visibility.Collapsed;
                showNonWorks.Visibility = Visibility.Collapsed;
            }
            else
            {
                showWorksList.Visibility = Visibility.Collapsed;
                showEditWorks.Visibility = Visibility.Collapsed;
                showNonWorks.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 查询作品列表
        /// </summary>
        public async void SelecteWorks()
        {
            Collection<WorksModel> worksLists = new Collection<WorksModel>();
            // Without a stored user id no request is made and the placeholder is shown.
            if (UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
            {
                worksStatus(false);
                return;
            }
            // The AnchorDatas setting holds a JSON array of anchors with id and name, used to
            // resolve names below.
            JArray array = JsonConvert.DeserializeObject<JArray>(UserInfo.GetSettingString("AnchorDatas"));

            JArray AllWorks = (JArray)(await RequestApi.getUserWorks(null))["items"];
            // A response without "items" is shown as the empty placeholder.
            if (AllWorks == null)
            {
                worksStatus(false);
                return;
            }
            foreach (var work in AllWorks)
            {
                string anchorId = work["anchor"].ToString();
                string anchorName = "";
                // If fee contains a character in the 一-龻 range it is used as the anchor name;
                // otherwise the name comes from AnchorDatas by anchor id, staying empty when no id
                // matches.
                if (new Regex(@"[一-龻]").IsMatch(work["fee"].ToString()))
                {
                    anchorName = work["fee"].ToString();
                }
                else
                {
                    foreach (JObject anchorItem in array)
                    {
                        if (anchorItem["id"].ToString() == anchorId)
                        {
                            anchorName = anchorItem["name"].ToString();
                        }
                    }
                }
                // Each listed key must exist in every item, since a missing key indexes to null
                // and ToString then throws.
                worksLists.Add(new WorksModel(work["id"].ToString(), work["title"].ToString(), work["url"].ToString(), work["fee"].ToString(), work["text"].ToString(), work["speed"].ToString(), work["musicurl"].ToString(), work["musicname"].ToString(), work["anchor"].ToString(), work["anchorVolume"].ToString(), work["afterTextTime"].ToString(), work["beforeTextTime"].ToString(), work["loopTime"].ToString(), work["musicStartTime"].ToString(), work["musicEndTime"].ToString(), work["musicVolumeRatio"].ToString(), work["textInterval"].ToString(), work["textVolumeRatio"].ToString(), work["time"].ToString(), work["lrcUrl"].ToString(), work["anchorImgUrl"].ToString(), anchorName));
        }
            worksStatus(true);
            // A new collection replaces ItemsSource on every call, so a reload after delete shows
            // fresh data.
            worksList.ItemsSource = worksLists;
        }
        private void CloseShowDeleteWorksPopup(object sender, RoutedEventArgs e)
        {
            showDeleteWorksPopup.IsOpen = false;
        }

        /// <summary>
        /// 下载作品
        /// </summary>
        private async void PreDownloadWorks(object sender, MouseButtonEventArgs e)
        {
            WorksModel worksModel = (sender as FrameworkElement).DataContext as WorksModel;
            preSaveWorksName = worksModel.title;
            preSaveWorksUrl = worksModel.url;
            // Only records the target work and toggles the export popup; the chosen export action
            // does the rest.
            Save();
        }

        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            Play(false);
            this.me.LoadedBehavior = MediaState.Manual;
            this.me.Stop();   //播放时均采用stop()方式，不需要Position=new TimeSpan(0,0,0)，因为Stop方法也是调用了Position=new TimeSpan(0,0,0)
        }
        /// <summary>
        /// 返回我的作品
        /// </summary>
        public void GoBack(object sender, MouseButtonEventArgs e)
        {
            // Playback and its timer are stopped before the lyric lines are cleared, so no tick
            // highlights a removed line, and the next work starts from its first line.
            mediaElement_MediaEnded(null, null);
            // dt is null when no work has been opened yet.
            dt?.Stop();
            // Clearing the highlight makes the next opened work start from its first line.
            foucslrc = null;
            Lrcs.Clear();
            c_lrc_items.Children.Clear();
            showEditWorks.Visibility = Visibility.Collapsed;
            showWorks.Visibility = Visibility.Visible;
        }

        private void DownLoadWorks(object sender, RoutedEventArgs e)
        {
            Save();
        }
        /// <summary>
        /// Toggles the export popup, so a second click on a download control closes it.
        /// </summary>
        private void Save()
        {
            if (showExportPopup.IsOpen)
            {
                showExportPopup.IsOpen = false;
            }
            else
            {
                showExportPopup.IsOpen = true;
            }
        }
        private async void SaveWorkForMp3(object sender, RoutedEventArgs e)
        {
            showExportPopup.IsOpen = false;
            // "0" means neither VIP flag is set; CheckVip has already opened the VIP prompt.
            string status = CheckVip();
            if ("0" == status)
            {
                return;
            }
            PyeTools.DownloadSave(preSaveWorksUrl, "mp3", preSaveWorksName);

        }
        private async void SaveWorkForMp4(object sender, RoutedEventArgs e)
        {
            showExportPopup.IsOpen = false;
            string status = CheckVip();
            if ("0" == status)
            {
                return;
            }
            // Generation request with blank cover and image URLs and the work's audio URL; the
            // reply's mp4Url is downloaded.
            JObject reqParams = new JObject();
            reqParams.Add("coverUrl", " ");
            reqParams.Add("imageUrl", " ");
            reqParams.Add("musicUrl", preSaveWorksUrl);
            _mainWindow._loading.Visibility = Visibility.Visible;
            _mainWindow._loading.TextBox.Text = "正在生成Mp4文件";
            JObject result = await RequestApi.GenerateMp4(reqParams);
            // The loading overlay is hidden on both branches; a null reply is reported as a failed
            // download.
            if (result != null)
            {
                _mainWindow._loading.Visibility = Visibility.Collapsed;
                PyeTools.DownloadSave(result["mp4Url"].ToString(), "mp4", preSaveWorksName);
            }
            else
            {
                _mainWindow._loading.Visibility = Visibility.Collapsed;
                Growl.Info("作品下载失败，请联系客服");
            }
        }
        private void CopyUrl(object sender, RoutedEventArgs e)
        {
            showExportPopup.IsOpen = false;
            string status = CheckVip();
            if ("0" == status)
            {
                return;
            }
            // Copies the audio URL of the work last opened or chosen for download.
            Clipboard.SetText(preSaveWorksUrl);
            Growl.Info("作品链接已经复制，请在浏览器打开");
        }
        
        private string CheckVip()
        {
            // Either vipStatus or isinsvip equal to "1" passes the check.
            if (UserInfo.GetSettingString("vipStatus") != "1"&& UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ClickVip(null, null);
                return "0";
            }
            return "1";
        }
        private void EditWorksAgain(object sender, RoutedEventArgs e)
        {
            Data.TemplateContent = preEditWorksContent;
        }
        /// <summary>
        /// 切换页卡事件
        /// </summary>
        public event EventHandler<EventArgs> SelectedItemChanged;
        /// <summary>
        /// 切换页卡事件
        /// </summary>
        public void tv_Course_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only when a handler is subscribed is the detail view reset through GoBack and the
            // event forwarded; otherwise nothing happens.
            if (SelectedItemChanged != null)
            {
                GoBack(null, null);
                SelectedItemChanged(sender, e);
            }
        }

        //时间对象
        public class STime
        {
            /// <summary>
            /// Minute and second components filled by GetStime and used to build seek and display
            /// TimeSpans.
            /// </summary>
            public int m { get; set; }
            public int s { get; set; }
        }
    }
}
