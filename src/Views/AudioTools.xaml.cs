/*
 * Opens each audio tool as a panel inside the main window's stackPanel1. Every Click handler
 * creates a component, registers it under a fixed name in the panel's name scope, adds it, and
 * points its closeCut delegate at a paired Close handler. That Close handler finds the component
 * by the same name, removes it and unregisters the name. ClickCopy and ClickExtract first check
 * the stored login and VIP settings, and send the user to the main window's login or VIP flow when
 * either check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using 文字转语音.UserComponent;
using 文字转语音.Utils;
using ToolsComponent = 文字转语音.UserComponent.ToolsComponent;

namespace 文字转语音.Views
{
    /// <summary>
    /// AudioTools.xaml 的交互逻辑
    /// </summary>
    public partial class AudioTools : Page
    {
        int TotalTimes = 0;
        /// <summary>
        /// Looked up once when the page is built, taking the first open MainWindow; every handler
        /// here reaches stackPanel1, showPopup and _loading through it.
        /// </summary>
        MainWindow? mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public AudioTools()
        {
           
            InitializeComponent();
        }
        //音频剪辑
        private void ClickCut(object sender, RoutedEventArgs e)
        {
            UserComponent.CutAudio cutAudio = new CutAudio();
            // This name must match the one CloseCut passes to FindName and UnregisterName. WPF's
            // RegisterName throws if the name is already registered, so a second click while this
            // panel is open fails before another panel is added.
            mainWindow.stackPanel1.RegisterName("cutAudio", cutAudio);
            mainWindow.stackPanel1.Children.Add(cutAudio);
            // The panel calls closeCut to close itself; no Close handler here reads the string
            // argument.
            cutAudio.closeCut  = new CutAudio.CloseCut(CloseCut);
        }
        private void CloseCut(string s)
        {
            // Removal comes before unregistering, which frees the name so the next click can
            // register it again.
            CutAudio cutAudio = mainWindow.stackPanel1.FindName("cutAudio") as CutAudio;
            mainWindow.stackPanel1.Children.Remove(cutAudio);
            mainWindow.stackPanel1.UnregisterName("cutAudio");
        }
        //音频拼接
        private void ClickSplicing(object sender, RoutedEventArgs e)
        {
            UserComponent.Splicing splicing = new Splicing();
            // Same register, add and wire sequence as ClickCut, under the name "splicing".
            mainWindow.stackPanel1.RegisterName("splicing", splicing);
            mainWindow.stackPanel1.Children.Add(splicing);
            splicing.closeCut = new Splicing.CloseCut(CloseSplicing);
        }
        private void CloseSplicing(string s)
        {
            Splicing splicing = mainWindow.stackPanel1.FindName("splicing") as Splicing;
            mainWindow.stackPanel1.Children.Remove(splicing);
            mainWindow.stackPanel1.UnregisterName("splicing");
        }

        //音频格式转化
        private void ClickFormat(object sender, RoutedEventArgs e)
        {
            ToolsComponent.Format format = new ToolsComponent.Format();
            // Registered as "format"; CloseFormat must use the same string.
            mainWindow.stackPanel1.RegisterName("format", format);
            mainWindow.stackPanel1.Children.Add(format);
            format.closeCut = new ToolsComponent.Format.CloseCut(CloseFormat);
        }
        private void CloseFormat(string s)
        {
            ToolsComponent.Format format = mainWindow.stackPanel1.FindName("format") as ToolsComponent.Format;
            mainWindow.stackPanel1.Children.Remove(format);
            mainWindow.stackPanel1.UnregisterName("format");
        }

        private void ClickCopy(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace-only userid counts as logged out and opens the login flow
            // instead of the popup.
            if(UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                mainWindow.ClickLogin(null, null);
                return;
            }
            // Either vipStatus or isinsvip equal to "1" passes, e.g. "0" and "1" passes; the VIP
            // page opens only when both differ from "1".
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                mainWindow.ClickVip(null, null);
                return;
            }
            // Reached only by a logged-in VIP user; the popup belongs to the main window.
            mainWindow.showPopup.Visibility = Visibility.Visible;
        }

        private void ClickBgm(object sender, RoutedEventArgs e)
        {
            ToolsComponent.AddBgm addBgm = new ToolsComponent.AddBgm();
            mainWindow.stackPanel1.RegisterName("addBgm", addBgm);
            mainWindow.stackPanel1.Children.Add(addBgm);
            addBgm.closeCut = new ToolsComponent.AddBgm.CloseCut(CloseAddBgm);
        }
        private void CloseAddBgm(string s)
        {
            ToolsComponent.AddBgm addBgm = mainWindow.stackPanel1.FindName("addBgm") as ToolsComponent.AddBgm;
            mainWindow.stackPanel1.Children.Remove(addBgm);
            mainWindow.stackPanel1.UnregisterName("addBgm");
        }

        private void ClickVolume(object sender, RoutedEventArgs e)
        {
            ToolsComponent.Volume volume = new ToolsComponent.Volume();
            mainWindow.stackPanel1.RegisterName("volume", volume);
            mainWindow.stackPanel1.Children.Add(volume);
            volume.closeCut = new ToolsComponent.Volume.CloseCut(CloseVolume);
        }
        private void CloseVolume(string s)
        {
            ToolsComponent.Volume volume = mainWindow.stackPanel1.FindName("volume") as ToolsComponent.Volume;
            mainWindow.stackPanel1.Children.Remove(volume);
            mainWindow.stackPanel1.UnregisterName("volume");
        }

        private void ClickFix(object sender, RoutedEventArgs e)
        {
            ToolsComponent.Extract extract = new ToolsComponent.Extract();
            // The Extract panel is registered as "fix", not "extract", and CloseFix looks it up by
            // that name.
            mainWindow.stackPanel1.RegisterName("fix", extract);
            mainWindow.stackPanel1.Children.Add(extract);
            extract.closeCut = new ToolsComponent.Extract.CloseCut(CloseFix);
        }
        private void CloseFix(string s)
        {
            ToolsComponent.Extract extract = mainWindow.stackPanel1.FindName("fix") as ToolsComponent.Extract;
            mainWindow.stackPanel1.Children.Remove(extract);
            mainWindow.stackPanel1.UnregisterName("fix");
        }
        private void ClickShort(object sender, RoutedEventArgs e)
        {
            ToolsComponent.Shorten shorten = new ToolsComponent.Shorten();
            mainWindow.stackPanel1.RegisterName("shorten", shorten);
            mainWindow.stackPanel1.Children.Add(shorten);
            shorten.closeCut = new ToolsComponent.Shorten.CloseCut(CloseShort);
        }
        private void CloseShort(string s)
        {
            ToolsComponent.Shorten shorten = mainWindow.stackPanel1.FindName("shorten") as ToolsComponent.Shorten;
            mainWindow.stackPanel1.Children.Remove(shorten);
            mainWindow.stackPanel1.UnregisterName("shorten");
        }
        /// <summary>
        /// Paired with ClickWater below through the name "watermarkc".
        /// </summary>
        private void CloseWatermarkc(string s)
        {
            ToolsComponent.Watermarkc watermarkc = mainWindow.stackPanel1.FindName("watermarkc") as ToolsComponent.Watermarkc;
            mainWindow.stackPanel1.Children.Remove(watermarkc);
            mainWindow.stackPanel1.UnregisterName("watermarkc");
        }
        private void ClickWater(object sender, RoutedEventArgs e)
        {
            ToolsComponent.Watermarkc watermarkc = new ToolsComponent.Watermarkc();
            mainWindow.stackPanel1.RegisterName("watermarkc", watermarkc);
            mainWindow.stackPanel1.Children.Add(watermarkc);
            watermarkc.closeCut = new ToolsComponent.Watermarkc.CloseCut(CloseWatermarkc);
        }
        private void ClickMD5(object sender, RoutedEventArgs e)
        {
            ToolsComponent.Md5 md5 = new ToolsComponent.Md5();
            mainWindow.stackPanel1.RegisterName("md5", md5);
            mainWindow.stackPanel1.Children.Add(md5);
            md5.closeCut = new ToolsComponent.Md5.CloseCut(CloseMd5);
        }
        private void CloseMd5(string s)
        {
            ToolsComponent.Md5 md5 = mainWindow.stackPanel1.FindName("md5") as ToolsComponent.Md5;
            mainWindow.stackPanel1.Children.Remove(md5);
            mainWindow.stackPanel1.UnregisterName("md5");
        }
        private void ClickExtract(object sender, RoutedEventArgs e)
        {
            // Same login-then-VIP gate as ClickCopy.
            if (UserInfo.GetSettingString("userid").Trim().Length == 0)
            {
                mainWindow.ClickLogin(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                mainWindow.ClickVip(null, null);
                return;
            }
            // The overlay is shown, the upload and the download run one after the other on this
            // handler's thread, and the overlay is hidden at the end whether or not a file was
            // uploaded.
            mainWindow._loading.Visibility = Visibility.Visible;
            mainWindow._loading.TextBox.Text = "正在上传视频文件";
            var updateManage = UpdateFile.UpdateSingleType("mp4");
            // The marker "FileNameIsNo" means no file was uploaded, so the download step is
            // skipped.
            if (updateManage["FileName"] != "FileNameIsNo")
            {
                // The returned FileUrl goes to PyeTools.DownloadSave with format "mp3" and a name
                // built from the uploaded file name plus "_提取", e.g. "clip" gives "clip_提取".
                PyeTools.DownloadSave(updateManage["FileUrl"], "mp3", updateManage["FileName"] + "_提取");
            }
            mainWindow._loading.Visibility = Visibility.Collapsed;
            return;
        }
    }
}
