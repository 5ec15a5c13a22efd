/*
 * Builds an upt package file from command settings. The constructor checks that product, firmware
 * version, leaves and output are present, parses them into a Product, a FirmwareVersion and a
 * LeafData array, and loads an optional XML leaf database. Execute then resolves each leaf's
 * address in that database, or in the public one, loads the leaf's payload, adds the leaf to the
 * package and saves the package to the output path. Argument problems are gathered and raised
 * together as one ArgumentException per stage, so the user sees every missing or malformed option
 * at once.
 */
using System;
using System.Linq;
using Tools.Helpers;
using Privito.Abstractions;
using Privito.Common;
using Privito.Leaves;
using ValUE.Business.Leaves;
using ValUE.Business.Upt;

namespace CydaLio
{
    /// <summary>
    /// Feature to create an upt file for any chip
    /// </summary>
    public class UptCreateFeature : Feature
    {
        /// <summary>
        /// Splits a product string into a chip type and an optional side: a string ending in "TX"
        /// sets Side from that suffix and parses the rest as a ChipType, and Enum.Parse ignores
        /// case in both steps. The suffix test itself is case-sensitive, so only an uppercase RX or
        /// TX is split off.
        /// </summary>
        private class Product
        {
            public Product(string productStr)
            {
                if(productStr.EndsWith("RX") || productStr.EndsWith("TX"))
                {
                    Side = (ChipSide)Enum.Parse(typeof(ChipSide), productStr.Substring(productStr.Length - 2, 2), true);
                    productStr = productStr.Substring(0, productStr.Length - 2);
                }

                Type = (ChipType)Enum.Parse(typeof(ChipType), productStr, true);
                // Without a suffix, Side keeps its default value, and families that have sides
                // reject it when that value equals ChipSide.None.
                if(Family.HasSides() && Side == ChipSide.None)
                {
                    throw new Exception(String.Format("Chip side expected for {0}", Type));
                }
            }

            public ChipFamily Family => Type.GetFamily();

            public ChipType Type { get; }

            public ChipSide Side { get; }
        }

        private Product         _product;
        private FirmwareVersion _fwVersion;
        private LeafData[]      _leavesData;
        private ILeafDatabase   _leafDatabase;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="app">CydaLio application instance</param>
        /// <param name="parameters">Parameters parsed for upt_create comand</param>
        public UptCreateFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            // Presence is checked before parsing, so empty options produce the "must be set"
            // messages rather than parse errors; the database is loaded last and only when a path
            // is configured.
            EnsureArguments();
            ParseArguments();
            if(!string.IsNullOrWhiteSpace(CydaLioSettings.Current.Database))
            {
                LoadDatabase();
            }
        }

        /// <summary>
        /// Parses all upt_create parameters
        /// </summary>
        private void ParseArguments()
        {
            // Each part is parsed in its own try so that one failure does not hide the others; a
            // part that fails leaves its field null.
            var errMsg = string.Empty;
            try
            {
                _product = new Product(CydaLioSettings.Current.Product);
            }
            catch (Exception ex)
            {
                errMsg += "Invalid product. " + ex.Message +  "\r\n";
            }
            
            try
            {
                _fwVersion = new FirmwareVersion(CydaLioSettings.Current.FwVersion);
            }
            catch (Exception ex)
            {
                errMsg += "Invalid FW Version. " + ex.Message +  "\r\n";
            }
            
            try
            {
                // Each leaves entry is split on whitespace into an address and a payload, so "1A2B
                // 00FF" gives address 0x1A2B and the bytes HexString.ToBytes makes from "00FF".
                _leavesData = CydaLioSettings.Current.Leaves
                    .Select(x => new LeafData(x.Split()))
                    .ToArray();
            }
            catch (Exception ex)
            {
                errMsg += "Could not parse one or more leaves. " + ex.Message +  "\r\n";
            }

            if(!string.IsNullOrEmpty(errMsg))
            {
                throw new ArgumentException("\r\n" + errMsg);
            }
        }

        /// <summary>
        /// Ensures that all upt_create parameters are set
        /// </summary>
        private void EnsureArguments()
        {
            var errMsg = string.Empty;
            if(string.IsNullOrEmpty(CydaLioSettings.Current.Product))
            {
                errMsg += "Parameter --product must be set\r\n";
            }

            if(string.IsNullOrEmpty(CydaLioSettings.Current.FwVersion))
            {
                errMsg += "Parameter --fw-version must be set\r\n";
            }

            if(CydaLioSettings.Current.Leaves.Count() == 0)
            {
                errMsg += "Parameter --leaves must be set\r\n";
            }

            if(string.IsNullOrEmpty(CydaLioSettings.Current.Output))
            {
                errMsg += "Parameter --output must be set\r\n";
            }

            if(!string.IsNullOrEmpty(errMsg))
            {
                throw new ArgumentException("\r\n" + errMsg);
            }
        }

        private void LoadDatabase()
        {
            // The checks run in the order load failure, fatals, errors, so when both fatals and
            // errors exist only the fatal messages are reported, each on its own line.
            var db = XmlDatabase.Load(CydaLioSettings.Current.Database);
            if(!db.IsLoaded)
            {
                throw db.LoadingError;
            }

            if(db.Fatals.Any())
            {
                throw new Exception(string.Join(Environment.NewLine, db.Fatals.Select(e => e.Message)));
            }

            if(db.Errors.Any())
            {
                throw new Exception(string.Join(Environment.NewLine, db.Errors.Select(e => e.Message)));
            }

            _leafDatabase = new LeafDatabase(db);
        }
        
        /// <summary>
        /// Executes the upt_create command
        /// </summary>
        public override void Execute()
        {
            // A database loaded in the constructor takes precedence; otherwise the public leaf
            // database is used.
            var db = _leafDatabase ?? LeafDatabases.Public;
            var  upt = new UptPackage(db, _product.Family)
            {
                Chip = _product.Type,
                Side = _product.Side,
                FwVersion = _fwVersion
            };

            foreach(var leafData in _leavesData)
            {
                // Leaves are looked up through the package's Database, and the first unknown
                // address stops the whole command before anything is saved.
                var leaf = upt.Database.FindLeaf(leafData.Address);
                if(leaf == null)
                {
                    throw new Exception(String.Format("Could not find leaf {0}", leafData.Address));
                }

                try
                {
                    var uptLeaf = UptLeaf.Create(leaf);
                    uptLeaf.LoadPayload(leafData.Payload);
                    upt.AddLeaf(uptLeaf);
                }
                catch(Exception ex)
                {
                    // A failure while creating, loading or adding a leaf is rethrown with the leaf
                    // address placed before the original message.
                    throw new Exception(String.Format("Could not add {0} leaf. {1}", leafData.Address, ex.Message));
                }
            }

            // Saving happens only after every leaf has been added, so any leaf error means this
            // method writes no file.
            upt.Save(CydaLioSettings.Current.Output);
            Console.WriteLine(CommandName + " Success. The upt file was saved to:" + Environment.NewLine + '\t' + CydaLioSettings.Current.Output);
        }

        private class LeafData
        {
            /// <summary>
            /// With fewer than two parts, data[1] throws, and ParseArguments reports that as an
            /// unparsable leaf; more than two parts are rejected here explicitly. The address is
            /// read as hexadecimal.
            /// </summary>
            public LeafData(string[] data)
            {
                if(data.Length > 2)
                {
                    throw new Exception("Too many argumens for a leaf. Only address and payload expected");
                }

                Address = (LeafAddress)Convert.ToUInt32(data[0], 16);
                Payload = HexString.ToBytes(data[1]);
            }

            public LeafAddress Address { get; set; }
            public byte[] Payload { get; set; }
        }
    }
}
