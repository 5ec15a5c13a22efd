/*
 * Reassembles RIF frames from a byte stream with a four-state machine. AppendBytes copies received
 * bytes into a fixed input buffer, and Parse feeds every buffered byte to FeedParser, returning
 * only the frames completed during that call. The machine state, partial payload and frame type
 * persist between Parse calls, so a frame split across two reads completes on the later call.
 * Reset drops a partial frame and returns to Idle without touching buffered input.
 */
using System;
using System.Collections.Generic;
using Privito.Common;

namespace Privito.Communication.Rif
{
    public class RifParser
    {
        enum RifFsmState : int
        {
            Idle = 0,
            EscIdle = 1,
            MsgRx = 2,
            EscMsg = 3
        }

        private const byte MsgEsc = 0x1B;
        private const byte MsgEnd = 0xB0;

        private RifFsmState State;
        private List<byte> _msgBuffer = new List<byte>(1024);
        private List<RifMessage> _messages = new List<RifMessage>();
        private byte[] _inputBuffer;
        private int _inputBufferStartIndex;
        private int _inputBufferEndIndex;
        private byte StartByteMsgType;

        public RifParser()
            : this(10000)
        {
        }

        /// <summary>
        /// bufferLength caps how many bytes can be appended between two Parse calls.
        /// </summary>
        public RifParser(int bufferLength)
        {
            _inputBuffer = new byte[bufferLength];
            Reset();
        }

        public void Reset()
        {
            // message
            ResetMsgBuffer();
            // fsm
            State = RifFsmState.Idle;
        }

        public void AppendBytes(byte[] bytes)
        {
            // The bytes must fit in the space left after _inputBufferEndIndex; otherwise
            // Buffer.BlockCopy throws and nothing is appended.
            Buffer.BlockCopy(bytes, 0, _inputBuffer, _inputBufferEndIndex, bytes.Length);
            _inputBufferEndIndex += bytes.Length;
        }

        public RifMessage[] Parse()
        {
            _messages.Clear();
            while (_inputBufferStartIndex < _inputBufferEndIndex)
            {
                FeedParser(_inputBuffer[_inputBufferStartIndex]);
                _inputBufferStartIndex++;
            }

            if (_inputBufferStartIndex < _inputBufferEndIndex)
            {
                var shiftIndex = _inputBufferEndIndex - _inputBufferStartIndex;
                Buffer.BlockCopy(_inputBuffer, _inputBufferStartIndex + 1, _inputBuffer, 0, shiftIndex);
                _inputBufferStartIndex = 0;
                _inputBufferEndIndex = shiftIndex;
            }
            else
            {
                // Every appended byte has been fed by this point, so both indices return to zero
                // and the whole buffer is free for the next AppendBytes.
                _inputBufferStartIndex = 0;
                _inputBufferEndIndex = 0;
            }

            return _messages.ToArray();
        }

        private void ResetMsgBuffer()
        {
            _msgBuffer.Clear();
        }

        /// <summary>
        /// A frame is ESC, a type byte, the payload with each ESC doubled, then ESC and END; for
        /// example ESC T 41 ESC ESC 42 ESC END yields a frame of type T with payload 41 1B 42.
        /// </summary>
        private void FeedParser(byte symbol)
        {
            switch (State)
            {
                case RifFsmState.Idle:
                    if (symbol == MsgEsc)
                    {
                        State = RifFsmState.EscIdle;
                    }
                    break;

                // A byte that is not a valid type after a stray ESC returns the machine to Idle,
                // so the next frame needs a fresh ESC.
                case RifFsmState.EscIdle:
                    if (RifMessage.IsValidMessageType(symbol))
                    {
                        ResetMsgBuffer();
                        StartByteMsgType = symbol;
                        State = RifFsmState.MsgRx;
                    }
                    else
                    {
                        Logs.Default.Debug($"RifParser {GetHashCode():X}: Invalid input symbol '{symbol:X02}' in state '{State}'");
                        State = RifFsmState.Idle;
                    }
                    break;

                case RifFsmState.MsgRx:
                    if (symbol == MsgEsc)
                    {
                        State = RifFsmState.EscMsg;
                    }
                    else
                    {
                        _msgBuffer.Add(symbol);
                    }
                    break;

                case RifFsmState.EscMsg:
                    if (symbol == MsgEnd)
                    {
                        _messages.Add(new RifMessage(StartByteMsgType, _msgBuffer.ToArray()));
                        ResetMsgBuffer();
                        State = RifFsmState.Idle;
                    }
                    else if (symbol == MsgEsc)
                    {
                        _msgBuffer.Add(symbol);
                        State = RifFsmState.MsgRx;
                    }
                    else if (RifMessage.IsValidMessageType(symbol))
                    {
                        // ESC followed by a valid type byte starts a new frame, discarding the
                        // partial payload collected so far.
                        ResetMsgBuffer();
                        StartByteMsgType = symbol;
                        State = RifFsmState.MsgRx;
                    }
                    else
                    {
                        // Any other byte after ESC is logged and dropped, and the state stays
                        // EscMsg, so the following byte is still read as an escape code.
                        Logs.Default.Debug($"RifParser {GetHashCode():X}: Invalid input symbol '{symbol:X02}' in state '{State}'");
                    }
                    break;

                default:
                    Logs.Default.Debug($"RifParser {GetHashCode():X}: Unknown state '{State}'");
                    break;
            }
        }
    }
}
