/*
 * Extension methods on APhyAppApi, each of which builds one device command, sends it to a chip or
 * network address, and returns nothing, one decoded field, or the command object itself. Most
 * wrappers go through RunCommand. The IChip overload attaches the chip's APhyApp to the command
 * and forwards to the address overload, which sends the command's code and parameter bytes, stores
 * the reply in Data, and throws if the command then reports itself invalid. Other methods use the
 * fluent Run<TCommand>().On(...) or OnFuSa(...) chain instead. The event helpers pair a send with
 * an APhyEventAwaiter and block on its Done handle until a timeout. A few composite methods,
 * FifoInitSpi and GetLinkGear among them, choose their steps by chip type and app version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
namespace Privito.Discovering.APhyApp
{
	/// <summary>
	/// Stateless holder of the wrappers. Each call creates a fresh command instance, so nothing is
	/// shared between calls except the api and target objects passed in.
	/// </summary>
	public static class APhyAppApiExtensions
	{
		/// <summary>
		/// Resets the link on one port. This wrapper narrows portId to a byte before building the
		/// command, whereas the other APhy wrappers hand the enum straight to their command
		/// constructors.
		/// </summary>
		public static void APhyResetLink(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, Communication.APhy.APhyLinkResetModeEnum resetMode)
		{
			var c = new APhyResetLinkCommand((byte)portId, resetMode);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Reads the receive diagnostic counters of one port. The values are taken from the
		/// command's Counters property only after RunCommand has filled Data and passed the
		/// validity check, so a rejected reply throws instead of returning counters.
		/// </summary>
		public static Communication.APhy.APhyRxDiagCounters APhyReadRtsDiagCounters(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId)
		{
			var c = new APhyReadRtsDiagCountersCommand(portId);
			api.RunCommand(target, c);
			return c.Counters;
		}

		/// <summary>
		/// Clears the port's receive diagnostic counters. The device's reply is checked for
		/// validity but nothing is returned to the caller.
		/// </summary>
		public static void APhyClearRtsDiagCounters(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId)
		{
			var c = new APhyClearRtsDiagCountersCommand(portId);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Turns diagnostic counting on the port on when state is true and off when it is false.
		/// </summary>
		public static void APhyEnableRtsDiagCounters(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, bool state)
		{
			var c = new APhyEnableRtsDiagCountersCommand(portId, state);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Sends the configure command for a single port with no extra parameters.
		/// </summary>
		public static void APhyConfigure(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId)
		{
			var c = new APhyConfigureCommand(portId);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Writes one configuration parameter on a port. The 64-bit value is passed unchanged to
		/// the command, which decides how it is encoded.
		/// </summary>
		public static void APhyChangeParams(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, Communication.APhy.APhyConfigParamEnum param, ulong value)
		{
			var c = new APhyChangeParamsCommand(portId, param, value);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Requests a gear change on a port. GetLinkGear is the read-side counterpart.
		/// </summary>
		public static void APhyChangeGear(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, Communication.APhy.APhyLinkGearModeEnum gear)
		{
			var c = new APhyChangeGearCommand(portId, gear);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Clears the link indication passed as indication on the given port.
		/// </summary>
		public static void APhyClearLinkIndicator(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, Communication.APhy.APhyLinkIndicationEnum indication)
		{
			var c = new APhyClearLinkIndicatorCommand(portId, indication);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Reads one parameter as a ulong taken from the command's Value after a valid reply.
		/// GetUpdateId and the B0 path of GetLinkGear are built on this method.
		/// </summary>
		public static ulong APhyReadParams(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, Communication.APhy.APhyReadParamsEnum param)
		{
			var c = new APhyReadParamsCommand(portId, param);
			api.RunCommand(target, c);
			return c.Value;
		}

		/// <summary>
		/// Returns the gear monitoring information that the command decoded from the reply.
		/// </summary>
		public static Communication.APhy.APhyMonitorGear APhyMonitorGear(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId)
		{
			var c = new APhyMonitorGearCommand(portId);
			api.RunCommand(target, c);
			return c.Info;
		}

		/// <summary>
		/// The cast to ushort keeps only the low 16 bits of the 64-bit parameter, so a raw value of
		/// 0x12345 comes back as 0x2345.
		/// </summary>
		public static ushort GetUpdateId(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId)
		{
			return (ushort)api.APhyReadParams(target, portId, Communication.APhy.APhyReadParamsEnum.PHY_PARAM_FW_UP_ID);
		}

		/// <summary>
		/// Writes the update id that GetUpdateId reads back through the PHY_PARAM_FW_UP_ID
		/// parameter.
		/// </summary>
		public static void APhySetUpdateId(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, ushort updateId)
		{
			var c = new APhySetUpdateIdCommand(portId, updateId);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Sends the patch elements through the fluent chain and waits up to timeout for a message
		/// that messageFilter accepts. It returns true if such a message arrived, and the matched
		/// message in m is thrown away. A false result means the timeout passed; no exception is
		/// thrown for it.
		/// </summary>
		public static bool ApplyPatch(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, IEnumerable<uint> patchElements, int timeout, Func<Communication.APhyApp.APhyAppMessage, bool> messageFilter)
		{
			Communication.APhyApp.APhyAppMessage m;
			return api.Run<ApplyPatchCommand>(x =>
			{
				x.Init(portId, patchElements);
			}).On(target).ExecuteAndTryWaitEvent(messageFilter, timeout, out m);
		}

		/// <summary>
		/// Returns the link status decoded by the command for the given port.
		/// </summary>
		public static Privito.Communication.APhy.APhyMonitorLink MonitorLinkStatus(this Privito.Communication.APhyApp.APhyAppApi api, IChip target, Privito.Communication.APhy.APhyPortEnum portId)
		{
			var c = new MonitorLinkStatusCommand(portId);
			api.RunCommand(target, c);
			return c.Status;
		}

		/// <summary>
		/// Sends the sleep command to one port. WakeUp sends its counterpart.
		/// </summary>
		public static void Sleep(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId)
		{
			var c = new SleepCommand(portId);
			api.RunCommand(target, c);
		}

		public static void WakeUp(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId)
		{
			var c = new WakeUpCommand(portId);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Sends the manual stop command for one port with no further parameters.
		/// </summary>
		public static void ManualStop(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId)
		{
			var c = new ManualStopCommand(portId);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Puts the port into the test mode given by testId.
		/// </summary>
		public static void EnableTestMode(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum portId, Communication.APhy.APhyPortTestMode testId)
		{
			var c = new EnableTestModeCommand(portId, testId);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// The Bist wrappers return the command object itself, not a decoded value, so callers can
		/// read whatever reply fields the command exposes after a valid response. All of them take
		/// the port as a raw byte.
		/// </summary>
		public static BistChangeParamsTxCommand BistChangeParamsTx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Communication.APhy.CyletraBistParamE param, uint value)
		{
			var c = new BistChangeParamsTxCommand(portId, param, value);
			api.RunCommand(target, c);
			return c;
		}

		public static BistConfigureTxCommand BistConfigureTx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistConfigureTxCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static BistEnableTxCommand BistEnableTx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistEnableTxCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static BistStartTxCommand BistStartTx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistStartTxCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static BistStopTxCommand BistStopTx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistStopTxCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static BistSingleGoTxCommand BistSingleGoTx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistSingleGoTxCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static BistClearCountTxCommand BistTxClearCounters(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistClearCountTxCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		/// <summary>
		/// Returns the transmit-side counter command so that the caller can read the counts from
		/// it.
		/// </summary>
		public static BistReadCountTx BistTxReadCounters(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistReadCountTx(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static BistChangeParamsRxCommand BistChangeParamsRx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Communication.APhy.CyletraBistParamE param, uint value)
		{
			var c = new BistChangeParamsRxCommand(portId, param, value);
			api.RunCommand(target, c);
			return c;
		}

		public static BistConfigureRxCommand BistConfigureRx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistConfigureRxCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static BistEnableRxCommand BistEnableRx(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistEnableRxCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		/// <summary>
		/// Returns the receive-side results command. Its decoded fields hold the outcome of the
		/// receive test.
		/// </summary>
		public static BistRxReadResultsCommand BistRxReadResults(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistRxReadResultsCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static BistRxClearCountersCommand BistRxClearCounters(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new BistRxClearCountersCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		/// <summary>
		/// Entry point for chip-level commands. App is set from the chip before sending, so that
		/// the command is bound to that chip's application when Data is filled and validated. The
		/// command is then sent to the chip's Address.
		/// </summary>
		public static void RunCommand(this Communication.APhyApp.APhyAppApi api, IChip target, APhyAppCommand command)
		{
			command.App = target.APhyApp;
			api.RunCommand(target.Address, command);
		}

		/// <summary>
		/// Sends the command's Code and Parameter bytes and stores the reply in command.Data.
		/// IsValid is checked only after Data is set, so validation runs against this reply, and a
		/// failure throws with the code and ValidationError in the message. The awaiter is optional
		/// and is passed through unchanged.
		/// </summary>
		public static void RunCommand(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, APhyAppCommand command, Communication.APhyEventAwaiter awaiter = null)
		{
			command.Data = api.RunCommand(target, command.Code, command.Parameter, awaiter);

			if (!command.IsValid)
				throw new Exception(string.Format("Command {0} is not valid: {1}.", command.Code, command.ValidationError));
		}

		/// <summary>
		/// Shortcut for commands without a payload: sends an empty byte array in place of a
		/// payload.
		/// </summary>
		public static byte[] RunCommand(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Privito.Communication.APhy.HostCmdEnum command) => api.RunCommand(target, command, new byte[0]);

		/// <summary>
		/// Splits the address into process and device and sends the raw command number. The casts
		/// throw if target is not an APhyNetworkAddress. That failure, and any failure of the send
		/// itself, is wrapped in an exception naming the command and the address, and the original
		/// exception is kept as the inner exception.
		/// </summary>
		public static byte[] RunCommand(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Privito.Communication.APhy.HostCmdEnum command, byte[] payload, Communication.APhyEventAwaiter awaiter = null)
		{
			try
			{
				var process = ((APhyNetworkAddress)target).Process;
				var device = ((APhyNetworkAddress)target).Device;
				return api.RunCommand(process, device, (ushort)command, payload, awaiter);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Failed to run command {0} for address {1}.", command, target), e);
			}
		}

		/// <summary>
		/// Creates the register definition with a null chip, so this overload has no chip context.
		/// The register's Address is narrowed to uint and read through the retrying ReadReg. The
		/// raw word is stored in Value, from which the register's typed fields are exposed.
		/// </summary>
		public static T ReadReg<T>(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, bool retry = false) where T : Privito.Regs.Reg, new()
		{
			var r = Regs.RegDefs.CreateReg<T>(null);
			r.Value = ReadReg(api, target, (uint)r.Address, retry);
			return r;
		}

		/// <summary>
		/// Same as the address overload, except that the register is created for this chip before
		/// its address is read from the chip's Address.
		/// </summary>
		public static T ReadReg<T>(this Communication.APhyApp.APhyAppApi api, IChip target, bool retry = false) where T : Privito.Regs.Reg, new()
		{
			var r = Regs.RegDefs.CreateReg<T>(target);
			r.Value = ReadReg(api, target.Address, (uint)r.Address, retry);
			return r;
		}

		/// <summary>
		/// With retry true, the single read is handed to ExecuteWithRetry together with
		/// DiscoveringOptions.RetryCount + 1 and RetryDelay. Without retry, it is called once. The
		/// inner call binds to the three-argument overload, because C# prefers a candidate that
		/// needs no default arguments, so there is no recursion here. Any failure is rewrapped with
		/// the address as eight hex digits, for example 0x1F0 appears as 000001F0.
		/// </summary>
		public static uint ReadReg(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, uint address, bool retry = false)
		{
			try
			{
				if (retry)
					return api.ExecuteWithRetry(() => ReadReg(api, target, address), DiscoveringOptions.RetryCount + 1, DiscoveringOptions.RetryDelay);

				return ReadReg(api, target, address);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Failed to read register {0:X8}.", address), e);
			}
		}

		/// <summary>
		/// Reads one register word through a ReadRifRegCommand. The assignment with the cast exists
		/// only for its check: it throws before any command is built if target is not an
		/// APhyNetworkAddress.
		/// </summary>
		public static uint ReadReg(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, uint address)
		{
			target = (APhyNetworkAddress)target;

			var c = new ReadRifRegCommand();
			c.Init(address);
			api.RunCommand(target, c);
			return c.Value;
		}

		/// <summary>
		/// Reads several registers in a single command. The returned Reg array is whatever the
		/// command decoded, in the form the command builds it.
		/// </summary>
		public static Privito.Regs.Reg[] ReadRegs(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, uint[] addresses)
		{
			target = (APhyNetworkAddress)target;

			var c = new ReadRifMultipleRegsCommand();
			c.Init(addresses);
			api.RunCommand(target, c);
			return c.Registers;
		}

		/// <summary>
		/// Writes one register value. The optional awaiter is passed to the send, so a caller can
		/// catch an event that the write triggers.
		/// </summary>
		public static void WriteReg(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, uint address, uint value, Communication.APhyEventAwaiter awaiter = null)
		{
			target = (APhyNetworkAddress)target;

			var c = new WriteRifRegCommand();
			c.Init(address, value);
			api.RunCommand(target, c, awaiter);
		}

		/// <summary>
		/// Writes several registers in one command. Like WriteReg, it checks the address type first
		/// and passes the awaiter through.
		/// </summary>
		public static void WriteRegs(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Privito.Regs.Reg[] regs, Communication.APhyEventAwaiter awaiter = null)
		{
			target = (APhyNetworkAddress)target;

			var c = new WriteRifMultipleRegsCommand();
			c.Init(regs);
			api.RunCommand(target, c, awaiter);
		}

		/// <summary>
		/// Reads a block of one word. Single() throws unless the command returned exactly one
		/// value, so an empty or longer reply surfaces as an exception and not as a wrong value.
		/// </summary>
		public static uint ReadAcmdReg(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, ushort address)
		{
			return api.ReadAcmdRegs(target, address, 1).Single();
		}

		/// <summary>
		/// Reads count consecutive words starting at the 16-bit address. The Execute selector
		/// copies Values into a new array.
		/// </summary>
		public static uint[] ReadAcmdRegs(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, ushort address, ushort count)
		{
			return api.Run<ReadAcmdRegCommand>(x =>
			{
				x.Init(address, count);
			}).On(target).Execute(x => x.Values.ToArray());
		}

		/// <summary>
		/// Writes one word to a 16-bit address. It checks the address type the same way as
		/// WriteReg.
		/// </summary>
		public static void WriteAcmdReg(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, ushort address, uint value)
		{
			target = (APhyNetworkAddress)target;

			var c = new WriteAcmdRegCommand();
			c.Init(address, value);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Forwarding overload: uses the chip's Address with no filter.
		/// </summary>
		public static TEvent RunCommandAndWaitEvent<TEvent>(this Communication.APhyApp.APhyAppApi api, IChip target, APhyAppCommand command, int timeout) where TEvent : Communication.APhyApp.APhyAppEvent, new()
		{
			return api.RunCommandAndWaitEvent<TEvent>(target.Address, command, timeout);
		}

		/// <summary>
		/// A null filter means the first event whose payload id matches TEvent's code is accepted.
		/// </summary>
		public static TEvent RunCommandAndWaitEvent<TEvent>(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, APhyAppCommand command, int timeout) where TEvent : Communication.APhyApp.APhyAppEvent, new()
		{
			return api.RunCommandAndWaitEvent<TEvent>(target, command, null, timeout);
		}

		/// <summary>
		/// Forwards the chip's Address together with the caller's filter.
		/// </summary>
		public static TEvent RunCommandAndWaitEvent<TEvent>(this Communication.APhyApp.APhyAppApi api, IChip target, APhyAppCommand command, Func<TEvent, bool> filter, int timeout) where TEvent : Communication.APhyApp.APhyAppEvent, new()
		{
			return api.RunCommandAndWaitEvent<TEvent>(target.Address, command, filter, timeout);
		}

		/// <summary>
		/// One TEvent instance serves both as the code to match and as the decoder. For each
		/// incoming message with a matching PayloadId, its payload is loaded into e so the filter
		/// can inspect the decoded fields. Messages with any other id are rejected at once.
		/// </summary>
		public static TEvent RunCommandAndWaitEvent<TEvent>(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, APhyAppCommand command, Func<TEvent, bool> filter, int timeout) where TEvent : Communication.APhyApp.APhyAppEvent, new()
		{
			var e = new TEvent();

			var x = new Communication.APhyEventAwaiter(m =>
			{
				if (m.Header.PayloadId == (int)e.Code)
				{
					e.Data = m.Payload;
					return filter?.Invoke(e) ?? true;
				}

				return false;
			});

			// Throws if no accepted event arrives within timeout milliseconds. Otherwise e holds
			// the payload of the accepted event.
			e.Data = api.RunCommandAndWaitEvent(target, command, x, timeout);
			return e;
		}

		/// <summary>
		/// Splits the address into process and device and narrows the command code to ushort before
		/// sending with the awaiter.
		/// </summary>
		public static byte[] RunCommandAndWaitEvent(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, APhyAppCommand command, Communication.APhyEventAwaiter awaiter, int timeout)
		{
			var process = ((APhyNetworkAddress)target).Process;
			var device = ((APhyNetworkAddress)target).Device;
			return api.RunCommandAndWaitEvent(process, device, (ushort)command.Code, command.Parameter, awaiter, timeout);
		}

		/// <summary>
		/// Throwing form of RunCommandAndTryWaitEvent. awaiter must not be null, because it is read
		/// both on success and on timeout. On success the payload of awaiter.Event is returned.
		/// </summary>
		public static byte[] RunCommandAndWaitEvent(this Communication.APhyApp.APhyAppApi api, Privito.Communication.APhy.CyletraProcIdEnum process, byte device, ushort command, byte[] payload, Communication.APhyEventAwaiter awaiter, int timeout)
		{
			if (!api.RunCommandAndTryWaitEvent(process, device, command, payload, awaiter, timeout))
			{
				var b = new StringBuilder();
				b.Append(string.Format("Expected event was not received within timeout {0} ms.", timeout));

				// The timeout message lists every event the awaiter saw, one hex line each. For
				// example, a 500 ms timeout with two unrelated events gives "Expected event was
				// not received within timeout 500 ms. Received 2 event(s):" followed by two hex
				// lines.
				if (awaiter.AllEvents.Count > 0)
				{
					b.Append(string.Format(" Received {0} event(s):{1}{2}", awaiter.AllEvents.Count, Environment.NewLine, string.Join(Environment.NewLine, awaiter.AllEvents.Select(x => Common.HexString.ToHex(x.Bytes, "")))));
				}
				else
				{
					b.Append(" No other events received.");
				}

				throw new Exception(b.ToString());
			}

			return awaiter.Event.Payload;
		}

		/// <summary>
		/// Non-throwing variant for an address: same split into process and device, same code
		/// narrowing.
		/// </summary>
		public static bool RunCommandAndTryWaitEvent(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, APhyAppCommand command, Communication.APhyEventAwaiter awaiter, int timeout)
		{
			var process = ((APhyNetworkAddress)target).Process;
			var device = ((APhyNetworkAddress)target).Device;
			return api.RunCommandAndTryWaitEvent(process, device, (ushort)command.Code, command.Parameter, awaiter, timeout);
		}

		/// <summary>
		/// The command is sent with the awaiter before waiting begins, and then the method blocks
		/// on awaiter.Done for up to timeout milliseconds. The result is false when the wait times
		/// out.
		/// </summary>
		public static bool RunCommandAndTryWaitEvent(this Communication.APhyApp.APhyAppApi api, Privito.Communication.APhy.CyletraProcIdEnum process, byte device, ushort command, byte[] payload, Communication.APhyEventAwaiter awaiter, int timeout)
		{
			api.RunCommand(process, device, command, payload, awaiter);
			return awaiter.Done.WaitOne(timeout);
		}

		/// <summary>
		/// Registers with bitmap 0x7F, that is bits 0 through 6 set.
		/// </summary>
		public static void RegisterToAllEvents(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			api.RegisterToEvent(target, 0x7F);
		}

		/// <summary>
		/// Sends the registration command with the caller's bitmap to the address.
		/// </summary>
		public static void RegisterToEvent(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, uint bitmap)
		{
			api.Run<RegisterToEventCommand>(x =>
			{
				x.Init(bitmap);
			}).On(target).Execute();
		}

		/// <summary>
		/// Passes the three register values and the code unchanged to the subscription command.
		/// </summary>
		public static void RegisterToHwInterrupt(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, uint reg1, uint reg2, uint reg3, ushort code)
		{
			api.Run<SubscribeToNotificationCommand>(x =>
			{
				x.Init(reg1, reg2, reg3, code);
			}).On(target).Execute();
		}

		/// <summary>
		/// Starts the fluent chain without an initializer by passing null.
		/// </summary>
		public static APhyApiFluentStep1<TCommand> Run<TCommand>(this Communication.APhyApp.APhyAppApi api) where TCommand : APhyAppCommand, new()
		{
			return Run<TCommand>(api, null);
		}

		/// <summary>
		/// Creates the command and hands api, command and init to the first fluent step. Targeting
		/// and execution then happen through On or OnFuSa and Execute.
		/// </summary>
		public static APhyApiFluentStep1<TCommand> Run<TCommand>(this Communication.APhyApp.APhyAppApi api, Action<TCommand> init) where TCommand : APhyAppCommand, new()
		{
			var command = new TCommand();
			return new APhyApiFluentStep1<TCommand>(api, command, init);
		}

		/// <summary>
		/// Starts a content-get request for a leaf type without an initializer.
		/// </summary>
		public static APhyAppVcpFluentStep1<TLeaf> FifoVcpGet<TLeaf>(this Communication.APhyApp.APhyAppApi api) where TLeaf : Hif.Leaf, new()
		{
			return FifoVcpGet<TLeaf>(api, null);
		}

		/// <summary>
		/// Unlike Run, the leaf is created and init is applied right away, before the fluent step
		/// exists. The leaf is then wrapped with CONTENT_GET.
		/// </summary>
		public static APhyAppVcpFluentStep1<TLeaf> FifoVcpGet<TLeaf>(this Communication.APhyApp.APhyAppApi api, Action<TLeaf> init) where TLeaf : Hif.Leaf, new()
		{
			var leaf = new TLeaf();

			if (init != null)
				init(leaf);

			return new APhyAppVcpFluentStep1<TLeaf>(api, Communication.Hif.HifCommandType.CONTENT_GET, leaf);
		}

		public static APhyAppVcpFluentStep1<TLeaf> FifoVcpSet<TLeaf>(this Communication.APhyApp.APhyAppApi api) where TLeaf : Hif.Leaf, new()
		{
			return FifoVcpSet<TLeaf>(api, null);
		}

		/// <summary>
		/// Same as FifoVcpGet, except that the leaf is tagged CONTENT_SET, so its initialized
		/// values are what gets sent.
		/// </summary>
		public static APhyAppVcpFluentStep1<TLeaf> FifoVcpSet<TLeaf>(this Communication.APhyApp.APhyAppApi api, Action<TLeaf> init) where TLeaf : Hif.Leaf, new()
		{
			var leaf = new TLeaf();

			if (init != null)
				init(leaf);

			return new APhyAppVcpFluentStep1<TLeaf>(api, Communication.Hif.HifCommandType.CONTENT_SET, leaf);
		}

		/// <summary>
		/// Callers receive counters in a fixed order: short packets, then long packets, then, only
		/// when the chip's APhyApp version is App_3_5_0 or later, start-of-frame and end-of-frame
		/// counters. ToArray evaluates the concatenation once, here, after the command has
		/// completed.
		/// </summary>
		public static IEnumerable<CounterInfo> CsiSrcGetCounters(this Communication.APhyApp.APhyAppApi api, IChip chip, byte portId)
		{
			var c = new CsiSrcGetCounters(portId);
			api.RunCommand(chip, c);

			var counters = c.ShortPacketsCounters
				.Concat(c.LongPacketsCounters);

			if (chip.APhyApp.Version >= Abstractions.APhyAppVersion.App_3_5_0)
			{
				counters = counters
					.Concat(c.StartOfFramePacketsCounters)
					.Concat(c.EndOfFramePacketsCounters);
			}

			return counters.ToArray();
		}

		/// <summary>
		/// Passes the reset flag to the freeze command. No port is given, unlike the sink variant.
		/// </summary>
		public static void CsiSrcResetCounters(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, bool reset)
		{
			var c = new CsiSrcFreezeCounters(reset);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns a deferred concatenation of short, long and start-of-frame counters. Unlike
		/// CsiSrcGetCounters it is not copied into an array, so the command's collections are
		/// enumerated each time the result is enumerated.
		/// </summary>
		public static IEnumerable<CounterInfo> CsiSnkGetAllCounters(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId)
		{
			var c = new CsiSnkGetAllCounters(portId);
			api.RunCommand(target, c);

			return c.ShortPacketsCounters
				.Concat(c.LongPacketsCounters)
				.Concat(c.StartOfFramePacketsCounters);
		}

		/// <summary>
		/// Same deferred pattern as CsiSnkGetAllCounters, but the third group is the total-packet
		/// counters.
		/// </summary>
		public static IEnumerable<CounterInfo> CsiSnkGetA2iCounters(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId)
		{
			var c = new CsiSnkGetA2iCounters(portId);
			api.RunCommand(target, c);

			return c.ShortPacketsCounters
				.Concat(c.LongPacketsCounters)
				.Concat(c.TotalPacketsCounters);
		}

		public static void CsiSnkResetAllCounters(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId, bool reset)
		{
			var c = new CsiSnkFreezeAllCounters(portId, reset);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Passes the bitmap unchanged to the freeze command for the selected port.
		/// </summary>
		public static void CsiSnkResetA2iCounters(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId, byte bitmap)
		{
			var c = new CsiSnkFreezeA2iCounters(portId, bitmap);
			api.RunCommand(target, c);
		}

		public static void CsiSrcStart(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new CsiSrcStartCommand();
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Starts the sink on the given port. The source start takes no port.
		/// </summary>
		public static void CsiSnkStart(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId)
		{
			var c = new CsiSnkStartCommand(portId);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns the source state that the command decoded.
		/// </summary>
		public static Communication.APhy.CsiStateEnum CsiSrcGetStateCommand(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new CsiSrcGetStateCommand();
			api.RunCommand(target, c);
			return c.State;
		}

		public static void CsiSrcSetState(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Privito.Communication.APhy.CsiStateEnum state)
		{
			var c = new CsiSrcSetStateCommand(state);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns the States dictionary as the command built it, keyed by state with block
		/// bitmasks as values.
		/// </summary>
		public static IDictionary<Privito.Communication.APhy.CsiStateEnum, Privito.Communication.APhy.CsiSnkBlockBitmaskEnum> CsiSnkGetState(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Privito.Communication.APhy.CsiSnkBlockBitmaskEnum block)
		{
			var c = new CsiSnkGetStateCommand(block);
			api.RunCommand(target, c);
			return c.States;
		}

		public static void CsiSnkSetState(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Privito.Communication.APhy.CsiSnkBlockBitmaskEnum block, Privito.Communication.APhy.CsiStateEnum state)
		{
			var c = new CsiSnkSetStateCommand(block, state);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns the command itself so that all decoded source PHY parameters can be read from
		/// it.
		/// </summary>
		public static CsiSrcReadPhyParamsCommand CsiSrcReadPhyParams(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new CsiSrcReadPhyParamsCommand();
			api.RunCommand(target, c);
			return c;
		}

		public static CsiSnkReadPhyParamsCommand CsiSnkReadPhyParams(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId)
		{
			var c = new CsiSnkReadPhyParamsCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		/// <summary>
		/// Sends lane speed and lane count unchanged to the source PHY setup command.
		/// </summary>
		public static void CsiSrcInitCfgPhy(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, ushort laneSpeed, byte numberOfLanes)
		{
			var c = new CsiSrcInitCfgPhyCommand(laneSpeed, numberOfLanes);
			api.RunCommand(target, c);
		}

		public static void CsiSnkInitCfgPhy(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId, ushort laneSpeed, byte numberOfLanes)
		{
			var c = new CsiSnkInitCfgPhyCommand(portId, laneSpeed, numberOfLanes);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns the sink's VC mappings for the port as decoded by the command.
		/// </summary>
		public static IEnumerable<Communication.APhy.CsiVcRoutingInfo> CsiSnkGetVcMappings(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId)
		{
			var c = new CsiSnkReadVCMappingsCommand(portId);
			api.RunCommand(target, c);
			return c.Mappings;
		}

		/// <summary>
		/// Passes the mapping sequence to the write command, which takes care of encoding it.
		/// </summary>
		public static void CsiSnkSetVcMappings(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte portId, IEnumerable<Communication.APhy.CsiVcRoutingInfo> mappings)
		{
			var c = new CsiSnkWriteVCMappingsCommand(portId, mappings);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// The FuSa wrappers target the chip through OnFuSa and not On, so these commands take a
		/// different routing path from the rest of this class.
		/// </summary>
		public static void FusaInitSafety(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			api.Run<FusaInitSafetyCommand>()
				.OnFuSa(target)
				.Execute();
		}

		/// <summary>
		/// Passes the services value and the enable flag to the command unchanged.
		/// </summary>
		public static void FusaSetSafetyServices(this Communication.APhyApp.APhyAppApi api, IChip target, int services, bool enabled)
		{
			api.Run<FusaSetSafetyServicesCommand>(x =>
				{
					x.Init(services, enabled);
				})
				.OnFuSa(target)
				.Execute();
		}

		/// <summary>
		/// The timeout is a command argument sent to the device. The host does not wait on it.
		/// </summary>
		public static void FusaEnableSafety(this Communication.APhyApp.APhyAppApi api, IChip target, int timeout)
		{
			api.Run<FusaEnableSafetyCommand>(x =>
				{
					x.Init(timeout);
				})
				.OnFuSa(target)
				.Execute();
		}

		public static void FusaDisableSafety(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			api.Run<FusaDisableSafetyCommand>()
				.OnFuSa(target)
				.Execute();
		}

		/// <summary>
		/// Returns the executed command so that the caller can read the state fields it decoded.
		/// </summary>
		public static FusaGetStateCommand FusaGetState(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			return api.Run<FusaGetStateCommand>()
				.OnFuSa(target)
				.Execute();
		}

		public static void FusaRunSelfTestsServices(this Communication.APhyApp.APhyAppApi api, IChip target, int services)
		{
			api.Run<FusaRunSelfTestsServicesCommand>(x =>
				{
					x.Init(services);
				})
				.OnFuSa(target)
				.Execute();
		}

		/// <summary>
		/// Like FusaEnableSafety, passes the timeout as a command argument for the device.
		/// </summary>
		public static void FusaEssStartVerify(this Communication.APhyApp.APhyAppApi api, IChip target, int timeout)
		{
			api.Run<FusaEssStartVerifyCommand>(x =>
				{
					x.Init(timeout);
				})
				.OnFuSa(target)
				.Execute();
		}

		public static void FusaEssStopVerify(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			api.Run<FusaEssStopVerifyCommand>()
				.OnFuSa(target)
				.Execute();
		}

		/// <summary>
		/// The two flags select which counter groups are reset; both may be set together.
		/// </summary>
		public static void FusaEssReset(this Communication.APhyApp.APhyAppApi api, IChip target, bool resetMessageCounters, bool resetCrcCounters)
		{
			api.Run<FusaEssResetCommand>(x =>
				{
					x.Init(resetMessageCounters, resetCrcCounters);
				})
				.OnFuSa(target)
				.Execute();
		}

		public static void FusaMoveHwToSwServices(this Communication.APhyApp.APhyAppApi api, IChip target, int services)
		{
			api.Run<FusaMoveHwToSwServicesCommand>(x =>
				{
					x.Init(services);
				})
				.OnFuSa(target)
				.Execute();
		}

		/// <summary>
		/// FusaEnableChannel and FusaDisableChannel send the same command and differ only in the
		/// Boolean passed to Init.
		/// </summary>
		public static void FusaEnableChannel(this Communication.APhyApp.APhyAppApi api, IChip target, Privito.Communication.APhy.APhyPortEnum port)
		{
			api.Run<FusaEnableChannelCommand>(x =>
				{
					x.Init(port, true);
				})
				.OnFuSa(target)
				.Execute();
		}

		public static void FusaDisableChannel(this Communication.APhyApp.APhyAppApi api, IChip target, Privito.Communication.APhy.APhyPortEnum port)
		{
			api.Run<FusaEnableChannelCommand>(x =>
				{
					x.Init(port, false);
				})
				.OnFuSa(target)
				.Execute();
		}

		/// <summary>
		/// The chip Family is given to Init, and the returned command holds the decoded channels.
		/// </summary>
		public static FusaGetChannelsEnabledCommand FusaGetEnabledChannels(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			return api.Run<FusaGetChannelsEnabledCommand>(x =>
				{
					x.Init(target.Family);
				})
				.OnFuSa(target)
				.Execute();
		}

		public static FusaGetEssStateCommand FusaGetEssState(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			return api.Run<FusaGetEssStateCommand>()
				.OnFuSa(target)
				.Execute();
		}

		public static FusaGetHwServicesCommand FusaGetHwServices(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			return api.Run<FusaGetHwServicesCommand>()
				.OnFuSa(target)
				.Execute();
		}

		/// <summary>
		/// GEAR0_MODE is the starting value, but both branches overwrite it. For Va70xx B0 chips
		/// the gear comes from the PHY_PARAM_CONGEAR parameter, cut to its low byte. All other
		/// chips decode the port config register read through ACMD.
		/// </summary>
		public static Communication.APhy.APhyLinkGearModeEnum GetLinkGear(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var gear = Communication.APhy.APhyLinkGearModeEnum.GEAR0_MODE;

			if (target.IsVa70xxB0())
			{
				gear = (Communication.APhy.APhyLinkGearModeEnum)(byte)api.APhyReadParams(target, (Communication.APhy.APhyPortEnum)portId, Communication.APhy.APhyReadParamsEnum.PHY_PARAM_CONGEAR);
			}
			else
			{
				var r = Regs.RegDefs.CreateReg<Regs.PortConfigReg>(target, portId);
				r.Value = api.ReadAcmdReg(target.Address, (ushort)r.Address16);

				switch (r.ConGearSelect)
				{
					case Regs.PortConfigReg.GearSelectEnum.Gear0:
						gear = Communication.APhy.APhyLinkGearModeEnum.GEAR0_MODE;
						break;
					// Gear12 covers two gears, and ConGl3P2Opt decides between them. For example,
					// ConGearSelect Gear12 with ConGl3P2Opt 1 gives GEAR2_MODE, and with 0 it
					// gives GEAR1_MODE.
					case Regs.PortConfigReg.GearSelectEnum.Gear12:
						gear = r.ConGl3P2Opt != 0 ? Communication.APhy.APhyLinkGearModeEnum.GEAR2_MODE : Communication.APhy.APhyLinkGearModeEnum.GEAR1_MODE;
						break;
					case Regs.PortConfigReg.GearSelectEnum.Gear3:
						gear = Communication.APhy.APhyLinkGearModeEnum.GEAR3_MODE;
						break;
					default:
						// Any other selector value is passed through as a raw number, cut to a
						// byte and cast to the gear enum.
						gear = (Communication.APhy.APhyLinkGearModeEnum)(byte)r.ConGearSelect;
						break;
				}
			}

			return gear;
		}

		/// <summary>
		/// The port config register is read first in every case, so a failed read throws even when
		/// the gear alone would settle the profile. Gears 2 and 3 always map to SP2. For other
		/// gears ConGl3P2 chooses: nonzero gives SP2, zero gives SP1.
		/// </summary>
		public static Privito.Abstractions.Va70xxProfile GetLinkProfile(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Communication.APhy.APhyLinkGearModeEnum gear)
		{
			var r = Regs.RegDefs.CreateReg<Regs.PortConfigReg>(target, portId);
			r.Value = api.ReadAcmdReg(target.Address, (ushort)r.Address16);

			var profile = Abstractions.Va70xxProfile.SP1_PROFILE;

			if (gear == Communication.APhy.APhyLinkGearModeEnum.GEAR2_MODE || gear == Communication.APhy.APhyLinkGearModeEnum.GEAR3_MODE)
			{
				profile = Abstractions.Va70xxProfile.SP2_PROFILE;
			}
			else
			{
				profile = r.ConGl3P2 != 0 ? Abstractions.Va70xxProfile.SP2_PROFILE : Abstractions.Va70xxProfile.SP1_PROFILE;
			}

			return profile;
		}

		/// <summary>
		/// Resolve picks one of the four per-channel link status addresses based on portId. A
		/// single ACMD word is read from it, and the bit field given by arguments 8 and 3 is cast
		/// to the link status enum.
		/// </summary>
		public static Abstractions.Va70xxLinkStatus GetLinkStatus(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Communication.APhy.APhyPortEnum portId)
		{
			var address = Regs.AcmdRegAddresses.Resolve(
				portId,
				Regs.AcmdRegAddresses.CH0_LINKSTATUS_VA70XX,
				Regs.AcmdRegAddresses.CH1_LINKSTATUS_VA70XX,
				Regs.AcmdRegAddresses.CH2_LINKSTATUS_VA70XX,
				Regs.AcmdRegAddresses.CH3_LINKSTATUS_VA70XX);

			var data = api.ReadAcmdReg(target, address);
			return (Abstractions.Va70xxLinkStatus)(int)Common.Bytes.ByteConverter.ExtractField(data, 8, 3);
		}

		/// <summary>
		/// Same per-channel lookup as GetLinkStatus, but it takes the bit field at arguments 0 and
		/// 3 from the link quality register and cuts it to a byte.
		/// </summary>
		public static Communication.APhy.LinkQualityLevelEnum GetLinkQuality(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Communication.APhy.APhyPortEnum portId)
		{
			var address = Regs.AcmdRegAddresses.Resolve(
				portId,
				Regs.AcmdRegAddresses.CH0_LINKQUALITY_VA70XX,
				Regs.AcmdRegAddresses.CH1_LINKQUALITY_VA70XX,
				Regs.AcmdRegAddresses.CH2_LINKQUALITY_VA70XX,
				Regs.AcmdRegAddresses.CH3_LINKQUALITY_VA70XX);

			var data = api.ReadAcmdReg(target, address);
			return (Communication.APhy.LinkQualityLevelEnum)(byte)Common.Bytes.ByteConverter.ExtractField(data, 0, 3);
		}

		/// <summary>
		/// Asks the device for the port's lowest link quality level and returns only Level from the
		/// executed command.
		/// </summary>
		public static Communication.APhy.LinkQualityLevelEnum GetLinkQualityLowest(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Communication.APhy.APhyPortEnum portId)
		{
			return api.Run<APhyGetLowestLinkQualityLevelCommand>(x =>
				{
					x.Init(portId);
				})
				.On(target)
				.Execute(x => x.Level);
		}

		/// <summary>
		/// Apps at App_2_0_15 or later get the dedicated I2C init command. Older apps get the
		/// backward-compatible command set up through InitI2c.
		/// </summary>
		public static void FifoInitI2c(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			if (target.APhyApp.Version >= Privito.Abstractions.APhyAppVersion.App_2_0_15)
			{
				api.Run<FwProgInitI2cCommand>()
					.On(target)
					.Execute();
			}
			else
			{
				api.Run<FwProgInitBackwardCommand>(x =>
					{
						x.InitI2c();
					})
					.On(target)
					.Execute();
			}
		}

		/// <summary>
		/// Prepares SPI transfers, with steps that depend on chip type. Only Va7031 chips run the
		/// numbered adapter sequence, and only Va7044 chips get the adapter state check. For other
		/// chips mode stays ALWAYS_DRIVEN. The last step always sends the SPI init command suited
		/// to the app version.
		/// </summary>
		public static void FifoInitSpi(this Communication.APhyApp.APhyAppApi api, IChip target, byte bus, byte slave, uint rate, Communication.APhy.HostPlatform platform)
		{
			var mode = Communication.APhy.SpiCsModeEnum.ALWAYS_DRIVEN;
			if (target.IsVa7031())
			{
				// 1 Disable  SPI AL
				api.Run<SpiSetAdapterStateCommand>(x =>
				{
					x.Init(Communication.APhy.EnDisStateEnum.DISABLE);
				})
					.On(target)
					.Execute();

				// 2 Set AL to remote output
				api.Run<SpiSetOutputDirectionCommand>(x =>
					{
						x.Init(Communication.APhy.SPIOutputDirEnum.REMOTE_TO_MASTER);
					})
					.On(target)
					.Execute();

				// 3 Frequency [KHZ]
				api.Run<SpiSetClockFreqCommand>(x =>
				{
					// rate is in kHz while the command takes Hz, so 400 becomes 400000.
					x.Init(rate * 1000);
				})
					.On(target)
					.Execute();

				// 4 Fifo Threshold values
				var spiFifoThreshold = target.APhyApp.Version >= Abstractions.APhyAppVersion.App_2_0_18 ? (ushort)512 : (ushort)256;
				api.Run<SpiSetFifoThresholdCommand>(x =>
					{
						x.Init(spiFifoThreshold);
					})
					.On(target)
					.Execute();

				// Runs on the partner chip first: disable, set CS negation, re-enable. Afterwards
				// the target's own CS negation is set, and the CS modes of the two chips are
				// compared.
				if (target.APhyApp.Version >= Abstractions.APhyAppVersion.App_2_0_15)
				{
					// 5 push configs to VA7044 and update cs-driven
					api.Run<SpiSetAdapterStateCommand>(x =>
					{
						x.Init(Communication.APhy.EnDisStateEnum.DISABLE);
					})
						.On(target.APhyPartner)
						.Execute();

					api.Run<SpiSetCsNegationCommand>(x =>
					{
						x.Init(false);
					})
						.On(target.APhyPartner)
						.Execute();

					api.Run<SpiSetAdapterStateCommand>(x =>
					{
						x.Init(Communication.APhy.EnDisStateEnum.ENABLE);
					})
						.On(target.APhyPartner)
						.Execute();

					// 6 Set cs negation
					api.Run<SpiSetCsNegationCommand>(x =>
						{
							x.Init(false);
						})
						.On(target)
						.Execute();

					mode = target.GetSpiCsMode();
					var partnerMode = target.APhyPartner.GetSpiCsMode();

					// A mismatch throws before step 7, so in that case the target's adapter stays
					// in the disabled state set in step 1.
					if (mode != partnerMode)
					{
						throw new Exception($"SPI cs-mode is different in DT for devices: VA7044 - '{partnerMode}'  VA7031 - '{mode}'");
					}
				}

				// 7 Enable  SPI AL
				api.Run<SpiSetAdapterStateCommand>(x =>
				{
					x.Init(Communication.APhy.EnDisStateEnum.ENABLE);
				})
					.On(target)
					.Execute();
			}
			else if (target.IsVa7044())
			{
				mode = target.GetSpiCsMode();

				// In NEGATION_CONTROL mode the adapter must already be DISABLE. Any other state
				// stops the setup with an exception before the init command is sent.
				if (mode == Communication.APhy.SpiCsModeEnum.NEGATION_CONTROL)
				{
					var adapterState = api.Run<SpiGetAdapterStateCommand>()
						.On(target)
						.Execute()
						.State;
					if (adapterState != Communication.APhy.EnDisStateEnum.DISABLE)
					{
						throw new Exception($"SPI AL should be '{Communication.APhy.EnDisStateEnum.DISABLE}'. Current state is '{adapterState}'.");
					}
				}
			}

			// Only the newer init command carries platform and the resolved CS mode. The backward
			// command gets bus, slave and rate only.
			if (target.APhyApp.Version >= Privito.Abstractions.APhyAppVersion.App_2_0_15)
			{
				api.Run<FwProgInitSpiCommand>(x =>
					{
						x.Init(bus, slave, rate, platform, mode);
					})
					.On(target)
					.Execute();
			}
			else
			{
				api.Run<FwProgInitBackwardCommand>(x =>
					{
						x.InitSpi(bus, slave, rate);
					})
					.On(target)
					.Execute();
			}
		}

		/// <summary>
		/// The Gpio wrappers send Msio commands. Every one of them goes through the chip-level
		/// RunCommand, so the chip's app is attached first.
		/// </summary>
		public static void GpioSetAlState(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Communication.APhy.EnDisStateEnum state)
		{
			var c = new MsioSetAlStateCommand(portId, state);
			api.RunCommand(target, c);
		}

		public static void GpioSetAlTimeStampMode(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Communication.APhy.EnDisStateEnum state)
		{
			var c = new MsioSetAlTimestampCommand(portId, state);
			api.RunCommand(target, c);
		}

		public static void GpioSetSemplingScheme(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Communication.APhy.MsioSamplingScheme scheme)
		{
			var c = new MsioSetSamplingSchemeCommand(portId, scheme);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Sends the fast-channel bitmap for the port unchanged.
		/// </summary>
		public static void GpioSetFastChannel(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, ushort bitmap)
		{
			var c = new MsioSetFastChannelCommand(portId, bitmap);
			api.RunCommand(target, c);
		}

		public static void GpioSetDefaultChannel(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, ushort bitmap)
		{
			var c = new MsioSetDefaultChannelCommand(portId, bitmap);
			api.RunCommand(target, c);
		}

		public static void GpioSetSampleRate(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, byte sampleRate)
		{
			var c = new MsioSetSampleRateCommand(portId, sampleRate);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Sets both timeouts in one command. GpioGetKeepAliveTimeouts reads them back as a single
		/// response object.
		/// </summary>
		public static void GpioSetKeepAliveTimeouts(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, uint packetTimeout, uint fusaTimeout)
		{
			var c = new MsioSetKeepAliveTimeOutsCommand(portId, packetTimeout, fusaTimeout);
			api.RunCommand(target, c);
		}

		public static Communication.APhy.CyletraGpioKpaGetResp GpioGetKeepAliveTimeouts(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new MsioGetKeepAliveTimeOutsCommand(portId);
			api.RunCommand(target, c);
			return c.Timeouts;
		}

		/// <summary>
		/// Overload that takes a channel bitmask. The overload below sends a single gpio number and
		/// channel through the same command type.
		/// </summary>
		public static void GpioSetDuplicationChannel(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, ushort channelBitmask, Communication.APhy.MsioDirectionEnum direction, Communication.APhy.EnDisStateEnum state)
		{
			var c = new MsioSetDuplicationChannelCommand(portId, channelBitmask, direction, state);
			api.RunCommand(target, c);
		}

		public static void GpioSetDuplicationChannel(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, byte gpioNum, byte channel, Communication.APhy.MsioDirectionEnum direction, Communication.APhy.EnDisStateEnum state)
		{
			var c = new MsioSetDuplicationChannelCommand(portId, gpioNum, channel, direction, state);
			api.RunCommand(target, c);
		}

		public static void GpioSetRxRouting(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Privito.Communication.APhy.MsioRxRouting routing)
		{
			var c = new MsioAlSetRxRoutingCommand(portId, routing);
			api.RunCommand(target, c);
		}

		public static void GpioSetTxRouting(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Privito.Communication.APhy.MsioTxRouting routing)
		{
			var c = new MsioAlSetTxRoutingCommand(portId, routing);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Looks up the configuration by gpio id and not by port, and returns the Config that the
		/// command decoded.
		/// </summary>
		public static Communication.APhy.CyletraGpioInfoGetResp GpioGetConfig(this Communication.APhyApp.APhyAppApi api, IChip target, byte gpioId)
		{
			var c = new MsioGetGpioInfoCommand(gpioId);
			api.RunCommand(target, c);
			return c.Config;
		}

		/// <summary>
		/// Sets or clears the software register bit selected by bitnum.
		/// </summary>
		public static void SetSwReg(this Communication.APhyApp.APhyAppApi api, IChip target, byte bitnum, Communication.APhy.EnDisStateEnum state)
		{
			var c = new MsioSetSwRegCommand(bitnum, state);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns the command so that the caller can read the decoded bit state.
		/// </summary>
		public static MsioGetSwRegCommand GetSwReg(this Communication.APhyApp.APhyAppApi api, IChip target, byte bitnum)
		{
			var c = new MsioGetSwRegCommand(bitnum);
			api.RunCommand(target, c);
			return c;
		}

		/// <summary>
		/// These I2C wrappers return their commands so that the caller can inspect the reply
		/// fields.
		/// </summary>
		public static I2cResetCommmand ResetI2c(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Communication.APhy.EnDisStateEnum state)
		{
			var c = new I2cResetCommmand(portId, state);
			api.RunCommand(target, c);
			return c;
		}

		public static I2cResetDoneCommand I2cResetDone(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new I2cResetDoneCommand(portId);
			api.RunCommand(target, c);
			return c;
		}

		public static I2cRemoteInitResetCommand I2cInitResetRemote(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, Communication.APhy.EnDisStateEnum state)
		{
			var c = new I2cRemoteInitResetCommand(portId, state);
			api.RunCommand(target, c);
			return c;
		}

		/// <summary>
		/// Only fast and default channels come from the device. The rx and tx duplication fields of
		/// the result are set to 0 and are not read.
		/// </summary>
		public static Communication.APhy.cyletraMsioChannelsProperties ReadChannelsProperties(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new MsioGetChannelsPropertiesCommand(portId);
			api.RunCommand(target, c);
			return new Communication.APhy.cyletraMsioChannelsProperties
			{
				fastChannels = c.FastChannels,
				defaultChannelValues = c.DefaultChannels,
				rxDupChannels = 0,
				txDupChannels = 0
			};
		}

		/// <summary>
		/// Returns the routes decoded for the channels chosen by channelsMask, each paired with a
		/// Boolean.
		/// </summary>
		public static IEnumerable<(bool, Communication.APhy.MsioRxRouting)> MsioReadRxRouting(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId, ushort channelsMask)
		{
			var c = new MsioGetRxRoutingTableCommand(portId, channelsMask);
			api.RunCommand(target, c);
			return c.Routes;
		}

		/// <summary>
		/// Reads the whole transmit routing table. No port or mask is passed.
		/// </summary>
		public static Communication.APhy.cyletraMsioTxRoutingTable MsioReadTxRouting(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			var c = new MsioGetTxRoutingTableCommand();
			api.RunCommand(target, c);
			return c.Routes;
		}

		/// <summary>
		/// Maps a logical I2C address to a physical one on the given APhy port.
		/// ClearI2CTxLogicalAddr removes the mapping for a logical address.
		/// </summary>
		public static void SetI2CTxLogicalAddr(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte aphyPort, byte logicalAddr, byte physicalAddr)
		{
			var c = new I2cConfTxLogicalAddrCommand(aphyPort, logicalAddr, physicalAddr);
			api.RunCommand(target, c);
		}

		public static void ClearI2CTxLogicalAddr(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, byte aphyPort, byte logicalAddr)
		{
			var c = new I2cClearTxLogicalAddressCommand(aphyPort, logicalAddr);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Enables or disables the reference clock input on a PHY port. The output setter below
		/// takes no port.
		/// </summary>
		public static void RclkSetInputState(this Communication.APhyApp.APhyAppApi api, IChip target, byte phyPort, Communication.APhy.EnDisStateEnum state)
		{
			var c = new RclkSetInputStateCommand(phyPort, state);
			api.RunCommand(target, c);
		}

		public static void RclkSetOutputState(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.EnDisStateEnum state)
		{
			var c = new RclkSetOutputStateCommand(state);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns the lock status decoded by the PLL lock state command.
		/// </summary>
		public static Communication.APhy.RclkStatusEnum RclkGetStatus(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			var c = new RclkGetPllLockStateCommand();
			api.RunCommand(target, c);
			return c.Status;
		}

		/// <summary>
		/// Returns the status info for the clock chosen by clockId on the given port.
		/// </summary>
		public static Communication.APhy.RclkStatusInfo RclkGetStatusReading(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.APhyPortEnum phyPort, byte clockId)
		{
			var c = new RclkStatusReadingCommand(phyPort, clockId);
			api.RunCommand(target, c);
			return c.Info;
		}

		/// <summary>
		/// Returns the first delta timestamp from the command's Timestamp property.
		/// </summary>
		public static uint RclkGetFirstDeltaTimestamp(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			var c = new RclkGetFirstDeltaTimestampCommand();
			api.RunCommand(target, c);
			return c.Timestamp;
		}

		/// <summary>
		/// Sends the get-and-clear maximum timestamp command but returns nothing from it.
		/// </summary>
		public static void RclkGetClearMaxTimestamp(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			var c = new RclkGetClearMaxTimestampCommand();
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Address-level SPI setters and getters. Each sends one command, and each getter returns
		/// one decoded property. FifoInitSpi uses the fluent chain for the same command types.
		/// </summary>
		public static void SpiSetAdapterState(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Communication.APhy.EnDisStateEnum state)
		{
			var c = new SpiSetAdapterStateCommand(state);
			api.RunCommand(target, c);
		}

		public static Communication.APhy.EnDisStateEnum SpiGetAdapterState(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new SpiGetAdapterStateCommand();
			api.RunCommand(target, c);
			return c.State;
		}

		public static void SpiSetOutputDirection(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Communication.APhy.SPIOutputDirEnum direction)
		{
			var c = new SpiSetOutputDirectionCommand(direction);
			api.RunCommand(target, c);
		}

		public static Communication.APhy.SPIOutputDirEnum SpiGetOutputDirection(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new SpiGetOutputDirectionCommand();
			api.RunCommand(target, c);
			return c.OutputDir;
		}

		/// <summary>
		/// freq goes to the command unchanged. FifoInitSpi converts its kHz rate before building
		/// the same command type.
		/// </summary>
		public static void SpiSetClockFreq(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, uint freq)
		{
			var c = new SpiSetClockFreqCommand(freq);
			api.RunCommand(target, c);
		}

		public static uint SpiGetClockFreq(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new SpiGetClockFreqCommand();
			api.RunCommand(target, c);
			return c.Freq;
		}

		public static void SpiSetWordSize(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Communication.APhy.SPIWordSizeEnum size)
		{
			var c = new SpiSetWordSizeCommand(size);
			api.RunCommand(target, c);
		}

		public static Communication.APhy.SPIWordSizeEnum SpiGetWordSize(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new SpiGetWordSizeCommand();
			api.RunCommand(target, c);
			return c.WordSize;
		}

		/// <summary>
		/// Sends the threshold as given. FifoInitSpi picks 256 or 512 based on app version.
		/// </summary>
		public static void SpiSetFifoThreshold(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, ushort threshold)
		{
			var c = new SpiSetFifoThresholdCommand(threshold);
			api.RunCommand(target, c);
		}

		public static ushort SpiGetFifoThreshold(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new SpiGetFifoThresholdCommand();
			api.RunCommand(target, c);
			return c.Threshold;
		}

		public static void SpiSetLoopback(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, Communication.APhy.EnDisStateEnum state)
		{
			var c = new SpiSetLoopbackModeCommand(state);
			api.RunCommand(target, c);
		}

		public static Communication.APhy.EnDisStateEnum SpiGetLoopback(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new SpiGetLoopbackModeCommand();
			api.RunCommand(target, c);
			return c.State;
		}

		/// <summary>
		/// The delay is sent unchanged. SpiGetRoundTripDelay reads the stored value back.
		/// </summary>
		public static void SpiSetRoundTripDelay(this Communication.APhyApp.APhyAppApi api, NetworkAddress target, uint delay)
		{
			var c = new SpiSetRoundTripDelayCommand(delay);
			api.RunCommand(target, c);
		}

		public static uint SpiGetRoundTripDelay(this Communication.APhyApp.APhyAppApi api, NetworkAddress target)
		{
			var c = new SpiGetRoundTripDelayCommand();
			api.RunCommand(target, c);
			return c.Delay;
		}

		/// <summary>
		/// App is assigned before Init, so Init runs with the chip's app already attached.
		/// RunCommand assigns App again before sending.
		/// </summary>
		public static void CsiSnkConfigVPG(this Communication.APhyApp.APhyAppApi api, IChip target, Communication.APhy.CyletraSnkVpgConfig_Backward config)
		{
			var c = new CsiSnkConfigVpg
			{
				App = target.APhyApp
			};

			c.Init(config);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns the sink pattern generator configuration for the port in the same backward
		/// struct that CsiSnkConfigVPG takes.
		/// </summary>
		public static Communication.APhy.CyletraSnkVpgConfig_Backward CsiSnkGetConfigVPG(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new CsiSnkGetConfigVpg(portId);
			api.RunCommand(target, c);
			return c.Config;
		}

		/// <summary>
		/// The tuple order is orientation, virtual channel, full-HD flag. This differs from the
		/// parameter order of CsiSrcConfigVPG.
		/// </summary>
		public static (byte, byte, byte) CsiSrcGetConfigVPG(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			var c = new CsiSrcGetConfigVpg();
			api.RunCommand(target, c);
			return (c.Orientation, c.VC, c.IsFullHd);
		}

		/// <summary>
		/// Sends virtual channel, horizontal-mode byte and full-HD flag, in that order.
		/// </summary>
		public static void CsiSrcConfigVPG(this Communication.APhyApp.APhyAppApi api, IChip target, byte virtualChannel, byte isHorizontalMode, bool isFullHD)
		{
			var c = new CsiSrcConfigVpg(virtualChannel, isHorizontalMode, isFullHD);
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Sink pattern generator start and stop take a CSI port id. The source versions take no
		/// port.
		/// </summary>
		public static void CsiSnkStartVPG(this Communication.APhyApp.APhyAppApi api, IChip target, byte csiPortId)
		{
			var c = new CsiSnkStartVpg(csiPortId);
			api.RunCommand(target, c);
		}

		public static void CsiSrcStartVPG(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			var c = new CsiSrcStartVpg();
			api.RunCommand(target, c);
		}

		public static void CsiSnkStopVPG(this Communication.APhyApp.APhyAppApi api, IChip target, byte csiPortId)
		{
			var c = new CsiSnkStopVpg(csiPortId);
			api.RunCommand(target, c);
		}

		public static void CsiSrcStopVPG(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			var c = new CsiSrcStopVpg();
			api.RunCommand(target, c);
		}

		/// <summary>
		/// Returns the running flag decoded by the source status command.
		/// </summary>
		public static bool CsiSrcGetVpgIsRunning(this Communication.APhyApp.APhyAppApi api, IChip target)
		{
			var c = new CsiSrcGetVpgIsRunningStatus();
			api.RunCommand(target, c);
			return c.IsRunning;
		}

		/// <summary>
		/// Same as CsiSrcGetVpgIsRunning, but asks about the sink on the given port.
		/// </summary>
		public static bool CsiSnkGetVpgIsRunning(this Communication.APhyApp.APhyAppApi api, IChip target, byte portId)
		{
			var c = new CsiSnkGetVpgIsRunningStatus(portId);
			api.RunCommand(target, c);
			return c.IsRunning;
		}
	}
}
