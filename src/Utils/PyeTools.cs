using System;
using System.IO;
using System.Net.Http;
using HandyControl.Controls;
using Microsoft.Win32;

namespace 文字转语音.Utils
{
    public class PyeTools
    {
        private static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Asks where to save "name.ext", then downloads the url there.
        /// </summary>
        public static async void DownloadSave(string url, string ext, string name)
        {
            var dialog = new SaveFileDialog
            {
                Title = "文字转语音-保存文件",
                FileName = name + "." + ext,
                Filter = ext + "|*." + ext
            };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                await File.WriteAllBytesAsync(dialog.FileName, await http.GetByteArrayAsync(url));
                Growl.Success("下载成功");
            }
            catch (Exception ex)
            {
                Growl.Error("下载失败：" + ex.Message);
            }
        }
    }
}
