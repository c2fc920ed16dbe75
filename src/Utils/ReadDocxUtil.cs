using System;
using System.IO;
using System.Linq;
using NPOI.XWPF.UserModel;

namespace 文字转语音.Utils
{
    public class ReadDocxUtil
    {
        /// <summary>
        /// The paragraphs of a .docx file, one a line. A file that is not a .docx (an old .doc
        /// among them) throws, and the caller shows the message.
        /// </summary>
        public static string ReadFileContentDoc(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var document = new XWPFDocument(stream);
                return string.Join(Environment.NewLine, document.Paragraphs.Select(paragraph => paragraph.ParagraphText));
            }
        }
    }
}
