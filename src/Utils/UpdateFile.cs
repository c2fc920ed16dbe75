using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using 文字转语音.Common;

namespace 文字转语音.Utils
{
    public class UpdateFile
    {
        /// <summary>
        /// Lets the user pick one *.ext file and uploads it. Cancelled: {"FileName": "FileNameIsNo"};
        /// else {"FileName": its name without extension, "FileUrl": the uploaded file's url}.
        /// </summary>
        public static Dictionary<string, string> UpdateSingleType(string ext)
        {
            var dialog = new OpenFileDialog
            {
                Title = "文字转语音-选择文件",
                RestoreDirectory = true,
                Filter = ext + "|*." + ext
            };
            if (dialog.ShowDialog() != true)
            {
                return new Dictionary<string, string> { { "FileName", "FileNameIsNo" } };
            }
            DateTime dt = DateTime.Now;
            var objectKey = "web2/upload/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + DateTimeOffset.Now.ToUnixTimeMilliseconds() + "." + ext;
            return new Dictionary<string, string>
            {
                { "FileName", Path.GetFileNameWithoutExtension(dialog.FileName) },
                { "FileUrl", AliyunOssUtil.upload(objectKey, dialog.FileName) }
            };
        }
    }
}
