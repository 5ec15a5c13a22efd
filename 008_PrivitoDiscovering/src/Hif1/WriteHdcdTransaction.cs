/*
 * Splits the payload into 4-byte chunks with one indexed load-buffer command each, then appends
 * the write command that carries the entity id. A 3-byte payload gives one padded load, and a
 * 9-byte payload gives three loads of 4, 4 and 1 bytes.
 */
using System;
using System.Linq;

namespace Privito.Discovering.Hif1
{
    public abstract class WriteHdcdTransaction : Hif1Transaction
    {
        ushort _entityID;
        byte[] _data;

        public WriteHdcdTransaction(HdcdEntityId entityId, byte[] data)
        {
            _entityID = (ushort)entityId;
            _data = data;
            Init();
        }

        protected virtual void Init()
        {
            for (byte i = 0; i < Math.Ceiling(_data.Length / (double)4); i++)
            {
                AddCommand(new WriteHdcdLoadBufferCommand
                {
                    Index = i,
                    EntityData = _data.Skip(i * 4).Take(4).ToArray()
                });
            }

            AddCommand(new WriteHdcdCommand
            {
                EntityId = _entityID
            });
        }
    }
}
