/*
 * Encodes the extract/duplicate mode as a byte from 0 to 3 and back, and tests it for two
 * destinations. Deserialize and Serealize are inverses for the four members and throw
 * InvalidOperationException outside them. The codes read like two bits, 1 for the I2S output pin
 * and 2 for I2S into TA, with 3 (Both) meaning both.
 */
using System;

namespace Privito.Abstractions
{
    public static class HdmiInOutAIEExtractDuplicateModeExtension
    {
        /// <summary>
        /// This has no this parameter, so it is called on the class with a raw byte.
        /// </summary>
        public static HdmiInOutAIEExtractDuplicateMode Deserialize(byte val)
        {
            switch (val)
            {
                case 0:
                    return HdmiInOutAIEExtractDuplicateMode.NoAction;
                case 1:
                    return HdmiInOutAIEExtractDuplicateMode.ToI2SOutPin;
                case 2:
                    return HdmiInOutAIEExtractDuplicateMode.ToI2SInTA;
                case 3:
                    return HdmiInOutAIEExtractDuplicateMode.Both;

                default:
                    throw new InvalidOperationException($"{nameof(HdmiInOutAIEExtractDuplicateModeExtension)} value 0x{val:X2} is not supported");
            }
        }

        public static byte Serealize(this HdmiInOutAIEExtractDuplicateMode mode)
        {
            switch (mode)
            {
                case HdmiInOutAIEExtractDuplicateMode.NoAction:
                    return 0;
                case HdmiInOutAIEExtractDuplicateMode.ToI2SOutPin:
                    return 1;
                case HdmiInOutAIEExtractDuplicateMode.ToI2SInTA:
                    return 2;
                case HdmiInOutAIEExtractDuplicateMode.Both:
                    return 3;

                default:
                    throw new InvalidOperationException($"{nameof(HdmiInOutAIEExtractDuplicateModeExtension)} {mode} is not supported");
            }
        }

        /// <summary>
        /// This compares by equality, not by bits. Only ToI2SOutPin and Both return true; NoAction
        /// and ToI2SInTA return false.
        /// </summary>
        public static bool HasToI2SPinFlag(this HdmiInOutAIEExtractDuplicateMode mode)
        {
            return mode == HdmiInOutAIEExtractDuplicateMode.ToI2SOutPin
                || mode == HdmiInOutAIEExtractDuplicateMode.Both;
        }

        /// <summary>
        /// Likewise, only ToI2SInTA and Both return true, so Both reports each destination.
        /// </summary>
        public static bool HasToI2SInTaFlag(this HdmiInOutAIEExtractDuplicateMode mode)
        {
            return mode == HdmiInOutAIEExtractDuplicateMode.ToI2SInTA
                || mode == HdmiInOutAIEExtractDuplicateMode.Both;
        }
    }
}
