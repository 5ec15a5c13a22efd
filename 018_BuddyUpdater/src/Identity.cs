using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BuddyUpdater {
    /// <summary>A connected unit as its get_device_name reply describes it.</summary>
    public sealed class Identity {
        public string Port { get; set; }
        public string UsbId { get; set; }
        /// <summary>Profile key: TX, RX, HDMI-TX or HDMI-RX.</summary>
        public string Model { get; private set; }
        /// <summary>Product name the unit reports, e.g. HDP-EUB40C-TX.</summary>
        public string Name { get; private set; }

        /// <summary>
        /// Reads the product from the main controller's metadata records in "infodata" (several
        /// records must agree), or else from "name"; a product without a profile is refused.
        /// </summary>
        public static Identity Parse(string json) {
            var obj = JObject.Parse(json);
            string name = null;
            var info = obj["infodata"] as JArray;
            if (info != null) {
                var names = info.OfType<JObject>().Where(x => (string)x["firmware_type"] == "MCU_MAIN").Select(x => (string)x["product_name"]).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                if (names.Length == 1) name = names[0];
            }
            else name = (string)obj["name"];
            var profile = name == null ? null : Bundle.ProfileForName(name);
            if (profile == null) throw new InvalidDataException("The connected device is not a supported Buddy" + (name == null ? "." : ": " + name + "."));
            return new Identity { Model = profile.Model, Name = name };
        }
    }
}
