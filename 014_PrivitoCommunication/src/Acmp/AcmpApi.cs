/*
 * Runs ACMP, raw I2C, FIFO and VA7031 EEPROM operations on a device by sending APhy SDK request
 * messages through the transport. Each public method fills in one request message and passes it to
 * Run. Run serializes the request, exchanges it over the transport and rebuilds the reply message.
 * It then logs the reply and checks it. The method casts the reply back to its request type and
 * returns data taken from the reply, not from the request object it built. Logging and the
 * negative-return check apply only when the port definition is a server or share port, and logging
 * also needs the global APhy logging option.
 */
using System;
using System.IO;
using System.Linq;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Common.Diagnostics;
using Privito.Common.Platform;
using Privito.Communication.APhy;

namespace Privito.Communication.Acmp
{
    /// <summary>
    /// Holds no state beyond what the Api base keeps; the static Create methods are the usual way
    /// to get one bound to an existing or new transport.
    /// </summary>
    public class AcmpApi : Api
    {
        public AcmpApi(ITransport transport) : base(transport)
        { }

        public AcmpApi(ITransport transport, Common.Threading.IThreadService thread, IStopwatchService stopwatch) : base(transport, thread, stopwatch)
        { }

        /// <summary>
        /// Returns pData from the deserialized reply, so the value is whatever the remote side
        /// wrote into the message.
        /// </summary>
        public uint ReadReg(byte logical, byte physical, uint regAddress)
        {
            var msg = new acmp_read_rif_reg { logical = logical, physical = physical, address = regAddress };

            // The explicit cast throws InvalidCastException if the reply does not deserialize to
            // the same message type as the request.
            var resp = (acmp_read_rif_reg)Run(msg);

            return resp.pData;
        }

        public void WriteReg(byte logical, byte physical, uint regAddress, uint regValue)
        {
            var msg = new acmp_write_rif_reg { logical = logical, physical = physical, address = regAddress, data = regValue };

            Run(msg);
        }

        /// <summary>
        /// A 4-byte address with a 4-byte value goes through the RIF register write. Every other
        /// size pair is packed into a raw I2C write to slave address `logical`, and `physical` is
        /// ignored on that path. Example: addressSize 2 and valueSize 1 give a 3-byte buffer. The
        /// address goes into bytes 0–1 through ByteConverter and the value into byte 2.
        /// </summary>
        public void WriteReg(byte logical, byte physical, uint address, byte addressSize, uint value, byte valueSize)
        {
            if (addressSize == 4 && valueSize == 4)
            {
                WriteReg(logical, physical, address, value);
                return;
            }

            // The address bytes come first and the value starts at offset addressSize, so the
            // buffer is exactly their sum.
            byte[] regBytes = new byte[addressSize + valueSize];

            // Only sizes 1, 2 and 4 are accepted; any other size throws before anything is sent.
            // Larger inputs are truncated by the casts to byte or ushort.
            if (addressSize == 1)
                regBytes[0] = (byte)address;
            else if (addressSize == 2)
                ByteConverter.CopyBytes((ushort)address, regBytes, 0);
            else if (addressSize == 4)
                ByteConverter.CopyBytes(address, regBytes, 0);
            else
                throw new Exception(string.Format("Unsupported address size: {0}", addressSize));

            if (valueSize == 1)
                regBytes[addressSize] = (byte)value;
            else if (valueSize == 2)
                ByteConverter.CopyBytes((ushort)value, regBytes, addressSize);
            else if (valueSize == 4)
                ByteConverter.CopyBytes(value, regBytes, addressSize);
            else
                throw new Exception(string.Format("Unsupported value size: {0}", valueSize));

            WriteI2cData(logical, regBytes);
        }

        /// <summary>
        /// `logical` is used as the I2C slave address. The values are returned in the order of the
        /// reply's register array, which matches the order of `addresses` when the reply keeps it.
        /// </summary>
        public uint[] ReadI2cRegs(byte logical, uint[] addresses, byte addressSize, byte valueSize)
        {
            var msg = new i2c_adapter_read_regs
            {
                slaveAddr = logical,
                regAddrSize = addressSize,
                regValueSize = valueSize,
                pRegsArray = addresses.Select(x => new I2cRegInfo { address = x }).ToArray(),
                countOfRegs = (uint)addresses.Length,
            };

            var resp = (i2c_adapter_read_regs)Run(msg);

            return resp.pRegsArray.Select(x => x.value).ToArray();
        }

        /// <summary>
        /// Addresses and values are paired by position, so values[i] is written to addresses[i].
        /// </summary>
        public void WriteI2cRegs(byte logical, uint[] addresses, byte addressSize, uint[] values, byte valueSize)
        {
            var msg = new i2c_adapter_write_regs
            {
                slaveAddr = logical,
                regAddrSize = addressSize,
                regValueSize = valueSize,
                pRegsArray = addresses.Zip(values, (a, v) => new I2cRegInfo { address = a, value = v }).ToArray(),
                countOfRegs = (uint)addresses.Length,
            };

            Run(msg);
        }

        /// <summary>
        /// Reads several RIF registers in one message; each RegInfo starts with only its address,
        /// and the values come from the reply's array.
        /// </summary>
        public uint[] ReadRegs(byte logical, byte physical, uint[] regAddresses)
        {
            var msg = new acmp_read_rif_registers
            {
                logical = logical,
                physical = physical,
                pRegsArray = regAddresses.Select(x => new RegInfo { address = x }).ToArray(),
                countOfRegs = (uint)regAddresses.Length,
            };

            var resp = (acmp_read_rif_registers)Run(msg);

            return resp.pRegsArray.Select(x => x.value).ToArray();
        }

        public uint ReadAcmdReg(byte logical, byte physical, ushort regAddress)
        {
            var msg = new acmp_read_acmd_reg { logical = logical, physical = physical, address = regAddress };

            var resp = (acmp_read_acmd_reg)Run(msg);

            return resp.pData;
        }

        public void WriteAcmdReg(byte logical, byte physical, ushort regAddress, uint regValue)
        {
            var msg = new acmp_write_acmd_reg { logical = logical, physical = physical, address = regAddress, data = regValue };

            Run(msg);
        }

        /// <summary>
        /// Allocates a zeroed buffer of `length` bytes next to dataSize so the message has room for
        /// the read. The returned bytes are the reply's buffer, not this one.
        /// </summary>
        public byte[] ReadAcmdRegsData(byte logical, byte physical, ushort reg, uint length)
        {
            var msg = new acmp_read_acmd
            {
                logical = logical,
                physical = physical,
                regAddr = reg,
                dataSize = length,
                pData = new byte[length]
            };

            var resp = (acmp_read_acmd)Run(msg);

            return resp.pData;
        }

        /// <summary>
        /// dataSize is taken from the array length, so the whole array is written starting at
        /// `reg`.
        /// </summary>
        public void WriteAcmdRegsData(byte logical, byte physical, ushort reg, byte[] data)
        {
            var msg = new acmp_write_acmd
            {
                logical = logical,
                physical = physical,
                regAddr = reg,
                dataSize = (uint)data.Length,
                pData = data
            };

            Run(msg);
        }

        /// <summary>
        /// Same pattern as ReadAcmdRegsData but with a 32-bit register address and the generic
        /// acmp_read message.
        /// </summary>
        public byte[] Read(byte logical, byte physical, uint reg, uint length)
        {
            var msg = new acmp_read
            {
                logical = logical,
                physical = physical,
                regAddr = reg,
                dataSize = length,
                pData = new byte[length]
            };

            var resp = (acmp_read)Run(msg);

            return resp.pData;
        }

        public void Write(byte logical, byte physical, uint reg, byte[] data)
        {
            var msg = new acmp_write
            {
                logical = logical,
                physical = physical,
                regAddr = reg,
                dataSize = (uint)data.Length,
                pData = data
            };

            Run(msg);
        }

        /// <summary>
        /// FIFO read; `length` bytes are requested from register `reg` and the reply buffer is
        /// returned whole.
        /// </summary>
        public byte[] ReadFifo(byte logical, byte physical, uint reg, uint length)
        {
            var msg = new acmp_read_fifo
            {
                logical = logical,
                physical = physical,
                regAddr = reg,
                dataSize = length,
                pData = new byte[length]
            };

            var resp = (acmp_read_fifo)Run(msg);

            return resp.pData;
        }

        /// <summary>
        /// The FIFO write message carries its payload in pBytesArray rather than pData.
        /// </summary>
        public void WriteFifo(byte logical, byte physical, uint reg, byte[] data)
        {
            var msg = new acmp_write_fifo
            {
                logical = logical,
                physical = physical,
                regAddr = reg,
                dataSize = (uint)data.Length,
                pBytesArray = data
            };

            Run(msg);
        }

        /// <summary>
        /// Sends only the addressing fields; an EEPROM handle for this logical/physical/eeprom
        /// triple is created on the interface side when needed.
        /// </summary>
        public void InitVa7031Eeprom(byte logical, byte physical, byte eeprom)
        {
            var req = new va7031_acmp_init_eeprom
            {
                logical = logical,
                physical = physical,
                eeprom = eeprom,
            };

            Run(req);
        }

        /// <summary>
        /// `size` sets both the preallocated buffer and dataSize; the bytes returned come from the
        /// reply.
        /// </summary>
        public byte[] ReadVa7031Eeprom(byte logical, byte physical, byte eeprom, uint address, uint size)
        {
            var msg = new va7031_acmp_read_eeprom
            {
                logical = logical,
                physical = physical,
                eeprom = eeprom,
                memoryAddress = address,
                pBytesArray = new byte[size],
                dataSize = size
            };

            var resp = (va7031_acmp_read_eeprom)Run(msg);

            return resp.pBytesArray;
        }

        public void WriteVa7031Eeprom(byte logical, byte physical, byte eeprom, uint address, byte[] data)
        {
            var msg = new va7031_acmp_write_eeprom
            {
                logical = logical,
                physical = physical,
                eeprom = eeprom,
                memoryAddress = address,
                pBytesArray = data,
                dataSize = (uint)data.Length
            };

            Run(msg);
        }

        /// <summary>
        /// FifoInit and FifoDestroy carry only the address, so any setup or teardown happens where
        /// the message is executed.
        /// </summary>
        public void FifoInit(byte logical, byte physical)
        {
            var msg = new va70xx_native_fifo_init
            {
                logical = logical,
                physical = physical,
            };

            Run(msg);
        }

        public void FifoDestroy(byte logical, byte physical)
        {
            var msg = new va70xx_native_fifo_destroy
            {
                logical = logical,
                physical = physical,
            };

            Run(msg);
        }

        /// <summary>
        /// Sends a raw request and returns only the part of the fixed response buffer that the
        /// device reports as filled.
        /// </summary>
        public byte[] FifoExchange(byte logical, byte physical, byte[] data)
        {
            // A fixed 0x1000 (4096) byte buffer is offered for the response whatever the request
            // size.
            uint vcpResponseBufferSize = 0x1000;

            var msg = new va70xx_native_fifo_exchange
            {
                logical = logical,
                physical = physical,
                pVcpRequest = data,
                vcpRequestSize = (uint)data.Length,
                pVcpResponse = new byte[vcpResponseBufferSize],
                vcpResponseBufferSize = vcpResponseBufferSize,
            };

            var resp = (va70xx_native_fifo_exchange)Run(msg);
            // Trims to the reported size. Example: if pActualVcpResponseSize is 12, only the first
            // 12 of the 4096 bytes are returned.
            return resp.pVcpResponse.Take((int)resp.pActualVcpResponseSize).ToArray();
        }

        public void SoftwareWarmReset(byte logical, byte physical)
        {
            var msg = new run_sw_warm_reset_va70xx
            {
                logical = logical,
                physical = physical
            };

            Run(msg);
        }

        /// <summary>
        /// msgLen is cast to ushort, so the length field can describe at most 65535 bytes.
        /// </summary>
        public void WriteI2cData(byte address, byte[] data)
        {
            var msg = new i2c_adapter_write
            {
                addr = address,
                pBytesArray = data,
                msgLen = (ushort)data.Length
            };

            Run(msg);
        }

        /// <summary>
        /// Writes `data` and then reads `size` bytes in one message. The result is trimmed to the
        /// readDataLen in the reply, which can be shorter than `size`.
        /// </summary>
        public byte[] WriteReadI2cData(byte address, byte[] data, int size)
        {
            var msg = new i2c_adapter_write_read
            {
                addr = address,
                pBytesToWriteArray = data,
                bytesToWriteLen = (ushort)data.Length,
                pReadBytesArray = new byte[size],
                readDataLen = (ushort)size
            };

            var resp = (i2c_adapter_write_read)Run(msg);

            return resp.pReadBytesArray.Take((int)resp.readDataLen).ToArray();
        }

        /// <summary>
        /// The order is log request, exchange, rebuild, log response, validate. Checking comes
        /// after logging, so a failing reply is still logged before it throws.
        /// </summary>
        APhySdkMessage Run(APhySdkMessage request)
        {
            LogRequest(request);

            // Every call uses TransportContext.Default, so no per-call options such as PassThrough
            // reach the transport from here.
            var response = APhySdkMessage.Create(Transport.Exchange(request.Serialize(), TransportContext.Default));

            LogResponse(response);

            ValidateResponse(response);

            return response;
        }

        /// <summary>
        /// Request logging is skipped unless both the global logging option is on and the port is a
        /// server or share port.
        /// </summary>
        void LogRequest(APhySdkMessage request)
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled == false)
                return;

            if (Transport.PortDefinition.IsServerOrShare == false)
                return;

            var message = request.CreateRequestLogMessage();

            Logs.Get(PortName).Info(message);
        }

        void LogResponse(APhySdkMessage response)
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled == false)
                return;

            if (Transport.PortDefinition.IsServerOrShare == false)
                return;

            var message = response.CreateResponseLogMessage();

            Logs.Get(PortName).Info(message);
        }

        /// <summary>
        /// For other port kinds a negative return value is handed back to the caller without
        /// throwing.
        /// </summary>
        void ValidateResponse(APhySdkMessage response)
        {
            if (Transport.PortDefinition.IsServerOrShare == false)
                return;

            response.ThrowIfReturnValueIsNegative();
        }

        /// <summary>
        /// All three Create overloads get or create the transport for the port from TransportHub
        /// and ask it for an AcmpApi.
        /// </summary>
        public static AcmpApi Create(string port)
        {
            return TransportHub.GetOrCreate(port).CreateAcmpApi();
        }

        public static AcmpApi Create(PortName port)
        {
            return TransportHub.GetOrCreate(port).CreateAcmpApi();
        }

        public static AcmpApi Create(IInterface @interface)
        {
            return TransportHub.GetOrCreate(@interface).CreateAcmpApi();
        }

    }
}
