/*
 * Extension methods that turn an IChip or AcmpNetworkAddress into the logical/physical address
 * pair AcmpApi calls take. They add typed register reads, FuSa unlock wrappers and a fluent VCP
 * request builder. In the fluent path, FifoVcpGet or FifoVcpSet creates the leaf, On sets the
 * firmware and target, and Execute wraps a HIF request in a VCP frame. Execute then exchanges that
 * frame over the FIFO, checks both return codes, and copies the response data back into the leaf.
 * Every IChip overload casts chip.Address to AcmpNetworkAddress, so a chip with another address
 * kind throws InvalidCastException.
 */
using Privito.Communication.Acmp;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;
using Privito.Discovering.Hif;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Discovering.Acmp;

public static class AcmpApiExtensions
{
    /// <summary>
    /// Creates the register with no chip, reads the value at the register's own address, and
    /// returns the same object with Value filled in.
    /// </summary>
    public static T ReadReg<T>(this AcmpApi api, AcmpNetworkAddress address, bool retry = false) where T : Reg, new()
    {
        var reg = RegDefs.CreateReg<T>(null);
        reg.Value = ReadReg(api, address, (uint)reg.Address, retry);
        return reg;
    }
    public static T ReadReg<T>(this AcmpApi api, IChip chip, bool retry = false) where T : Reg, new()
    {
        var reg = RegDefs.CreateReg<T>(chip);
        reg.Value = ReadReg(api, (AcmpNetworkAddress)chip.Address, (uint)reg.Address, retry);
        return reg;
    }
    /// <summary>
    /// Has no retry option; it always makes a single attempt.
    /// </summary>
    public static uint ReadReg(this AcmpApi api, IChip chip, uint reg) =>
        ReadReg(api, (AcmpNetworkAddress)chip.Address, reg);

    /// <summary>
    /// With retry set, passes RetryCount + 1 and RetryDelay to ExecuteWithRetry. Any exception is
    /// rethrown wrapped with the register in eight hex digits, for example "Failed to read register
    /// 90000004.", and this includes a failed cast of api to Api.
    /// </summary>
    public static uint ReadReg(this AcmpApi api, AcmpNetworkAddress address, uint reg, bool retry = false)
    {
        try
        {
            if (retry)
                return ((Privito.Communication.Api)api).ExecuteWithRetry(() => api.ReadReg(address.LogicalAddress, address.PhysicalAddress, reg), DiscoveringOptions.RetryCount + 1, DiscoveringOptions.RetryDelay);

            return api.ReadReg(address.LogicalAddress, address.PhysicalAddress, reg);
        }
        catch (Exception ex)
        {
            throw new Exception($"Failed to read register {reg:X8}.", ex);
        }
    }

    public static Reg[] ReadRegs(this AcmpApi api, IChip chip, uint[] regs) =>
        ReadRegs(api, (AcmpNetworkAddress)chip.Address, regs);

    /// <summary>
    /// Pairs each requested address with the value at the same index. A values array shorter than
    /// regs throws IndexOutOfRangeException.
    /// </summary>
    public static Reg[] ReadRegs(this AcmpApi api, AcmpNetworkAddress address, uint[] regs)
    {
        var values = api.ReadRegs(address.LogicalAddress, address.PhysicalAddress, regs);
        return regs.Select((x, i) => new Reg(x, values[i])).ToArray();
    }

    public static void WriteReg(this AcmpApi api, IChip chip, uint reg, uint value) =>
        WriteReg(api, (AcmpNetworkAddress)chip.Address, reg, value);

    public static void WriteReg(this AcmpApi api, AcmpNetworkAddress address, uint reg, uint value) =>
        api.WriteReg(address.LogicalAddress, address.PhysicalAddress, reg, value);

    public static uint ReadAcmdReg(this AcmpApi api, IChip chip, ushort reg) =>
        ReadAcmdReg(api, (AcmpNetworkAddress)chip.Address, reg);

    public static uint ReadAcmdReg(this AcmpApi api, AcmpNetworkAddress address, ushort reg) =>
        api.ReadAcmdReg(address.LogicalAddress, address.PhysicalAddress, reg);

    public static void WriteAcmdReg(this AcmpApi api, IChip chip, ushort reg, uint value) =>
        WriteAcmdReg(api, (AcmpNetworkAddress)chip.Address, reg, value);

    public static void WriteAcmdReg(this AcmpApi api, AcmpNetworkAddress address, ushort reg, uint value) =>
        api.WriteAcmdReg(address.LogicalAddress, address.PhysicalAddress, reg, value);

    public static byte[] ReadFifo(this AcmpApi api, AcmpNetworkAddress address, uint reg, uint length) =>
        api.ReadFifo(address.LogicalAddress, address.PhysicalAddress, reg, length);
    public static byte[] ReadFifo(this AcmpApi api, IChip chip, uint reg, uint length)
    {
        var address = (AcmpNetworkAddress)chip.Address;
        return api.ReadFifo(address.LogicalAddress, address.PhysicalAddress, reg, length);
    }

    public static void WriteFifo(this AcmpApi api, AcmpNetworkAddress address, uint reg, byte[] data) =>
        api.WriteFifo(address.LogicalAddress, address.PhysicalAddress, reg, data);
    public static void WriteFifo(this AcmpApi api, IChip chip, uint reg, byte[] data)
    {
        var address = (AcmpNetworkAddress)chip.Address;
        api.WriteFifo(address.LogicalAddress, address.PhysicalAddress, reg, data);
    }

    public static void SoftwareWarmReset(this AcmpApi api, IChip chip)
    {
        var address = (AcmpNetworkAddress)chip.Address;
        api.SoftwareWarmReset(address.LogicalAddress, address.PhysicalAddress);
    }

    /// <summary>
    /// Unlocks by writing zero ranges only when the chip reports the FuSa lock, and does not lock
    /// again afterwards.
    /// </summary>
    public static void RunWithUnlock(this AcmpApi api, IChip chip, Action action)
    {
        if (chip.IsVa70xx_FuSaLock())
            api.LockUnlock(chip, 0, 0, out _, out _);

        action();
    }

    /// <summary>
    /// Saves the previous range values while unlocking and writes them back after the action
    /// returns. Chips without the FuSa lock just run the action.
    /// </summary>
    public static void RunWithUnlockLock(this AcmpApi api, IChip chip, Action action)
    {
        uint prev1 = 0, prev5 = 0;
        if (chip.IsVa70xx_FuSaLock())
            api.LockUnlock(chip, 0, 0, out prev1, out prev5);

        action();

        if (chip.IsVa70xx_FuSaLock())
            api.LockUnlock(chip, prev1, prev5, out _, out _);
    }

    /// <summary>
    /// On a VA7044, writes both range registers, ORs 0xC000_0000 into RANGE_5 and polls RANGE_5.
    /// Other chips get 0x8000_0000 ORed into RANGE_1, which is polled instead, and prev5 is
    /// returned as 0.
    /// </summary>
    private static void LockUnlock(this AcmpApi api, IChip chip, uint range1, uint range5, out uint prev1, out uint prev5)
    {
        const uint R_RANGE_1 = 0x9000_0004;
        const uint R_RANGE_5 = 0x9000_0014;

        // The unchecked int cast and the later cast back to uint keep the bit pattern unchanged.
        var copyDone = chip.IsVa7044() ? unchecked((int)0xc000_0000) : unchecked((int)0x8000_0000);
        var checkFlagsReg = chip.IsVa7044() ? R_RANGE_5 : R_RANGE_1;

        prev1 = api.ReadReg(chip, R_RANGE_1);
        prev5 = chip.IsVa7044() ? api.ReadReg(chip, R_RANGE_5) : 0u;

        api.WriteReg(chip, R_RANGE_1, chip.IsVa7044() ? range1 : range1 | (uint)copyDone);
        if (chip.IsVa7044())
            api.WriteReg(chip, R_RANGE_5, range5 | (uint)copyDone);

        // Succeeds as soon as every copyDone bit reads back as clear. It checks five times with 10
        // ms sleeps, about 50 ms in all, before throwing.
        for (int i = 0, n = 5; i < n; i++)
        {
            if ((api.ReadReg(chip, checkFlagsReg) & (uint)copyDone) == 0)
                return;

            Thread.Sleep(10);
        }

        throw new Exception($"Failed to confirm registers lock/unlock.");
    }

    public static AcmpVcpFluentStep1<TLeaf> FifoVcpGet<TLeaf>(this AcmpApi api) where TLeaf : Leaf, new() =>
        api.FifoVcpGet<TLeaf>(null);

    /// <summary>
    /// init may be null. It runs after construction, so it can set leaf fields before On assigns
    /// the firmware.
    /// </summary>
    public static AcmpVcpFluentStep1<TLeaf> FifoVcpGet<TLeaf>(this AcmpApi api, Action<TLeaf>? init) where TLeaf : Leaf, new()
    {

        var leaf = new TLeaf();
        init?.Invoke(leaf);

        return new AcmpVcpFluentStep1<TLeaf>(api, HifCommandType.Read, leaf);
    }

    public static AcmpVcpFluentStep1<TLeaf> FifoVcpSet<TLeaf>(this AcmpApi api) where TLeaf : Leaf, new() =>
        api.FifoVcpSet<TLeaf>(null);

    public static AcmpVcpFluentStep1<TLeaf> FifoVcpSet<TLeaf>(this AcmpApi api, Action<TLeaf>? init) where TLeaf : Leaf, new()
    {
        var leaf = new TLeaf();
        init?.Invoke(leaf);

        return new AcmpVcpFluentStep1<TLeaf>(api, HifCommandType.Write, leaf);
    }
}

public class AcmpVcpFluentStep1<TLeaf> where TLeaf : Leaf
{
    public AcmpApi Api { get; }
    public HifCommandType Command { get; }
    public TLeaf Leaf { get; }
    public AcmpVcpFluentStep1(AcmpApi api, HifCommandType command, TLeaf leaf)
    {
        Api = api;
        Command = command;
        Leaf = leaf;
    }

    /// <summary>
    /// Copies the target's firmware into the leaf and captures the target address for Execute.
    /// </summary>
    public AcmpVcpFluentStep2<TLeaf> On(IChip target)
    {
        Leaf.Firmware = target.Firmware;

        return new AcmpVcpFluentStep2<TLeaf>(this, target.Address);
    }
}

public class AcmpVcpFluentStep2<TLeaf> where TLeaf : Leaf
{
    public AcmpVcpFluentStep1<TLeaf> LeafStep { get; }
    public NetworkAddress Target { get; }
    public AcmpApi Api => LeafStep.Api;
    public HifCommandType Command => LeafStep.Command;
    public TLeaf Leaf => LeafStep.Leaf;

    public AcmpVcpFluentStep2(AcmpVcpFluentStep1<TLeaf> leafStep, NetworkAddress target)
    {
        LeafStep = leafStep;
        Target = target;
    }

    public TLeaf Execute()
    {
        ExecuteInternal();
        return Leaf;
    }

    public TResult Execute<TResult>(Func<TLeaf, TResult> converter)
    {
        ExecuteInternal();
        return converter(Leaf);
    }

    /// <summary>
    /// The VCP header return code is checked before the payload is parsed as HIF, then the HIF
    /// return code is checked. A negative value at either step throws, and Leaf.Data is not
    /// updated.
    /// </summary>
    private void ExecuteInternal()
    {
        var payload = HifPacket.CreateRequest(Command, (uint)Leaf.Address, Leaf.Size, Leaf.Parameter, Leaf.Data);
        var request = new VcpFrame(VcpNetworkAddress.Local.VcpAddress, payload).Bytes;
        var acmpTarget = (AcmpNetworkAddress)Target;
        var acmpResponse = Api.FifoExchange(acmpTarget.LogicalAddress, acmpTarget.PhysicalAddress, request);
        var vcpResponse = new VcpFrame(acmpResponse);
        vcpResponse.Header.ThrowIfRetCodeIsNegative();
        var hifResponse = new HifPacket(vcpResponse.Payload.Bytes);
        hifResponse.ThrowIfRetCodeIsNegative();
        // Overwrites Leaf.Data for both read and write commands.
        Leaf.Data = hifResponse.LeafData;
    }
}
