using System.Management;
using System.Text;

namespace 文字转语音.Utils
{
    public class MachineIdUtil
    {
        /// <summary>
        /// The processor id and the mainboard serial number, read through WMI. Off Windows WMI
        /// throws, and App falls back to a random id.
        /// </summary>
        public static string getMNum()
        {
            var id = new StringBuilder();
            foreach (var query in new[] { "select ProcessorId from Win32_Processor", "select SerialNumber from Win32_BaseBoard" })
            {
                using var searcher = new ManagementObjectSearcher(query);
                foreach (ManagementObject item in searcher.Get())
                {
                    foreach (PropertyData property in item.Properties)
                    {
                        id.Append(property.Value);
                    }
                }
            }
            return id.ToString();
        }
    }
}
