/*
 * Sets up application-wide startup: it reuses or creates a stored machine id, deletes a leftover
 * file, fetches control and update data from the server, and keeps only one process running.
 * OnStartup starts GetMachineId and GetControl before base.OnStartup raises Startup, so
 * App_Startup's mutex check runs after them. Results are shared through static APP fields and
 * UserInfo settings rather than return values.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using 文字转语音.Api;
using 文字转语音.Common;
using 文字转语音.Models;
using 文字转语音.Utils;
using 文字转语音.Views;

namespace 文字转语音
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the owned named mutex stays referenced for the life of the process.
        /// </summary>
        private Mutex mutex;
        public App()
        {
            this.Startup += new StartupEventHandler(App_Startup);
            DatasModel.getAnchorType();
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            // 尝试创建一个互斥体
             mutex = new Mutex(true, "文字转语音", out bool createdNew);

            // createdNew is false when another process already owns the mutex named "文字转语音"; that
            // process keeps running and this one ends with exit code 0.
            if (!createdNew)
            {
                // 如果程序已经在运行，激活现有实例并退出
                 var win  = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is Views.MainWindow) as MainWindow;
                if(win != null)
                    win.WindowState = WindowState.Normal;
                 Environment.Exit(0); // 退出应用程序
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // GetMachineId has no await and completes here, while GetControl runs only up to its
            // request and returns, so startup does not wait for the server.
            GetMachineId();
            GetControl();
            base.OnStartup(e);
        }
        async void GetMachineId()
        {
            if (UserInfo.GetSettingString("machineId").Length >0)
            {
                APP.MachineId = UserInfo.GetSettingString("machineId");
            }
            else
            {
                try
                {
                    string deviceID = MachineIdUtil.getMNum();
                    // The string from MachineIdUtil.getMNum is salted with a fixed suffix before
                    // hashing, so the stored id is not that raw string.
                    byte[] data = Encoding.UTF8.GetBytes(deviceID + "wzzyy");
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    {
                        byte[] hash = md5.ComputeHash(data);
                        var sBuilder = new StringBuilder();
                        for (int i = 0; i < hash.Length; i++)
                        {
                            // "x2" writes each byte as two lowercase hex digits, e.g. 0x0A becomes
                            // "0a", so the 16-byte MD5 hash gives a 32-character id.
                            sBuilder.Append(hash[i].ToString("x2"));
                        }
                        deviceID = sBuilder.ToString();
                    }
                    APP.MachineId = deviceID;
                    UserInfo.UpdateSettingString("machineId", deviceID);
                }
                catch (Exception ex)
                {
                    // 如果获取硬件信息失败，使用随机GUID作为备用方案
                    string deviceID = Guid.NewGuid().ToString("N");
                    // The "N" format is 32 hex digits without hyphens, the same length as the
                    // hashed id; it is stored so later launches reuse it.
                    APP.MachineId = deviceID;
                    UserInfo.UpdateSettingString("machineId", deviceID);
                }
            }
        }
        async void GetControl()
        {
            var dir = Directory.GetCurrentDirectory();

            string filename = Path.Combine(dir, "文字转语音.old");
            if(File.Exists(filename))
                File.Delete(filename);

            var result = await RequestApi.GrayControl(null);
            // Any status other than "0" leaves the APP fields and the stored newversioncode
            // unchanged.
            if (result["status"].ToString().Equals("0"))
            {
                APP.TxRecordKey = result["TxRecordKey"].ToString();
                APP.TxRecordID = result["TxRecordID"].ToString();
                var win  = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is Views.MainWindow) as MainWindow;

                // The value has the form "version|flag": for "2.1.0|1", versioncode is "2.1.0" and
                // forcedupgrade is "1".
                string newversioncode = result["newversioncode"].ToString();
                //判断是否需要弹提示如果当前版本低于接口返回的版本则弹出提示
                string versioncode = newversioncode.Split("|")[0];
                string forcedupgrade = newversioncode.Split("|")[1] ;
               //强制更新
                var newVersion = new Version(versioncode);
                var currentVersion = new Version(APP.CurrentVersion);
                // Version compares component by component, e.g. current "2.0.5" against "2.1.0"
                // shows a prompt; flag "1" picks the mandatory dialog, any other flag the optional
                // one.
                if (currentVersion < newVersion)
                {
                    if ("1" == forcedupgrade)
                    {
                        win.mandatoryUpdate();
                    }
                    else
                    {
                        win.upgrade();
                    }
                }
                UserInfo.UpdateSettingString("newversioncode", newversioncode);
            }
        }
    }
}
