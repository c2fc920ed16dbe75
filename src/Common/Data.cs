/*
 * Keeps the shared training text in one static property and broadcasts each assignment to
 * subscribers through an event.
 */
using 文字转语音.Models;

namespace 文字转语音.Common
{
    static class Data
    {
        //训练文本内容
        private static string templateContent;
        public delegate void PropertyChangedEventHandler(string e);
        public static event PropertyChangedEventHandler propertyChangedHandler_templateContent;
        public static string TemplateContent
        {
            get => templateContent;
            set
            {
                templateContent = value;
                // Invoked without a null check, so a subscriber must exist before any assignment.
                propertyChangedHandler_templateContent.Invoke(templateContent);
            }
        }
    }
}
