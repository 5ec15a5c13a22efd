/*
 * Runs one VCP command against the device behind a VCP network address and prints any result to
 * the console. Execute resolves and validates the device, opens a HIF API on its port, then
 * branches: register reads and writes use the API's register calls, while any other command
 * becomes a request TLV that is framed for the VCP address, exchanged, and formatted. The port is
 * closed once the command completes.
 */
using System;
using System.Collections.Generic;

using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Regs;

namespace CydaLio {
	public class VcpExchangeFeature : Feature {
		public VcpExchangeFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters) {
		}

		public override void Execute() {
			// Only VCP network addresses carry the VcpAddress needed when framing generic
			// commands.
			if (!(Address is VcpNetworkAddress networkAddress)) {
				throw new Exception($"Unsupported address type {Address.Type}");
			}

			List<DeviceBarebone> devices = ResolveDeviceList();
			DeviceBarebone device = ValidateDevices(devices);

			HifApi api = CreateHifApi(device.PortName);

			// Register commands fill in missing firmware info and chip family on the device record
			// before ReadRegs or WriteRegs receive it.
			if ((Command == CommandId.VcpReadReg || Command == CommandId.VcpWriteReg) && device.Firmware is null) {
				device.Firmware = api.GetFirmwareInfo(device, false);
				device.ChipFamily = device.Firmware.Family;
			}

			if (Command == CommandId.VcpReadReg) {
				// Parsed as hex, so "1F" gives 31; the read value prints as eight hex digits, e.g.
				// 0000001F.
				uint address = Parameters.GetCustom(ParameterId.RegAddress, x => Convert.ToUInt32(x, 16));
				Console.WriteLine(api.ReadRegs(device, new[] { address })[0].Value.ToString("X8"));
			} else if (Command == CommandId.VcpWriteReg) {
				uint address = Parameters.GetCustom(ParameterId.RegAddress, x => Convert.ToUInt32(x, 16));
				uint value = Parameters.GetCustom(ParameterId.RegValue, x => Convert.ToUInt32(x, 16));
				api.WriteRegs(device, new[] { new Reg(address, value) });
			} else {
				// The request is cast to VcpTlv for framing.
				HifPacket request = VcpCommandHelper.CreateRequest(CommandName, Parameters);
				VcpFrame frame = api.Hif.Vcp.CreateFrame(networkAddress.VcpAddress, (VcpTlv)request, api.Context);
				var response = api.Hif.Vcp.Exchange(frame, api.Context);
				Console.WriteLine(VcpCommandHelper.ParseAndFormatResponse(response.Bytes));
			}

			App.PortFactory.CloseInterface(device.PortName);
		}
	}
}
