/*
 * Builds an HDCD read as one load-buffer command for the entity, followed by size / 4 word reads
 * indexed from 0. Integer division means the default 4 gives one read, 8 gives two and 255 gives
 * 63, while sizes below 4 give none. Init runs in the constructor after the fields are set.
 */
using System;

namespace Privito.Discovering.Hif1
{
    public class ReadHdcdTransaction : Hif1Transaction
    {
        ushort _entityId;
        byte _size;

        public ReadHdcdTransaction(HdcdEntityId entityId)
            : this(entityId, 4)
        {
        }

        public ReadHdcdTransaction(HdcdEntityId entityId, byte size)
            : this((ushort)entityId, size)
        {
        }

        public ReadHdcdTransaction(ushort entityId, byte size)
        {
            _entityId = entityId;
            _size = size;

            Init();
        }

        protected virtual void Init()
        {
            AddCommand(new ReadHdcdLoadBufferCommand
            {
                EntityId = _entityId
            });

            for (byte i = 0; i < _size / 4; i++)
                AddCommand(new ReadHdcdCommand
                {
                    Index = i
                });
        }
    }
}
