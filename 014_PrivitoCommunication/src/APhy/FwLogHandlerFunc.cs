/*
 * Callback taking a message type, payload pointer and size, plus three by-reference values.
 */
using System;

namespace Privito.Communication.APhy;

public delegate void FwLogHandlerFunc(RifMsgTypeEnum type, IntPtr pLogPayload, uint logPayloadSize, ref int pFile, ref uint pTotalCount, ref uint pTotalSize);
