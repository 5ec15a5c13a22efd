/*
 * Lists the port names a user can pass as an aligned console table. The names come from three
 * independent sources: serial ports, I2C adapters and local Ethernet devices. Each source is read
 * in its own try block, so a failure prints a short error and the table still shows the other
 * sources. Every TableRow updates shared static column maxima as it is built, and printing reads
 * those maxima, so all rows must exist before any row is printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Notifying;
using Privito.Communication.Ethernet;
using Privito.Communication.I2c;
using Privito.Communication.Serial;
using Privito.Communication;

namespace CydaLio {

    public class PortsFeature : Feature {

        #region Public

        public PortsFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters) { }

        public override void Execute() {

            var rows = new List<TableRow>();

            try {
                var uartInfo = SerialPort.GetPortsInfo().Select((SerialPortInfo info) => {
                    var port = new UartPortName(info.Name);
                    // Drops the "(name)" text that the description repeats: name COM3 with
                    // description "USB Serial (COM3)" gives "USB Serial " with its trailing space
                    // kept.
                    string description = info.Description.Replace("(" + info.Name + ")", "");
                    return new TableRow(string.Format("u{0}", port.Number), (string)port, description);
                }).ToArray();
                rows.AddRange(uartInfo);
            }
            catch (Exception e) {
                Console.WriteLine("Error getting UART port names: " + Privito.Common.ExceptionFormatter.FormatShort(e, false));
            }
            try {
                // Each adapter yields three rows in order: slave 0x28, a "..." row, then slave
                // 0x7F, using the adapter's position as the index and its serial number in hex. A
                // serial of 255 at index 0 gives I2C-FF-0x28, and SelectMany flattens the rows in
                // adapter order.
                var i2cInfo = AardvarkAdapter.FindAdapters()
                .Select((x, index) => new List<TableRow>() { new TableRow(string.Format("i28-{0}", index), string.Format("I2C-{0:X}-0x28", x.SerialNumber)),
                                                                new TableRow("...", "..."),
                                                                new TableRow(string.Format("i7F-{0}", index), string.Format("I2C-{0:X}-0x7F", x.SerialNumber)) }
                    ).SelectMany(x => x).ToArray();

                rows.AddRange(i2cInfo);
            }
            catch (Exception e) {
                Console.WriteLine("Error getting I2C port names: " + Privito.Common.ExceptionFormatter.FormatShort(e, false));
            }
            try {
                var ipInfo = EthernetManager.Instance.RefreshLocalEthernetDevices().ToArray().Select((x, index) => {
                    string id = x.Description.Replace("Network adapter", "").Replace("on local host", "").Replace("'", "").Trim();
                    // The <destmac> text is printed literally, as a placeholder for the device MAC
                    // the user supplies.
                    return new TableRow(string.Format("e{0}-<destmac>", index), "ETH-" + x.Mac.ToString("") + "-<destmac>", id);
                }).ToArray();

                rows.AddRange(ipInfo);
            }
            catch (Exception e) {
                Console.WriteLine("Error getting Ethernet port names: " + Privito.Common.ExceptionFormatter.FormatShort(e, false));
            }

            // This row is built after the data rows, yet its lengths still join the shared maxima
            // before anything prints.
            var th = new TableRow("alias", "name", "description");
            th.Print();
            // Print pads each of the three columns by Shift, but TableWidth adds only two Shifts,
            // so this rule is Shift characters shorter than a padded row.
            Console.WriteLine(new string('-', TableRow.TableWidth));

            foreach (var x in rows) {
                x.Print();
            }
        }

        #endregion

        #region Private

        private class TableRow {

            #region Public

            public static int TableWidth { get { return MaxAliasLength + MaxNameLength + MaxDescriptionLength + 2 * Shift; } }

            public TableRow(string alias, string name, string description = "") {
                this.Alias = alias;
                MaxAliasLength = Max(Alias.Length, MaxAliasLength);
                this.Name = name;
                MaxNameLength = Max(Name.Length, MaxNameLength);
                this.Description = description;
                MaxDescriptionLength = Max(Description.Length, MaxDescriptionLength);
            }

            public void Print() {
                // Each column is padded to its widest value seen plus Shift, so if the longest
                // alias has 6 characters, every alias column is 11 wide.
                Console.WriteLine(Alias.PadRight(MaxAliasLength + Shift) + Name.PadRight(MaxNameLength + Shift) + Description.PadRight(MaxDescriptionLength + Shift));
            }

            #endregion

            #region Private

            private string Alias;
            private string Name;
            private string Description;
            /// <summary>
            /// These maxima are static, so all rows share them and they are never reset; a second
            /// Execute keeps any larger widths from the first.
            /// </summary>
            private static int MaxAliasLength = 0;
            private static int MaxNameLength = 0;
            private static int MaxDescriptionLength = 0;
            private static int Shift { get { return 5; } }

            private int Max(int first, int second) {
                return first > second ? first : second;
            }

            #endregion
        }

        #endregion
    }
}
