/*
 * Forwards a getAnchorType request with an empty parameter object to RequestApi.
 */
using 文字转语音.Api;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace 文字转语音.Models
{
    public class DatasModel
    {
        public static void getAnchorType()
        {

            RequestApi.getAnchorType(new JObject { });

        }
    }
}
