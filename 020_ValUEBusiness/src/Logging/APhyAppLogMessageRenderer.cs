/*
 * Renders APhy application log messages into text for log4net. The format comes from a delegate
 * that is called on every render, so a change to the setting applies to the next message. The
 * short form is the message's own short string. In the RnD edition, that string gains decoded
 * payload details taken from the public command database. The long form is the message's own long
 * string.
 */
using System;
using Privito.Abstractions;
using ValUE.Business.APhy;
using Privito.Commands;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Tools.Log4Net;
using Privito.Leaves;
using ValUE.Common;
using ValUE.Common.Settings;

namespace ValUE.Business.Logging
{
    /// <summary>
    /// The renderer holds no state except the format delegate supplied at construction.
    /// </summary>
    public class APhyAppLogMessageRenderer : Log4NetObjectRenderer
    {
        private Func<APhyAppLogFormat> _format;

        public APhyAppLogMessageRenderer(Func<APhyAppLogFormat> format)
        {
            _format = format;
        }

        /// <summary>
        /// Returns null for objects that are not APhyAppLogMessage, and for any format value other
        /// than Short or Long.
        /// </summary>
        protected override string RenderObject(object obj)
        {
            var message = obj as APhyAppLogMessage;
            if (message != null)
            {
                switch (_format())
                {
                    case APhyAppLogFormat.Short:
                        return FormatShort(message);
                    case APhyAppLogFormat.Long:
                        return message.ToLongString();
                }
            }

            return null;
        }

        /// <summary>
        /// Outside the RnD edition, and whenever no command or field set is found, the result is
        /// just the short string.
        /// </summary>
        private string FormatShort(APhyAppLogMessage message)
        {
            var text = message.ToShortString();
            if (ValUEEnv.Edition.IsRnD())
            {
                // The command is found by the payload id in the message header, so the same
                // command entry serves both its request and its response.
                var command = APhyCommandDatabases.Public.FindCommand(message.Message.Header.PayloadId);

                if (command != null)
                {
                    IFieldsDefinition fields = null;
                    // A request is decoded with the command's parameter fields and a response with
                    // its return fields. Any other message subtype leaves fields null and gets no
                    // details.
                    if (message is APhyAppRequestLogMessage)
                    {
                        fields = command.ParameterFields;
                    }
                    else if (message is APhyAppResponseLogMessage)
                    {
                        fields = command.ReturnFields;
                    }

                    if (fields != null)
                    {
                        text = $"{text} Details {fields.FormatValue(message.Message.Payload)}.";
                    }
                }
            }

            return text;
        }
    }
}
