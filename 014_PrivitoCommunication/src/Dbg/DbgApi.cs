/*
 * Gives register-level access to a device over a DBG transport. Each public operation builds one
 * exchange object. RunExchange sends its request through the transport and stores the raw response
 * on that same object, and the caller then reads the parsed result from it. ReadRegsData and
 * WriteRegsData split byte ranges into 4-byte register accesses at consecutive addresses, with one
 * exchange per word.
 */
using System;
using Privito.Common.Bytes;

namespace Privito.Communication.Dbg
{
    public class DbgApi : Api
    {
        public DbgApi(ITransport transport) : base(transport)
        {
        }

        public uint ReadReg(uint address)
        {
            var exchange = DbgReadExchange.Create(address);
            RunExchange(exchange);
            // Value is read only after RunExchange has set Response on this exchange.
            return exchange.Value;
        }

        public void WriteReg(uint address, uint value)
        {
            var exchange = DbgWriteExchange.Create(address, value);
            RunExchange(exchange);
        }

        public byte[] ReadRegsData(uint address, uint length)
        {
            // Length is rounded up to whole 4-byte registers, so the result can be longer than
            // asked. For example, 6 gives remainder 2 and an 8-byte result, while 0 returns an
            // empty array without any read.
            uint remainder = length % 4;
            if (remainder > 0)
            {
                length += (4 - remainder);
            }

            int offset = 0;
            var result = new byte[length];
            for (; offset < length; offset += 4)
            {
                // Word n of the range is read from address + 4n, and its bytes land at result
                // offset 4n.
                ByteConverter.CopyBytes(ReadReg(address + (uint)offset), result, offset);
            }
            return result;
        }

        public void WriteRegsData(uint address, byte[] data)
        {
            var reader = new ByteReader(data);
            while (reader.CanRead(4))
            {
                uint value = reader.ReadUInt32();
                WriteReg(address, value);
                address += 4;
            }

            // A tail of 1 to 3 bytes is zero-padded to a full word. With 5 bytes of data, the
            // first word goes to address, and the last byte plus three zeros go to address + 4.
            if (reader.CanRead())
            {
                var remainedBytes = reader.ReadToEnd();

                var extendedBytes = new byte[4];
                Array.Copy(remainedBytes, extendedBytes, remainedBytes.Length);

                uint value = ByteConverter.ToUInt32(extendedBytes);
                WriteReg(address, value);
            }
        }

        public void FastBurn(byte[] data)
        {
            var exchange = DbgBurnExchange.Create(data);
            RunExchange(exchange);
        }

        public bool FastVerify(byte[] data)
        {
            var exchange = DbgVerifyExchange.Create(data);
            RunExchange(exchange);
            return exchange.Passed;
        }

        private void RunExchange(DbgExchange exchange)
        {
            // Only read and write exchanges are logged, so burn and verify data stays out of the
            // log.
            bool logging = CommunicationOptions.DbgLoggingEnabled
                && (exchange is DbgReadExchange || exchange is DbgWriteExchange);

            if (logging)
            {
                Logs.Get(PortName).Info(new DbgRequestLogMessage(exchange));
            }

            // A new context is built for every exchange from the port definition.
            var context = TransportContext.Create().ApplyCommunicationOptions(Transport.PortDefinition);
            exchange.Response = Transport.Exchange(exchange.Request, context);

            if (logging)
            {
                Logs.Get(PortName).Info(new DbgResponseLogMessage(exchange));
            }
        }

        public static DbgApi Create(string port)
        {
            return TransportHub.GetOrCreate(port).CreateDbgApi();
        }

        public static DbgApi Create(PortName port)
        {
            return TransportHub.GetOrCreate(port).CreateDbgApi();
        }

        public static DbgApi Create(IInterface @interface)
        {
            return TransportHub.GetOrCreate(@interface).CreateDbgApi();
        }
    }
}
