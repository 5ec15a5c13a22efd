/*
 * Base for indicators: named chip readings that are refreshed against an IndicatorsContext and
 * then formatted for display. Refresh binds the context, lets the typed subclass run ReadValue,
 * and records either the value or the exception. Each read helper builds a protocol API over the
 * chip's transport, fetches a register, leaf, command or transaction, and converts it to T. Reads
 * without parameters go through the context's cache, so indicators refreshed with one context
 * share a fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Communication.Hif;
using Privito.Communication.Hif1;
using Privito.Discovering;
using Privito.Discovering.Dbg;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;
using Privito.Regs;

namespace ValUE.Business.Indications.Indicators
{
    public abstract class Indicator
    {
        public abstract string Name { get; }
        public IndicatorCategory Category { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// HasValue is false both after a failed refresh and when ReadValue returned null because
        /// no protocol path applied; Error tells the two cases apart.
        /// </summary>
        public bool HasValue => Value != null;
        public Exception Error { get; protected set; }

        protected abstract void RefreshValue();

        /// <summary>
        /// Each subclass constructor sets this, and Supports reads it with no null check.
        /// </summary>
        protected IList<ChipFamily> SupportingFamily { get; set; }
        protected IndicatorsContext Context { get; private set; }

        public virtual bool Supports(IndicatorsContext context)
        {
            // Only the chip family is compared here; the protocol and firmware checks happen later
            // inside ReadValue, which may still return null.
            return SupportingFamily.Any(x => x == context.Chip.Family);
        }

        public void Refresh(IndicatorsContext context)
        {
            // Context is valid only during a refresh. Every read helper and IsSupportedByFirmware
            // dereference it, so calling them outside Refresh fails.
            Context = context;
            // Cleared first so an error from an earlier refresh does not outlive a successful one.
            Error = null;
            try
            {
                RefreshValue();
            }
            catch (Exception e)
            {
                // Any read exception, including an unsupported API type, is caught here and not
                // rethrown, and the old value is dropped.
                Value = null;
                Error = e;
            }
            finally
            {
                // Cleared even on failure, so no context is held between refreshes.
                Context = null;
            }
        }

        public abstract object FormatValue();
    }

    public static class IndicatorTypeExtension
    {
        public static string ToFriendlyName(this IndicatorCategory category)
        {
            switch (category)
            {
                case IndicatorCategory.GPIO: return "GPIO";
                case IndicatorCategory.ConfigPin: return "Configuration Pins";
                case IndicatorCategory.HDCDE: return "HDCD - HDBaseT Configuration Database";
                case IndicatorCategory.System: return "System";
                case IndicatorCategory.Port: return "Port";
                case IndicatorCategory.Vlc: return "VLC (Visually Lossless Compression)";
                case IndicatorCategory.Hdcp: return "HDCP";

                // Categories without a mapping throw instead of showing a raw enum name.
                default: throw new ArgumentException("Unknown IndicatorCategory: " + category.ToString());
            }
        }
    }

    public abstract class Indicator<T> : Indicator
    {
        protected abstract T ReadValue();

        protected override void RefreshValue()
        {
            Value = ReadValue();
        }

        /// <summary>
        /// Throws on null or on a wrong type. For a nullable T such as IndicatorStatus?, the boxed
        /// underlying value passes the is T check, so the result is never null.
        /// </summary>
        protected T CastValue()
        {
            if (Value == null)
            {
                throw new InvalidOperationException($"Indicator \"{Name}\" has null value.");
            }

            if (!(Value is T))
            {
                throw new InvalidOperationException($"Indicator \"{Name}\" has value of type {Value.GetType()}, but expected {typeof(T)}.");
            }

            return (T)Value;
        }

        public override object FormatValue()
        {
            return CastValue().ToString();
        }

        public bool IsSupportedByFirmware<TLeaf>() where TLeaf : Leaf, new()
        {
            return new TLeaf().Address.SupportedIn(Context.Chip.Firmware.Family, Context.Chip.Firmware.Version);
        }

        public T DbgRead<TReg>(Func<TReg, T> converter) where TReg : Reg, new()
        {
            return Read<DbgApi, TReg>(
                api => api.ReadReg<TReg>(Context.Chip, false),
                converter);
        }

        public T Hif1ReadReg<TReg>(Func<TReg, T> converter) where TReg : Reg, new()
        {
            return Read<Hif1Api, TReg>(
                api => api.ReadReg<TReg>(Context.Chip),
                converter);
        }

        public T Hif1ReadCommand<TCommand>(Func<TCommand, T> converter) where TCommand : Hif1Command, new()
        {
            return Read<Hif1Api, TCommand>(
                api => api.RunCommand<TCommand>(Context.Chip),
                converter);
        }

        public T Hif1ReadTransaction<TTransaction>(Func<TTransaction, T> converter) where TTransaction : Hif1Transaction, new()
        {
            return Read<Hif1Api, TTransaction>(
                api => api.RunTransaction<TTransaction>(Context.Chip),
                converter);
        }

        public T HifReadAyalonReg<TReg>(Func<TReg, T> converter) where TReg : Reg, new()
        {
            return Read<HifApi, TReg>(
                api => api.ReadAyalonRegister<TReg>(Context.Chip, Context.Chip.HdbtPartner),
                converter);
        }

        public T HifReadLeaf<TLeaf>(Func<TLeaf, T> converter) where TLeaf : Leaf, new()
        {
            return Read<HifApi, TLeaf>(
                api => api.Get<TLeaf>(Context.Chip),
                converter);
        }

        public T HifReadLeaf<TLeaf>(byte[] parameters, Func<TLeaf, T> converter) where TLeaf : Leaf, new()
        {
            return Read<HifApi, TLeaf>(
                api => api.GetP<TLeaf>(Context.Chip, parameters),
                converter, nocache: true);
        }

        public T HifReadLeafTransaction<TTransaction>(Func<TTransaction, T> converter) where TTransaction : LeafTransaction, new()
        {
            return Read<HifApi, TTransaction>(
                api => api.RunTransaction<TTransaction>(Context.Chip),
                converter, nocache: true);
        }

        /// <summary>
        /// TApi is inferred as HifApi, and the read goes through the cache keyed by the type the
        /// reader returns.
        /// </summary>
        public T HifRead<TContainer>(Func<HifApi, TContainer> reader, Func<TContainer, T> converter)
        {
            return Read(reader, converter);
        }

        private T Read<TApi, TContainer>(Func<TApi, TContainer> reader, Func<TContainer, T> converter, bool nocache = false)
        {
            // A new API object is built on each call. Dbg reads use the chip's Dbg transport,
            // while HIF1 and HIF use the active transport.
            object api;
            if (typeof(TApi) == typeof(DbgApi))
            {
                api = new DbgApi(Context.Chip.GetTransport(ProtocolType.Dbg));
            }
            else if (typeof(TApi) == typeof(Hif1Api))
            {
                api = new Hif1Api(Context.Chip.ActiveTransport);
            }
            else if (typeof(TApi) == typeof(HifApi))
            {
                api = new HifApi(Context.Chip.ActiveTransport);
            }
            else
            {
                throw new InvalidOperationException($"Unsupported API type: {typeof(TApi)}");
            }

            // The cache key is only the container type, so parameterized leaf reads and
            // transactions pass nocache and always go to the device.
            var container = nocache
                ? reader.Invoke((TApi)api)
                : ReadWithCache(() => reader.Invoke((TApi)api));

            return converter.Invoke(container);
        }

        /// <summary>
        /// The cache is keyed by container type alone, whatever the API or converter, so a GPIOReg
        /// fetched by Link is reused by Operation Mode Interrupt in the same context. If the reader
        /// throws, nothing is added and the exception reaches Refresh.
        /// </summary>
        private TContainer ReadWithCache<TContainer>(Func<TContainer> reader)
        {
            var container = default(TContainer);
            if (Context.Cache.ContainsKey(typeof(TContainer)))
            {
                container = (TContainer)Context.Cache[typeof(TContainer)];
            }
            else
            {
                container = reader.Invoke();
                Context.Cache.Add(typeof(TContainer), container);
            }
            return container;
        }
    }
}
