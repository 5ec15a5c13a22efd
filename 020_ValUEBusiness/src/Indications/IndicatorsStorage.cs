/*
 * Builds one fresh instance of every indicator type, grouped by category. A static table maps each
 * category to its indicator types, and CreateAll walks that table, creating each type through its
 * parameterless constructor and stamping the owning category on the new object. Some types are
 * listed under more than one category, such as HdmiStatusIndicator in GPIO and System, and
 * EthernetIndicator, UartSupportIndicator, CirInIndicator and CirOutIndicator in HDCDE and System.
 * Each listing yields its own instance tagged with that category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Business.Indications.Indicators;

namespace ValUE.Business.Indications
{
    public static class IndicatorsStorage
    {
        /// <summary>
        /// Every listed type must derive from Indicator and have a public parameterless
        /// constructor. Otherwise CreateAll throws when it reaches that type, from Activator or
        /// from the cast. Within a category, the array order is the creation order.
        /// </summary>
        private static readonly Dictionary<IndicatorCategory, IEnumerable<Type>> _indicators =
            new Dictionary<IndicatorCategory, IEnumerable<Type>>
            {
                {
                    IndicatorCategory.GPIO,
                    new[]
                    {
                        typeof(LinkIndicator), typeof(HdmiStatusIndicator), typeof(OpModeInterruptIndicator),typeof(ExternalRxIndicator)
                    }
                },
                {
                    IndicatorCategory.HDCDE,
                    new[]
                    {
                        typeof(EthernetIndicator), typeof(UartSupportIndicator),typeof(CirInIndicator),typeof(CirOutIndicator),
                        typeof(VendorIdIndicator),typeof(ProductTypeIndicator)
                    }
                },
                {
                    IndicatorCategory.ConfigPin,
                    new[]
                    {
                        typeof(RmiiModeIndicator), typeof(MemoryTypeIndicator),typeof(BootMemoryIndicator),typeof(AyalonImageSizeIndicator),typeof(I2cSlaveAddressIndicator)
                    }
                },
                {
                    IndicatorCategory.Vlc,
                    new[]
                    {
                        typeof(DscStatusIndicator)
                    }
                },
                {
                    IndicatorCategory.System,
                    new[]
                    {
                        typeof(HdmiIndicator),typeof(HdmiStatusIndicator),typeof(HdmiInIndicator),typeof(HdmiOutIndicator),typeof(I2SInIndicator),typeof(I2SOutIndicator),typeof(LVDSIndicator),typeof(SPDifInIndicator),typeof(SPDifOutIndicator),
                        typeof(UartSupportIndicator),typeof(USBIndicator),typeof(LinkModeIndicator),typeof(EthernetIndicator),typeof(I2c0Indicator),typeof(I2c1Indicator),typeof(I2c2Indicator),typeof(I2cM0Indicator),typeof(I2cS0Indicator),typeof(I2cM1Indicator),
                        typeof(I2cS1Indicator),typeof(HdiInIndicator),typeof(HdiOutIndicator),typeof(CirInIndicator),typeof(CirOutIndicator)
                    }
                },
                {
                    IndicatorCategory.Port,
                    new[]
                    {
                        typeof(HDBTPortIndicator),typeof(FiberPortIndicator)
                    }
                },
                {
                    IndicatorCategory.Hdcp,
                    new[]
                    {
                        typeof(HdcpIndicator_HdmiRxHdcpRx),typeof(HdcpIndicator_HdmiRxHdcpTx),typeof(HdcpIndicator_HdmiTxHdcpRx),typeof(HdcpIndicator_HdmiTxHdcpTx),typeof(HdcpIndicator_Dhdi0_Hdcp_Slave),typeof(HdcpIndicator_Dhdi0_Hdcp_Master),typeof(HdcpIndicator_Dhdi1_Hdcp_Slave),typeof(HdcpIndicator_Dhdi1_Hdcp_Master)
                    }
                },
            };

        public static Indicator[] CreateAll()
        {
            // create all indicators
            var res = new List<Indicator>();
            // The order in which categories are visited comes from Dictionary enumeration, which
            // the Dictionary contract does not promise to match the order of the initializer.
            foreach (var category in _indicators.Keys)
            {
                foreach (var type in _indicators[category])
                {
                    // A new object is made on every call, so two CreateAll calls never share
                    // indicator instances.
                    var indicator = (Indicator)Activator.CreateInstance(type);
                    // The category is set only after construction, so an indicator's constructor
                    // cannot rely on it.
                    indicator.Category = category;
                    res.Add(indicator);
                }
            }
            // The length is the sum of all array lengths, duplicates included: 4 + 6 + 5 + 1 + 24
            // + 2 + 8 = 50 indicators.
            return res.ToArray();
        }
    }
}
