/*
 * Base for single-register ACMP commands. The constructor reads a port and a "logical-physical"
 * hex device address. Execute accepts only a port name that parses and whose interface is ACMP. It
 * opens that interface, wraps it in an ACMP transport and API, and passes the API to the
 * subclass's ExecuteInner. Subclasses print the RESULT_* strings so callers can read the outcome
 * from the output.
 */
using System;

using Privito.Communication;
using Privito.Communication.Acmp;

namespace CydaLio
{
    public abstract class AcmpExchangeFeature : Feature
    {
        public const string RESULT_SUCCESS = "Result: Success";
        public const string RESULT_FAIL = "Result: Fail";
        public const string RESULT_WRITE_SUCCESS = "Result Write: Success";
        public const string RESULT_WRITE_FAIL = "Result Write: Fail";
        public const string RESULT_VERIFY_SUCCESS = "Result Verify: Success";
        public const string RESULT_VERIFY_FAIL = "Result Verify: Fail";

        public string PortName { get; }
        public byte LogicalAddress { get; }
        public byte PhysicalAddress { get; }

        public AcmpExchangeFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            PortName = parameters[ParameterId.Port];

            // The device address is split on '-', with empty parts dropped. For example, "0A-1F"
            // gives logical address 10 and physical address 31, and "0A--1F" gives the same. Fewer
            // than two parts throws IndexOutOfRangeException.
            var deviceParameter = parameters.GetCustom(ParameterId.DeviceAddress, x => x).Split("-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            LogicalAddress = Convert.ToByte(deviceParameter[0], 16);
            PhysicalAddress = Convert.ToByte(deviceParameter[1], 16);
        }

        public override void Execute()
        {
            Privito.Communication.PortName portName;
            // A port string that does not parse, or that names a non-ACMP interface, falls through
            // to the "Invalid port argument" exception.
            if (Privito.Communication.PortName.TryCreate(PortName, out portName))
            {
                if (portName.Interface == InterfaceType.Acmp)
                {
                    var iface = App.PortFactory.GetInterface(portName);

                    // The transport is made by the base class's CreateTransport with the ACMP
                    // protocol type.
                    var api = new AcmpApi(CreateTransport(iface, ProtocolType.Acmp));
                    ExecuteInner(api);

                    return;
                }
            }

            throw new Exception("Invalid port argument.");
        }

        /// <summary>
        /// Called once Execute has an open ACMP API. It does the register exchange and prints the
        /// result lines.
        /// </summary>
        protected abstract void ExecuteInner(AcmpApi api);
    }
}
