using System.Configuration;

namespace 文字转语音.Utils
{
    /// <summary>
    /// The program's settings: the appSettings of its .config file, whose defaults App.config
    /// ships. A key never set reads as "", and a stored value is written to the file at once.
    /// </summary>
    public class UserInfo
    {
        private static readonly object settingsLock = new object();

        /// <summary>
        /// The file is read once; every change is written back at once.
        /// </summary>
        private static readonly Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(UserInfo).Assembly.Location);

        public static string GetSettingString(string key)
        {
            lock (settingsLock)
            {
                return config.AppSettings.Settings[key]?.Value ?? "";
            }
        }

        public static void UpdateSettingString(string key, string value)
        {
            lock (settingsLock)
            {
                config.AppSettings.Settings.Remove(key);
                config.AppSettings.Settings.Add(key, value);
                config.Save(ConfigurationSaveMode.Modified);
            }
        }
    }
}
