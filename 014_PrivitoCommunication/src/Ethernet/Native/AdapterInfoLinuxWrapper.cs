/*
 * Reads the MAC text of one named device from its sysfs address file. It returns a list with one
 * entry when that file exists and an empty list otherwise.
 */
using System.Collections.Generic;
using System.IO;

namespace Privito.Communication.Ethernet.Native
{
    public class AdapterInfoLinuxWrapper
    {
        public static List<AdapterInfo> GetAdaptersInfo(EthernetNative device)
        {
            List<AdapterInfo> adaptors = new List<AdapterInfo>();

            var macPath = "/sys/class/net/" + device.Name.ToString() + "/address";

            // A missing file gives an empty list, and ResolveMacAddress then returns
            // MacAddress.Empty.
            if (File.Exists(macPath))
            {
                using (var reader = new StreamReader(macPath))
                {
                    // The first line of the file is stored as the MAC text without any
                    // reformatting.
                    var Mac = reader.ReadLine().ToString();
                    var info = new AdapterInfo
                    {
                        Name = device.Name.ToString(),
                        Description = device.Description.ToString(),
                        Mac = Mac,
                    };

                    adaptors.Add(info);
                }
            }

            return adaptors;
        }
    }
}
