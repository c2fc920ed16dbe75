/*
 * Runs the text-to-speech workspace page. The user edits text, inserts pause and pronunciation
 * markers, picks a voice anchor and background music, and sets loop options. Synth turns these
 * into one JSON request for RequestApi.Synth, then plays the audio, shows a QR code, downloads
 * subtitles or an MP4, or hands the MP3 URL to Save. param_, url_ and ossLrcUrl hold the last
 * whole-text request and its results, so an unchanged request is served without calling the
 * service again. selectText and selectSentence carry the editor selection into the pronunciation
 * and sentence-preview actions. medioStatus decides whether closing a picker popup stops playback.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Models;
using 文字转语音.Utils;
using 文字转语音.ViewModels;
using Growl = HandyControl.Controls.Growl;
namespace 文字转语音.Views;

/// <summary>
/// WorkSpace.xaml 的交互逻辑
/// </summary>
public partial class WorkSpace : UserControl
{

    private WorkSpaceViewModel _workSpaceViewModel = new WorkSpaceViewModel();

    /// <summary>
    /// Holds the synthData JObject of the last successful whole-text request. Synth compares its
    /// ToString() with each new request to decide whether it can reuse url_ and ossLrcUrl instead
    /// of synthesizing again.
    /// </summary>
    private object param_ = null;

    //背景音乐URL
    private string bgMusic = "";

    /// <summary>
    /// MP3 URL returned for the request kept in param_. Cached playback, QR and MP4 paths read it,
    /// and Save receives it through Synth("2").
    /// </summary>
    private string url_ = "";

    /// <summary>
    /// Subtitle URL returned with url_. The subtitle download reads it, and Save uploads it right
    /// after Synth("2") sets or reuses it.
    /// </summary>
    private string ossLrcUrl = "";

    //暂存文本中选中的内容
    private string selectText = "";

    //暂存文本中的句子
    private string selectSentence = "";

    /// <summary>
    /// Resolved once, when the control is constructed, as the first open MainWindow, or null if
    /// none is open. It is used for the login and VIP prompts, the loading overlays and menu
    /// navigation.
    /// </summary>
    private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

    //独立的计时器
    private System.Windows.Threading.DispatcherTimer timer;

    //定义媒体状态 0播放空闲 1播放中 2试听中
    private string medioStatus = "0";

    /// <summary>
    /// Sets up the slider timer and the text length limit, follows template-content changes, and
    /// installs the view model used by the XAML bindings.
    /// </summary>
    public WorkSpace()
    {
        InitializeComponent();
        // Ticks once a second to move medioSlider to the playback position. Only the
        // fresh-synthesis playback path in Synth starts it.
        timer = new System.Windows.Threading.DispatcherTimer();
        timer.Interval = TimeSpan.FromMilliseconds(1000);
        timer.Tick += updateSliderValue;

        // Applies the length limit for the current account here. The method is public so it can be
        // applied again when the account changes.
        UpdateSvipRights();

        //监听回到预置页面是否需要更新预置内容
        Data.propertyChangedHandler_templateContent += delegate (string val) {
            // Whenever the shared template content changes, the editor's whole text is replaced
            // with the new value.
            this.text.Text = val;
        };

        // The bindings for anchor, and therefore anchorInfo.Tag, resolve against this
        // instance. Every synthesis reads the chosen voice from that Tag.
        this.DataContext = new WorkSpaceViewModel();
    }

    /// <summary>
    /// Sets the editor limit and its visible label from the stored "isinsvip" setting. "1" allows
    /// 10000 characters, and any other value, including an empty string, allows 5000.
    /// </summary>
    public void UpdateSvipRights()
    {
        if ("1" == UserInfo.GetSettingString("isinsvip"))
        {
            this.text.MaxLength = 10000;
            textMaxLength.Text = "10000";
        }
        else
        {
            this.text.MaxLength = 5000;
            textMaxLength.Text = "5000";
        }
    }


    private void ShowDubbingAnchorPopup(object sender, RoutedEventArgs e)
    {
        // Closing before opening makes a click always end with the popup freshly opened, even if
        // it was already open. The same pattern recurs for the other popups.
        this.showDubbingAnchorPopup.IsOpen = false;
        this.showDubbingAnchorPopup.IsOpen = true;
    }

    private void closeShowDubbingAnchorPopup(object sender, RoutedEventArgs e)
    {
        this.showDubbingAnchorPopup.IsOpen = false;
        this.showSvipAnchorPopup.IsOpen = false;
    }

    /// <summary>
    /// Handles a click on a background-music item. The item is read from the clicked element's
    /// DataContext. Its name goes into tip12 and selectBgm, and its url into bgMusic, which Synth
    /// and Save send.
    /// </summary>
    private void CloseShowBackgroundMusicPopup(object sender, MouseButtonEventArgs e)
    {
        // A tip12 text of "背景音乐" means no music is chosen yet (CloseBgm restores it). Only on that
        // first pick does the panel switch to its with-music layout, with text looping turned off.
        if (this.tip12.Text == "背景音乐")
        {
            preSelectBgm.Visibility = Visibility.Hidden;
            changeBgm.Visibility = Visibility.Visible;
            removeBgm.Visibility = Visibility.Visible;
            CloseTextCycle(null, null);
            textCycle.Visibility = Visibility.Visible;
            showTextCycle.Visibility = Visibility.Hidden;
            showCycleTimes.Visibility = Visibility.Hidden;
            showAfterText.Visibility = Visibility.Hidden;
            showBeforeText.Visibility = Visibility.Hidden;
            showAnchorVoiceLow.Visibility = Visibility.Hidden;
            showAnchorVoice.Visibility = Visibility.Visible;
            showBgmVoice.Visibility = Visibility.Visible;
        }
        this.showBackgroundMusicPopup.IsOpen = false;
        removeBgm.Visibility = Visibility.Visible;
        bgmSetLine.Visibility = Visibility.Visible;
        BackgroundMusicModel backgroundMusicModel = ((FrameworkElement)sender).DataContext as BackgroundMusicModel;
        this.tip12.Text = backgroundMusicModel.name;
        this.selectBgm.Text = backgroundMusicModel.name;
        bgMusic = backgroundMusicModel.url;
    }

    private void tips1_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.insertPausePopup.IsOpen = true;
    }

    /// <summary>
    /// Placeholder action that only shows an "in development" notice.
    /// </summary>
    private void tips_Click(object sender, RoutedEventArgs e)
    {
        Growl.Info("功能开发中...");
    }

    private void ShowBackgroundMusicPopup(object sender, MouseButtonEventArgs e)
    {
        this.showBackgroundMusicPopup.IsOpen = false;
        this.showBackgroundMusicPopup.IsOpen = true;
    }

    private void ShowBackgroundMusicPopup(object sender, RoutedEventArgs e)
    {
        this.showBackgroundMusicPopup.IsOpen = false;
        this.showBackgroundMusicPopup.IsOpen = true;
    }

    /// <summary>
    /// Each of the nine pause handlers closes the popup and inserts a bracketed duration marker at
    /// the caret. For example, with the caret at 3 in "你好世界", this one gives "你好世[0.1秒]界".
    /// </summary>
    private void selectInsertPause1_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[0.1秒]");
    }

    private void selectInsertPause2_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[0.2秒]");
    }

    private void selectInsertPause3_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[0.3秒]");
    }

    private void selectInsertPause4_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[0.5秒]");
    }

    private void selectInsertPause5_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[1秒]");
    }

    private void selectInsertPause6_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[2秒]");
    }

    private void selectInsertPause7_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[3秒]");
    }

    private void selectInsertPause8_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[5秒]");
    }
    private void selectInsertPause9_Click(object sender, RoutedEventArgs e)
    {
        this.insertPausePopup.IsOpen = false;
        this.text.Text = this.text.Text.Insert(this.text.SelectionStart, "[10秒]");
    }

    /// <summary>
    /// Main preview button. It requires non-empty text and a logged-in user, and blocks a gold
    /// (issvip) anchor for non-SVIP users, before starting synthesis mark "0". The returned task is
    /// not awaited.
    /// </summary>
    private void PrePlay(object sender, RoutedEventArgs e)
    {
        if ("" == this.text.Text)
        {
            Growl.Info("请输入配音内容");
            return;
        }
        if (UserInfo.GetSettingString("userid").Length == 0)
        {
            showSynthPopup.IsOpen = false;
            _mainWindow.ClickLogin(null, null);
            return;
        }

        DubbingAnchorModel dubbingAnchorModel = (DubbingAnchorModel)anchorInfo.Tag;
        if ("1" == dubbingAnchorModel.issvip)//金牌主播，非VIP无法试听
        {
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                showSvipAnchorPopup.IsOpen = true;
                // Only hides the synthesis popup's content instead of closing it, so the SVIP
                // prompt is shown in its place.
                showSynthPopup.Visibility = Visibility.Hidden;
                return;
            }
        }
        Synth("0");
    }

    /// <summary>
    /// Sample-text preview from the SVIP prompt. Mark "1" cuts the text to its first 100
    /// characters, so a 250-character text is synthesized as characters 0 to 99.
    /// </summary>
    private void AuditionButton(object sender, RoutedEventArgs e)
    {
        showSvipAnchorPopup.IsOpen = false;
        Synth("1");
    }

    /// <summary>
    /// 点击手机查看
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ClickMobile(object sender, MouseButtonEventArgs e)
    {
        // The QR-code path checks only for non-empty text, not login or anchor level, before
        // calling Synth("4").
        if ("" == this.text.Text)
        {
            Growl.Info("请输入配音内容");
            return;
        }
        Synth("4");
    }

    /// <summary>
    /// 点击下载字幕
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void ClickCaption(object sender, MouseButtonEventArgs e)
    {
        if ("" == this.text.Text)
        {
            Growl.Info("请输入配音内容");
            return;
        }
        // Subtitle download needs either the VIP flag or the SVIP flag set to "1". Otherwise the
        // main window's VIP page opens.
        if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
        {
            _mainWindow.ClickVip(null, null);
        }
        else
        {
            Synth("5");
        }
    }

    /// <summary>
    /// 点击下载Mp4
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void ClickSaveMp4(object sender, MouseButtonEventArgs e)
    {
        if ("" == this.text.Text)
        {
            Growl.Info("请输入配音内容");
            return;
        }
        // MP4 checks run in order. SVIP users go straight to synthesis. A gold anchor otherwise
        // needs SVIP. Any other anchor needs VIP, and without it the VIP page opens.
        DubbingAnchorModel dubbingAnchorModel = (DubbingAnchorModel)anchorInfo.Tag;
        if ("1" == UserInfo.GetSettingString("isinsvip"))
        {
            Synth("6");
            return;
        }
        if ("1" == dubbingAnchorModel.issvip)
        {
            Growl.Info("金牌主播需要开通Svip");
            _mainWindow.showSvip();
            return;
        }
        if ("1" == UserInfo.GetSettingString("vipStatus"))
        {
            Synth("6");
        }
        else
        {
            _mainWindow.ClickVip(null, null);
        }
    }

    /// <summary>
    /// 音频合成
    /// </summary>
    /// <param name="mark"> 0：试听合成,,1:范文试听合成 , 2:作品保存,3:试听单句合成  4:生成二维码  5:下载歌词 ,6: 下载mp4 </param>
    private async Task<string> Synth(string mark)
    {
        // The editor text passes through FilterTextUtil before any length cut or sentence swap.
        string text = FilterTextUtil.filterText(this.text.Text);

        // The length test uses the trimmed text, but the cut uses the untrimmed text. Trimmed
        // length above 100 guarantees the untrimmed string is long enough for Substring.
        if ("1" == mark && text.Trim().Length > 100)
        {
            text = text.Substring(0, 100);
        }
        // When the stored selection is blank, a sentence preview falls back to the whole filtered
        // text.
        if ("3" == mark && selectSentence.Trim().Length > 0)
        {
            text = selectSentence;
        }

        // Save (mark 2) shows the main window's own loading overlay, so the page's play buttons
        // are left as they are.
        if ("2" != mark)
        {
            prePlay.Visibility = Visibility.Hidden;
            prePlay_.Visibility = Visibility.Hidden;
            playLoading.Visibility = Visibility.Visible;
            playLoading_.Visibility = Visibility.Visible;
        }

        DubbingAnchorModel dubbingAnchorModel = (DubbingAnchorModel)anchorInfo.Tag;

        // Loop and mix settings are copied as text from the boxes, which TextBox_LostFocus keeps
        // as plain integers.
        JObject loopPlay = new JObject();
        loopPlay.Add("afterTextTime", this.afterText.Text);
        loopPlay.Add("beforeTextTime", this.beforeText.Text);
        // A loop count of "0" means unlimited and is sent as "-1". Any other count is sent
        // unchanged.
        if ("0" == this.cycleTimes.Text)//无限循环
        {
            loopPlay.Add("loopTime", "-1");
        }
        else
        {
            loopPlay.Add("loopTime", this.cycleTimes.Text);
        }
        loopPlay.Add("musicEndTime", -1);//背景音乐结束时间
        loopPlay.Add("musicStartTime", 0);
        loopPlay.Add("musicVolumeRatio", this.bgmVoice.Value.ToString());//背景音量
        // An interval of "0" is sent as "1", so the service never receives a zero interval.
        loopPlay.Add("textInterval", this.cycleInterval.Text == "0" ? "1" : this.cycleInterval.Text);//文本间隔感
        loopPlay.Add("textVolumeRatio", this.anchorVoice.Value.ToString());// 主播音量

        JObject synthData = new JObject();
        synthData.Add("advance", loopPlay);
        synthData.Add("anchor", dubbingAnchorModel.id);
        synthData.Add("anchorVolume", 100);
        // Maps the speed slider linearly: value 0.5 sends 0, 1.0 sends 50 and 1.5 sends 100.
        synthData.Add("speed", Convert.ToInt32((this.speechSpeed.Value * 100) - 50));

        synthData.Add("text", text);
        synthData.Add("bgMusic", bgMusic);


        synthData.Add("gender", dubbingAnchorModel.gender);
        // Anchors without samples are sent as non-emotional, with empty degree and style.
        // Otherwise the first sample's degree and style are used.
        synthData.Add("isEmotion", dubbingAnchorModel.sample == null ? 0 : 1);
        synthData.Add("degree", dubbingAnchorModel.sample == null ? "" : dubbingAnchorModel.sample[0].degree);
        synthData.Add("style", dubbingAnchorModel.sample == null ? "" : dubbingAnchorModel.sample[0].style);


        // Unix seconds, used only as the file-name prefix for the subtitle and MP4 downloads.
        int time = (int)new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();


        //如果是试听单句或者合成都不需要重新合成音频再次播放
        if (param_ != null && param_.ToString() == synthData.ToString() && mark != "3")
        {
            if ("4" == mark)
            {
                mobilePopup.IsOpen = true;
                erImage.Source = CreateEr.Create(url_);

                playLoading.Visibility = Visibility.Hidden;
                prePlay.Visibility = Visibility.Visible;
                playLoading_.Visibility = Visibility.Hidden;
                prePlay_.Visibility = Visibility.Visible;
            }
            else if ("5" == mark)
            {
                PyeTools.DownloadSave(ossLrcUrl, "lrc", time.ToString() + "字幕");
                playLoading.Visibility = Visibility.Hidden;
                prePlay.Visibility = Visibility.Visible;
                playLoading_.Visibility = Visibility.Hidden;
                prePlay_.Visibility = Visibility.Visible;
            }
            else if ("6" == mark)
            {
                playLoading.Visibility = Visibility.Hidden;
                prePlay.Visibility = Visibility.Visible;
                playLoading_.Visibility = Visibility.Hidden;
                prePlay_.Visibility = Visibility.Visible;
                DownMp4(url_,time);
            }
            else
            {
                // Save gets the cached MP3 URL without touching playback or button state.
                if ("2" == mark)  return url_;
                mediaElement.Source = new Uri(url_);
                mediaElement.Play();
                medioStatus = "1";
                playLoading.Visibility = Visibility.Hidden;
                playLoading_.Visibility = Visibility.Hidden;//试听按钮
                playing.Visibility = Visibility.Visible;
                playing_.Visibility = Visibility.Visible;//试听按钮
            }
            return null;
        }

        // A null response, or one without "ossMp3Url", counts as failure. Buttons are restored
        // (except for Save) and null is returned.
        JObject jObject = await RequestApi.Synth(synthData);
        if (jObject?["ossMp3Url"] == null)
        {
            if ("2" != mark)
            {
                playLoading.Visibility = Visibility.Hidden;
                playLoading_.Visibility = Visibility.Hidden;
                prePlay.Visibility = Visibility.Visible;
                prePlay_.Visibility = Visibility.Visible;
            }
            Growl.Info("合成失败，请稍后重试或联系客服.");
            return null;
        }
        string ossMp3Url = jObject["ossMp3Url"].ToString();
        // Only whole-text requests become the reuse key, with their mp3 and subtitle URLs, so
        // previewing a single sentence (mark 3) never replaces them. The key is stored only once
        // the request has succeeded. Save reads ossLrcUrl right after Synth("2").
        if (mark != "3")
        {
            param_ = synthData;
            url_ = ossMp3Url;
            ossLrcUrl = jObject["ossLrcUrl"].ToString();//字幕
        }

        if ("2" == mark)
        {
            return ossMp3Url;
        }
        else if ("4" == mark)
        {
            mobilePopup.IsOpen = true;
            erImage.Source = CreateEr.Create(ossMp3Url);

            playLoading.Visibility = Visibility.Hidden;
            prePlay.Visibility = Visibility.Visible;
            playLoading_.Visibility = Visibility.Hidden;
            prePlay_.Visibility = Visibility.Visible;
        }
        else if ("5" == mark)
        {
            PyeTools.DownloadSave(ossLrcUrl, "lrc", time.ToString() + "字幕");
            playLoading.Visibility = Visibility.Hidden;
            prePlay.Visibility = Visibility.Visible;
            playLoading_.Visibility = Visibility.Hidden;
            prePlay_.Visibility = Visibility.Visible;
        }
        else if ("6" == mark)
        {
            playLoading.Visibility = Visibility.Hidden;
            prePlay.Visibility = Visibility.Visible;
            playLoading_.Visibility = Visibility.Hidden;
            prePlay_.Visibility = Visibility.Visible;
            // url_ was just set to this response's MP3 URL (mark 6 is not 3), so the MP4 is built
            // from the fresh audio.
            DownMp4(url_, time);
        }
        else
        {
            mediaElement.Source = new Uri(ossMp3Url);
            mediaElement.Play();
            medioStatus = "1";
            // Starts the slider timer. The slider maximum is set separately, when the media opens.
            timer.Start();
            playLoading.Visibility = Visibility.Hidden;
            playLoading_.Visibility = Visibility.Hidden;
            playing.Visibility = Visibility.Visible;
            playing_.Visibility = Visibility.Visible;
        }
        return null;
    }

    /// <summary>
    /// 文字合成Mp4
    /// </summary>
    /// <param name="url">素材url</param>
    /// <param name="time">时间戳名称</param>
    private async void DownMp4(string url,int time)
    {
        JObject synthData = new JObject();
        synthData.Add("coverUrl", " ");
        synthData.Add("imageUrl", " ");
        synthData.Add("musicUrl", url);
        _mainWindow._loading.Visibility = Visibility.Visible;
        _mainWindow._loading.TextBox.Text = "正在生成Mp4文件";
        JObject jObject = await RequestApi.GenerateMp4(synthData);
        if (jObject != null)
        {
            _mainWindow._loading.Visibility = Visibility.Hidden;
            PyeTools.DownloadSave(jObject["mp4Url"].ToString(), "mp4", time.ToString() + "1");
        }
        else
        {
            _mainWindow._loading.Visibility = Visibility.Hidden;
            Growl.Info("作品下载失败，请联系客服");
        }
    }
    /// <summary>
    /// 获取合成时长（秒）
    /// </summary>
    /// <returns></returns>
    public int GetDubbingTotalTime()
    {
        // Combines the Minutes and Seconds components of the loaded media's length. A 2:05 clip
        // gives 125.
        return mediaElement.NaturalDuration.TimeSpan.Minutes * 60 + mediaElement.NaturalDuration.TimeSpan.Seconds;
    }

    /// <summary>
    ///  实时修改滑块进度
    /// </summary>
    public void MedioSliderChange()
    {
        // Formats the position with the "mm" and "ss" TimeSpan formats and parses each part back.
        // 1:05 gives 65 on the slider.
        this.medioSlider.Value = int.Parse(mediaElement.Position.ToString("mm")) * 60 + int.Parse(mediaElement.Position.ToString("ss"));
    }




    /// <summary>
    /// Returns both play-button sets to their idle look when playback finishes.
    /// </summary>
    private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
    {
        playing.Visibility = Visibility.Hidden;
        playing_.Visibility = Visibility.Hidden;
        playLoading.Visibility = Visibility.Hidden;
        playLoading_.Visibility = Visibility.Hidden;
        prePlay.Visibility = Visibility.Visible;
        prePlay_.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Pause button. Pausing keeps the position, so a later Play on the same source resumes from
    /// there.
    /// </summary>
    private void Playing(object sender, RoutedEventArgs e)
    {
        mediaElement.Pause();
        playing.Visibility = Visibility.Hidden;
        playing_.Visibility = Visibility.Hidden;
        playLoading.Visibility = Visibility.Hidden;
        playLoading_.Visibility = Visibility.Hidden;
        prePlay.Visibility = Visibility.Visible;
        prePlay_.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// When music is chosen and loop-to-end is checked, reopening the popup re-runs
    /// TextCycleChecked. This resets the loop boxes to 0, 0 and 1.
    /// </summary>
    private void ShowSynthPopup(object sender, MouseButtonEventArgs e)
    {
        this.showSynthPopup.IsOpen = true;
        if (this.tip12.Text != "背景音乐")
        {
            if (textCycleToEnd.IsChecked == true)
            {
                TextCycleChecked(null, null);
            }
        }
    }

    /// <summary>
    /// 预保存
    /// </summary>
    private void PreSave(object sender, RoutedEventArgs e)
    {
        if ("" == this.text.Text)
        {
            Growl.Info("请输入配音内容");
            return;
        }

        if (UserInfo.GetSettingString("userid").Length == 0)
        {
            showSynthPopup.IsOpen = false;
            _mainWindow.ClickLogin(null, null);
            return;
        }

        DubbingAnchorModel dubbingAnchorModel = (DubbingAnchorModel)anchorInfo.Tag;
        if ("1" == dubbingAnchorModel.issvip)//金牌主播，需要开通SVIP
        {
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                showSvipAnchorPopup.IsOpen = true;
                return;
            }
        }
        //把作品的文本转格式作为作品名称
        string worksNameStr = this.text.Text.Replace("\r\n", "").Trim();
        if ("" == worksNameStr)
        {
            Growl.Info("请输入作品名称");
            return;
        }

        // The suggested name is its first 8 characters; anything shorter is used whole.
        if (worksNameStr.Length >= 8)
        {
            this.worksName.Text = worksNameStr.Substring(0, 8);
        }
        else
        {
            this.worksName.Text = worksNameStr;
        }

        this.showSynthPopup.IsOpen = false;
        this.showSaveNamePopup.IsOpen = true;
    }

    /// <summary>
    /// 保存作品
    /// </summary>
    private async void Save(object sender, RoutedEventArgs e)
    {
        if (this.worksName.Text.Trim() == "")
        {
            Growl.Info("请输入作品名");
            return;
        }

        //记录合成时的选择
        this.showSaveNamePopup.IsOpen = false;
        this._mainWindow.synthLoading.Visibility = Visibility.Visible;
        var ossMp3Url = await Synth("2");
        if (ossMp3Url == null)
        {
            this._mainWindow.synthLoading.Visibility = Visibility.Hidden;
            return;
        }

        JObject files = new JObject();
        JArray array = new JArray();
        // Upload order matters: the reply's "ossUrl" array is read by position, with index 0 as
        // the MP3 and index 1 as the subtitle.
        array.Add(ossMp3Url);
        array.Add(ossLrcUrl);
        files.Add("files", array);
        JObject jObject = await RequestApi.uploadFileToOss(files);
        string url = jObject["ossUrl"][0].ToString();
        string lrcUrl = jObject["ossUrl"][1].ToString();

        DubbingAnchorModel dubbingAnchorModel = (DubbingAnchorModel)anchorInfo.Tag;

        JObject reqData = new JObject();

        reqData.Add("title", this.worksName.Text);
        reqData.Add("url", url);
        reqData.Add("lrcUrl", lrcUrl);
        reqData.Add("speed", Convert.ToInt32((this.speechSpeed.Value * 100) - 50));
        reqData.Add("musicName", this.tip12.Text == "背景音乐" ? "" : this.tip12.Text);
        reqData.Add("musicUrl", bgMusic);
        // The text is filtered again here, so the saved text matches what Synth sent for a
        // whole-text request.
        reqData.Add("text", FilterTextUtil.filterText(this.text.Text));
        reqData.Add("anchor", dubbingAnchorModel.id);
        reqData.Add("afterTextTime", this.afterText.Text);
        reqData.Add("beforeTextTime", this.beforeText.Text);
        if ("0" == this.cycleTimes.Text)//无限循环
        {
            reqData.Add("loopTime", "-1");
        }
        else
        {
            reqData.Add("loopTime", this.cycleTimes.Text);
        }
        reqData.Add("musicEndTime", "-1");//背景音乐结束时间
        reqData.Add("musicStartTime", 0);
        reqData.Add("musicVolumeRatio", this.bgmVoice.Value);//背景音量
        reqData.Add("textInterval", this.cycleInterval.Text == "0" ? "1" : this.cycleInterval.Text);//文本间隔感
        reqData.Add("textVolumeRatio", this.anchorVoice.Value);// 主播音量

        reqData.Add("stopSeconds", "1");//停顿秒数 丢弃
        reqData.Add("type", "0");//作品
        reqData.Add("fee", dubbingAnchorModel.name);//主播名称

        JObject obj = await RequestApi.managerUserWorks(reqData);
        if ("0" == obj?["status"]?.ToString())
        {
            showToastPopup.IsOpen = false;
            Growl.Success("作品【" + this.worksName.Text + "】保存成功");
            this._mainWindow.synthLoading.Visibility = Visibility.Hidden;
            _mainWindow.checkedMenu4(null, null);
        }
        else
        {
            this._mainWindow.synthLoading.Visibility = Visibility.Hidden;
            Growl.Info("作品保存失败，请稍后重试");
        }

    }

    /// <summary>
    /// Enter in the name box saves. Save ignores its sender and args, so nulls are passed.
    /// </summary>
    private async void SaveForKeyOfEnter(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            Save(null, null);
        }
    }

    /// <summary>
    /// Returns the music section to its no-music state. Restoring tip12 to "背景音乐" is the marker
    /// other handlers check, and the empty bgMusic is what the requests then send.
    /// </summary>
    private void CloseBgm(object sender, MouseButtonEventArgs e)
    {
        preSelectBgm.Visibility = Visibility.Visible;
        removeBgm.Visibility = Visibility.Hidden;
        changeBgm.Visibility = Visibility.Hidden;
        bgmSetLine.Visibility = Visibility.Hidden;
        CloseTextCycle(null, null);
        textCycle.Visibility = Visibility.Hidden;
        showTextCycle.Visibility = Visibility.Hidden;
        showCycleTimes.Visibility = Visibility.Hidden;
        showCycleInterval.Visibility = Visibility.Hidden;
        showAfterText.Visibility = Visibility.Hidden;
        showBeforeText.Visibility = Visibility.Hidden;
        showAnchorVoiceLow.Visibility = Visibility.Hidden;
        showAnchorVoice.Visibility = Visibility.Visible;
        showBgmVoice.Visibility = Visibility.Hidden;
        this.tip12.Text = "背景音乐";
        this.selectBgm.Text = "添加背景音乐";
        bgMusic = "";
    }

    /// <summary>
    /// Rejects any typed text that does not parse as an int. "5" is accepted, while "a" and a lone
    /// "-" are dropped.
    /// </summary>
    private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        try
        {
            int.Parse(e.Text ?? "");
        }
        catch (FormatException ex)
        {
            e.Handled = true;
        }
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        try
        {
            // All four boxes are normalized together, so "007" becomes "7". If the box that was
            // left fails to parse (empty, or too large for an int), only that box is reset to its
            // starting value: "1" for cycleTimes and afterText, "0" for the others.
            int times = int.Parse(this.cycleTimes.Text);
            int interval = int.Parse(this.cycleInterval.Text);
            int after = int.Parse(this.afterText.Text);
            int before = int.Parse(this.beforeText.Text);
            this.cycleTimes.Text = times.ToString();
            this.cycleInterval.Text = interval.ToString();
            this.afterText.Text = after.ToString();
            this.beforeText.Text = before.ToString();
        }
        catch (Exception ex) when (ex is FormatException || ex is OverflowException)
        {
            ((TextBox)sender).Text = sender == this.cycleTimes || sender == this.afterText ? "1" : "0";
        }
    }

    private void RadioButton_Click(object sender, RoutedEventArgs e)
    {

    }

    private void textCycle_Click(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Loop-to-end mode sets the count to "0" (sent as unlimited), the after-text value to "0" and
    /// the interval to "1", and shows only the interval box.
    /// </summary>
    private void TextCycleChecked(object sender, RoutedEventArgs e)
    {
        textCycleToEnd.IsChecked = true;
        showCycleInterval.Visibility = Visibility.Visible;
        showCycleTimes.Visibility = Visibility.Hidden;
        showAfterText.Visibility = Visibility.Hidden;
        this.cycleTimes.Text = "0";
        this.afterText.Text = "0";
        this.cycleInterval.Text = "1";
    }
    /// <summary>
    /// Fixed-count mode restores count "1", after-text "1" and interval "0". Synth still sends that
    /// interval as "1".
    /// </summary>
    private void TextCycleUnchecked(object sender, RoutedEventArgs e)
    {
        textCycleToEnd.IsChecked = false;
        showCycleInterval.Visibility = Visibility.Hidden;
        showCycleTimes.Visibility = Visibility.Visible;
        showAfterText.Visibility = Visibility.Visible;
        this.cycleTimes.Text = "1";
        this.afterText.Text = "1";
        this.cycleInterval.Text = "0";
    }
    private void ShowSvipPopup(object sender, RoutedEventArgs e)
    {
        showSvipAnchorPopup.IsOpen = false;
        _mainWindow.showSvip();
    }

    /// <summary>
    /// Counts characters with line breaks removed and the ends trimmed. " 你好\r\n世界 " shows 4.
    /// </summary>
    private void text_TextChanged(object sender, TextChangedEventArgs e)
    {
        if ("" == this.text.Text)
        {
            this.textCount.Text = "0";
            return;
        }
        string str = this.text.Text.Replace("\r\n", "");
        this.textCount.Text = str.Trim().Length.ToString();
    }

    /// <summary>
    /// Plays the anchor's sample URL. medioStatus "2" lets the picker popups stop it on close. The
    /// play buttons stay idle because this is not synthesized output.
    /// </summary>
    private void Audition(object sender, RoutedEventArgs e)
    {
        DubbingAnchorModel dubbingAnchorModel = (sender as FrameworkElement).DataContext as DubbingAnchorModel;
        mediaElement.Source = new Uri(dubbingAnchorModel.url);
        mediaElement.Play();
        prePlay.Visibility = Visibility.Visible;
        playLoading.Visibility = Visibility.Hidden;
        playing.Visibility = Visibility.Hidden;
        prePlay_.Visibility = Visibility.Visible;
        playLoading_.Visibility = Visibility.Hidden;
        playing_.Visibility = Visibility.Hidden;
        medioStatus = "2";
    }

    /// <summary>
    /// Same as Audition, but the URL comes from an emotional sample bound to the clicked element.
    /// </summary>
    private void AuditionEmotionalAnchor(object sender, RoutedEventArgs e)
    {
        DubbingAnchorSampleModel dubbingAnchorSampleModel = (sender as FrameworkElement).DataContext as DubbingAnchorSampleModel;
        mediaElement.Source = new Uri(dubbingAnchorSampleModel.url);
        mediaElement.Play();
        prePlay.Visibility = Visibility.Visible;
        playLoading.Visibility = Visibility.Hidden;
        playing.Visibility = Visibility.Hidden;
        prePlay_.Visibility = Visibility.Visible;
        playLoading_.Visibility = Visibility.Hidden;
        playing_.Visibility = Visibility.Hidden;
        medioStatus = "2";
    }

    private void MyCollection(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Shows the clicked anchor's index in a message box.
    /// </summary>
    private void Collect(object sender, MouseButtonEventArgs e)
    {
        DubbingAnchorModel dubbingAnchorModel = (sender as FrameworkElement).DataContext as DubbingAnchorModel;
        MessageBox.Show(dubbingAnchorModel.index.ToString());
    }

    /// <summary>
    /// Custom music upload needs login (a blank or whitespace user id counts as logged out) and VIP
    /// or SVIP. UpdateFile reports "FileNameIsNo" when no file was taken, and the page is then left
    /// unchanged.
    /// </summary>
    private void PreUploadBackgroundMusic(object sender, RoutedEventArgs e)
    {
        if (UserInfo.GetSettingString("userid").Trim().Length == 0)
        {
            showBackgroundMusicPopup.IsOpen = false;
            showSynthPopup.IsOpen = false;
            _mainWindow.ClickLogin(null, null);
            return;
        }

        if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
        {
            showBackgroundMusicPopup.IsOpen = false;
            _mainWindow.ClickVip(null, null);
            return;
        }

        Dictionary<string, string> map = UpdateFile.UpdateSingleType("mp3");
        string fileName = map["FileName"];
        if (fileName != "FileNameIsNo")
        {
            this.showBackgroundMusicPopup.IsOpen = false;
            removeBgm.Visibility = Visibility.Visible;
            showTextCycle.Visibility = Visibility.Visible;
            showCycleTimes.Visibility = Visibility.Visible;
            showAfterText.Visibility = Visibility.Visible;
            showBeforeText.Visibility = Visibility.Visible;
            showAnchorVoiceLow.Visibility = Visibility.Visible;
            showAnchorVoice.Visibility = Visibility.Visible;
            showBgmVoice.Visibility = Visibility.Visible;
            this.tip12.Text = map["FileName"];
            this.selectBgm.Text = map["FileName"];
            // The uploaded file's URL becomes bgMusic, just like a list pick.
            bgMusic = map["FileUrl"];
        }
    }

    /// <summary>
    /// 切换页面（重置一些状态）
    /// </summary>
    public void Switch()
    {
        mediaElement.Stop();

        prePlay.Visibility = Visibility.Visible;
        playLoading.Visibility = Visibility.Hidden;
        playing.Visibility = Visibility.Hidden;
        prePlay_.Visibility = Visibility.Visible;
        playLoading_.Visibility = Visibility.Hidden;
        playing_.Visibility = Visibility.Hidden;
        CloseShowSynthPopup(null, null);
    }


    /// <summary>
    /// Plays a background-music entry as a sample (medioStatus "2"), so closing the music popup
    /// stops it.
    /// </summary>
    private void AuditionBackgroundMusic(object sender, RoutedEventArgs e)
    {
        BackgroundMusicModel backgroundMusicModel = (sender as FrameworkElement).DataContext as BackgroundMusicModel;
        mediaElement.Source = new Uri(backgroundMusicModel.url);
        mediaElement.Play();
        prePlay.Visibility = Visibility.Visible;
        playLoading.Visibility = Visibility.Hidden;
        playing.Visibility = Visibility.Hidden;
        prePlay_.Visibility = Visibility.Visible;
        playLoading_.Visibility = Visibility.Hidden;
        playing_.Visibility = Visibility.Hidden;
        medioStatus = "2";
    }

    private void ClickClear(object sender, RoutedEventArgs e)
    {
        // Clearing needs a Yes answer. Any other result leaves the text untouched.
        MessageBoxResult result = System.Windows.MessageBox.Show("是否清空文本", "文字转语音", MessageBoxButton.YesNo);
        if (result != MessageBoxResult.Yes) return;
        clearText();
    }

    private void clearText()
    {
        this.textCount.Text = "0";
        this.text.Text = "";
    }

    /// <summary>
    /// Each selection change overwrites both fields. selectSentence is cleared after a sentence
    /// preview, while selectText stays for the pronunciation actions.
    /// </summary>
    private void text_SelectionChanged(object sender, RoutedEventArgs e)
    {
        HandyControl.Controls.TextBox textBox = sender as HandyControl.Controls.TextBox;
        this.selectText = textBox.SelectedText;
        this.selectSentence = this.selectText;
    }


    /// <summary>
    /// Works only on a single selected character. The reading popup opens only when PinyinHelper
    /// returns more than one reading, and its height grows by 35 per reading: 3 readings give 210
    /// for the popup and 200 for its border.
    /// </summary>
    private void PolyphonicWord(object sender, RoutedEventArgs e)
    {
        if (this.selectText.Length == 1)
        {
            string openQuote = "‘";
            string closeQuote = "’";
            ArrayList arrayList = PinyinHelper.GetPinYinArray(selectText);
            if (arrayList == null)
            {
                return;
            }
            if (arrayList.Count > 1)
            {
                this.PYItems.ItemsSource = arrayList;
                this.PinYinPopup.Height = 105 + arrayList.Count * 35;
                this.PinYinBorder.Height = 95 + arrayList.Count * 35;
                this.PinYinText.Text = openQuote + this.selectText + closeQuote;
                this.PinYinPopup.IsOpen = true;
            }
        }
        else
        {
            Growl.Info("请先指定内容，使用单字进行识别");
        }
    }

    /// <summary>
    /// Replaces the current selection with "[字=reading]", using the reading text from the clicked
    /// button. It relies on the selection still being that one character.
    /// </summary>
    private void PYClickText_Click(object sender, RoutedEventArgs e)
    {
        Button button = sender as Button;
        if (button != null)
        {
            string reading = button.Content.ToString();
            this.PinYinPopup.IsOpen = false;
            this.text.SelectedText = "[" + this.selectText + "=" + reading + "]";
        }
    }

    private void CloseShowSynthPopup(object sender, MouseButtonEventArgs e)
    {
        this.showSynthPopup.IsOpen = false;
    }

    private void ImprotCopywriting(object sender, RoutedEventArgs e)
    {
        _mainWindow.ImprotCopywriting(null, null);
    }

    /// <summary>
    /// Needs a selection and a login, and applies the same gold-anchor rule as PrePlay. Clearing
    /// selectSentence after the awaited synthesis means the next sentence preview needs a new
    /// selection.
    /// </summary>
    private async void AuditionSentence(object sender, RoutedEventArgs e)
    {
        if (this.selectSentence.Length < 1)
        {
            Growl.Info("请先指定内容，进行试听");
            return;
        }
        if (UserInfo.GetSettingString("userid").Length == 0)
        {
            showSynthPopup.IsOpen = false;
            _mainWindow.ClickLogin(null, null);
            return;
        }
        DubbingAnchorModel dubbingAnchorModel = anchorInfo.Tag as DubbingAnchorModel;
        if ("1" == dubbingAnchorModel.issvip)//金牌主播，非VIP无法试听
        {
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                showSvipAnchorPopup.IsOpen = true;
                return;
            }
        }
        await Synth("3");
        this.selectSentence = "";
    }

    /// <summary>
    /// Replaces the selected single character with itself followed by "[儿]".
    /// </summary>
    private void RhoticAccent(object sender, RoutedEventArgs e)
    {
        if (this.selectText.Length == 1)
        {
            this.text.SelectedText = this.selectText + "[儿]";
        }
        else
        {
            Growl.Info("请先指定内容，使用单字进行转化");
        }
    }

    private void GoToDialogueDubbing(object sender, RoutedEventArgs e)
    {
        _mainWindow.checkedMenu2(null, null);
    }

    /// <summary>
    /// Closing a picker stops only sample playback (status "2"), so synthesized audio keeps
    /// playing.
    /// </summary>
    private void showBackgroundMusicPopup_Closed(object sender, EventArgs e)
    {
        if (medioStatus == "2")
        {
            mediaElement.Stop();
        }
    }

    private void showDubbingAnchorPopup_Closed(object sender, EventArgs e)
    {
        if (medioStatus == "2")
        {
            mediaElement.Stop();
        }
    }

    ///播放开始时候调用
    private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
    {
        // Sets the slider maximum to whole seconds, truncated, so 65.8 s gives 65.
        int time = (int)mediaElement.NaturalDuration.TimeSpan.TotalSeconds;
        this.medioSlider.Maximum = time;
    }

    //实时播放时修改滑块位置
    private void updateSliderValue(object sender, EventArgs e)
    {

        this.medioSlider.Value = mediaElement.Position.TotalSeconds;

    }


    //改变媒体播放位置
    private void medioSlider_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        // Seeks only when a drag ends, so moving the thumb does not restart playback at every
        // step.
        mediaElement.Position = TimeSpan.FromSeconds(this.medioSlider.Value);
    }

    private void ToggleButton_SelectedColorChanged(object sender, Panuon.WPF.SelectedValueChangedRoutedEventArgs<System.Windows.Media.Color> e)
    {

    }

    /// <summary>
    /// Shows the loop interval and before-text boxes and checks loop-to-end, while hiding the count
    /// and after-text boxes.
    /// </summary>
    private void OpenTextCycle(object sender, RoutedEventArgs e)
    {
        textCycleContent.Text = "文本循环已开启";
        textCycleControl.IsChecked = true;
        showCycleTimes.Visibility = Visibility.Hidden;
        showCycleInterval.Visibility = Visibility.Visible;
        showAfterText.Visibility = Visibility.Hidden;
        showBeforeText.Visibility = Visibility.Visible;
        showTextCycle.Visibility = Visibility.Visible;
        showAnchorVoiceLow.Visibility = Visibility.Visible;
        textCycleToEnd.IsChecked = true;
    }

    /// <summary>
    /// Hides every loop box. Picking music for the first time and removing music both call this, so
    /// each starts with looping off.
    /// </summary>
    private void CloseTextCycle(object sender, RoutedEventArgs e)
    {
        textCycleContent.Text = "文本循环已关闭";
        textCycleControl.IsChecked = false;
        showCycleTimes.Visibility = Visibility.Hidden;
        showCycleInterval.Visibility = Visibility.Hidden;
        showAfterText.Visibility = Visibility.Hidden;
        showBeforeText.Visibility = Visibility.Hidden;
        showTextCycle.Visibility = Visibility.Hidden;
        showAnchorVoiceLow.Visibility = Visibility.Hidden;
    }
}
