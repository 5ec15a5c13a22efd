/*
 * Shows the HDCP state of one engine instance on HawkEye chips. HdcpIndicator reads two VCP leaves
 * for its Instance, each keyed by that instance as a single byte. The read callbacks fill one
 * shared HdcpIndicatorData object, whose properties turn the nullable fields into display text.
 * Each subclass only sets the instance in its constructor, giving one indicator per engine.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Communication;
using Privito.Discovering.Hif;

namespace ValUE.Business.Indications.Indicators
{
    /// <summary>
    /// Each nullable field stays null until a read fills it, and its display property shows "N/A"
    /// in its place.
    /// </summary>
    public class HdcpIndicatorData
    {
        public HdcpInstanceNumber Instance { get; set; }

        public HdcpConfiguredProtocolType? ConfiguredType { get; set; }
        public HdcpActualProtocolType? ActualType { get; set; }
        public HdcpStatus? HdcpStatus { get; set; }
        public bool? EnctiptionDecriptionState { get; set; }

        public string InstanceDisplayName => Instance.DisplayingName();
        public string InstanceShortDisplayName => Instance.ShortDisplayingName();

        public string ConfiguredTypeDisplayName => !ConfiguredType.HasValue ? "N/A" : ConfiguredType.Value.DisplayingName();
        public string ActualTypeDisplayName => !ActualType.HasValue ? "N/A" : ActualType.Value.DisplayingName();

        public string HdcpStatusDisplayName => !HdcpStatus.HasValue ? "N/A" : HdcpStatus.Value.DisplayingName();

        public string EnctiptionDecriptionDisplayName 
        {
            get
            {
                if (EnctiptionDecriptionState.HasValue)
                {
                    return EnctiptionDecriptionState.Value ? "Enabled" : "Disabled";
                }
                else
                {
                    return "N/A";
                }
            }
        }
    }

    public class HdcpIndicator : Indicator<HdcpIndicatorData>
    {
        public HdcpIndicator()
        {
            SupportingFamily = new List<ChipFamily>() 
            { 
                ChipFamily.HawkEye
            };
        }

        protected virtual HdcpInstanceNumber Instance { get; set; }

        /// <summary>
        /// The name falls back to an empty string when the instance has no display name.
        /// </summary>
        public override string Name => Instance.DisplayingName() ?? "";

        public override object FormatValue()
        {
            // This returns the data object itself rather than a string, so a consumer can use its
            // separate display properties.
            return Value;
        }

        protected override HdcpIndicatorData ReadValue()
        {
            HdcpIndicatorData data = new HdcpIndicatorData();

            // Without VCP the empty object is returned, so every display property reads "N/A" and
            // Instance keeps its default value.
            if (Context.Chip.Protocol.SupportsVcp() == false)
            {
                return data;
            }

            // The callback's return value is discarded, and the result reaches the caller by
            // changing the captured data object. Instance is assigned only inside this callback.
            HifReadLeaf<ConfigHdcpEngineInitializationLeaf>(new byte[1]{ Instance.ToByte() }, x => 
            { 
                data.ConfiguredType = x.ConfiguredType;
                data.Instance = Instance;

                return data;
            });

            // The second read adds runtime status, actual protocol type and encryption state to
            // the same object, after the configured type from the first read.
            HifReadLeaf<HdcpEngineStatusLeaf>(new byte[1] { Instance.ToByte() }, x =>
            {
                data.HdcpStatus = x.Status;
                data.ActualType = x.ActualType;
                data.EnctiptionDecriptionState = x.EncriptionDecriptionState;

                return data;
            });

            return data;
        }
    }

    /// <summary>
    /// Each of the eight subclasses sets Instance once in its constructor, and Name and both leaf
    /// reads depend on it.
    /// </summary>
    public class HdcpIndicator_HdmiRxHdcpRx : HdcpIndicator
    {
        public HdcpIndicator_HdmiRxHdcpRx()
        {
            Instance = HdcpInstanceNumber.HDMI_RxHDCP_Rx; 
        }
    }

    public class HdcpIndicator_HdmiRxHdcpTx : HdcpIndicator
    {
        public HdcpIndicator_HdmiRxHdcpTx()
        {
            Instance = HdcpInstanceNumber.HDMI_RxHDCP_Tx;
        }
    }

    public class HdcpIndicator_HdmiTxHdcpRx : HdcpIndicator
    {
        public HdcpIndicator_HdmiTxHdcpRx()
        {
            Instance = HdcpInstanceNumber.HDMI_TxHDCP_Rx;
        }
    }

    public class HdcpIndicator_HdmiTxHdcpTx : HdcpIndicator
    {
        public HdcpIndicator_HdmiTxHdcpTx()
        {
            Instance = HdcpInstanceNumber.HDMI_TxHDCP_Tx;
        }
    }

    public class HdcpIndicator_Dhdi0_Hdcp_Slave : HdcpIndicator
    {
        public HdcpIndicator_Dhdi0_Hdcp_Slave()
        {
            Instance = HdcpInstanceNumber.DHDI0_Hdcp_Slave;
        }
    }

    public class HdcpIndicator_Dhdi0_Hdcp_Master : HdcpIndicator
    {
        public HdcpIndicator_Dhdi0_Hdcp_Master()
        {
            Instance = HdcpInstanceNumber.DHDI0_Hdcp_Master;
        }
    }

    public class HdcpIndicator_Dhdi1_Hdcp_Slave : HdcpIndicator
    {
        public HdcpIndicator_Dhdi1_Hdcp_Slave()
        {
            Instance = HdcpInstanceNumber.DHDI1_Hdcp_Slave;
        }
    }

    public class HdcpIndicator_Dhdi1_Hdcp_Master : HdcpIndicator
    {
        public HdcpIndicator_Dhdi1_Hdcp_Master()
        {
            Instance = HdcpInstanceNumber.DHDI1_Hdcp_Master;
        }
    }

}
