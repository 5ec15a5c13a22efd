/*
 * Polls a VCP device until its EPROM status register no longer reports a write in progress, or
 * until a timeout in seconds expires. It then prints either the formatted final response or a
 * failure message. One request frame is built up front and resent on each poll, and the device
 * port is closed on both the success path and the timeout path.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Tools.Helpers;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;
using Privito.Discovering;
using Privito.Discovering.Hif;
using CydaLio.Exceptions;

namespace CydaLio
{
    /// <summary>
    /// Feature to block until flash is free (or failed)
    /// </summary>
    public class VcpEpromWaitFeature : Feature
    {
        private const int FLASH_IS_READY_POLL_INTERVAL_MS = 333;

        private readonly int _waitTimeout;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="app">CydaLio application instance</param>
        /// <param name="parameters">Parameters parsed for vcp wait comand</param>
        public VcpEpromWaitFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            // The timeout parameter is read as whole seconds.
            _waitTimeout = Convert.ToInt32(parameters[ParameterId.WaitTimeout]);
        }

        /// <summary>
        /// Executes the VCP eprom_wait command
        /// </summary>
        public override void Execute()
        {
            // Only VCP network addresses are accepted, because the frame is built with the VCP
            // address taken from one.
            if(!(Address is VcpNetworkAddress))
            {
                throw new Exception(String.Format("Usupported address type {0}", Address.Type));
            }
            var vcpAddress = (VcpNetworkAddress)Address;

            var discoveredDevices = ResolveDeviceList();
            var device = ValidateDevices(discoveredDevices);

            var api = CreateHifApi(device.PortName);
            var request = VcpCommandHelper.CreateRequest(CommandName, Parameters);

            var frame = api.Hif.Vcp.CreateFrame(vcpAddress.VcpAddress, (VcpTlv)request, api.Context);

            // Polls happen every 333 ms plus the exchange time, so a 5 s timeout allows at most
            // about 15 exchanges; a timeout of 0 skips the loop and reports failure immediately.
            var timeout = TimeSpan.FromSeconds(_waitTimeout);
            var stopwatch = Stopwatch.StartNew();
            // Any status other than WriteInProgress ends the wait, including failure states, and the response
            // is printed.
            while(stopwatch.Elapsed < timeout)
            {
                var responseFrame = api.Hif.Vcp.Exchange(frame, api.Context);
                var status = VcpCommandHelper.VcpEprWait.ParseEpromStatusRegisterFromResponse(responseFrame.Bytes);
                var success = status != EpromStatus.WriteInProgress;
                if(success)
                {
                    Console.WriteLine(VcpCommandHelper.ParseAndFormatResponse(responseFrame.Bytes));
                    App.PortFactory.CloseInterface(device.PortName);
                    return;
                }

                Thread.Sleep(FLASH_IS_READY_POLL_INTERVAL_MS);
            }

            App.PortFactory.CloseInterface(device.PortName);
            Console.WriteLine("Waiting failed!");
        }
    }
}
