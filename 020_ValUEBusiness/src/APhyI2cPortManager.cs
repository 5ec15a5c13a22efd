/*
 * Wraps the protocol-specific I2C mapping API for one chip port and turns failures into warnings
 * plus a fallback result. Each failure gives an empty list, false, null or a skipped event. The
 * API object is created on first use, so an unsupported protocol surfaces as a logged failure
 * inside whichever operation touches it first. Device-tree lookups read the chip's port node to
 * get the configured addresses, and they do not call the API at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.PubSubEvents;
using Privito.Communication.Acmp;
using Privito.Discovering;
using Privito.Discovering.APhy;

namespace ValUE.Business
{
    public class APhyI2cPortManager
    {
        private ChipPort _port;
        private APhyI2cApi _api;

        public APhyI2cApi Api
        {
            get
            {
                // Created lazily on first access, and because the access happens inside each
                // caller's try block, a Create exception is logged there.
                if (this._api == null)
                {
                    this._api = APhyI2cApi.Create(_port);
                }

                return this._api;
            }
        }

        public APhyI2cPortManager(ChipPort port)
        {
            this._port = port;
        }

        public IEnumerable<APhyI2cMappingInfo> ReadMappings()
        {
            IEnumerable<APhyI2cMappingInfo> mappings = Enumerable.Empty<APhyI2cMappingInfo>();
            try
            {
                mappings = this.Api.ReadMappings();
            }
            catch (Exception e)
            {
                // Callers get an empty sequence on failure, never null.
                ValUE.Common.Logging.Logs.Get(_port.Chip.PortName).Warn("Failed to read I2C mappings.", e);
            }

            return mappings;
        }

        public bool ApplyMapping(APhyI2cMappingInfo mapping)
        {
            var result = true;
            try
            {
                this.Api.WriteMapping(mapping);
            }
            catch (Exception e)
            {
                ValUE.Common.Logging.Logs.Get(_port.Chip.PortName).Warn("Failed to apply I2C mapping.", e);
                result = false;
            }

            return result;
        }

        public void ClearMapping(APhyI2cMappingInfo mapping)
        {
            try
            {
                this.Api.ClearMapping(mapping);
                // Published only when the clear call returned without throwing.
                EventAggregator.Publish(new APhyI2cClearMappingEvent(this._port, mapping));
            }
            catch (Exception e)
            {
                ValUE.Common.Logging.Logs.Get(_port.Chip.PortName).Warn("Failed to clear I2C mapping.", e);
            }
        }

        public APhyI2cMappingInfo AddMapping(byte logicalAddress, byte physicalAddress)
        {
            try
            {
                // The third argument is true for every mapping created this way.
                var newMapping = new APhyI2cMappingInfo(logicalAddress, physicalAddress, true);
                this.Api.WriteMapping(newMapping);
                return newMapping;
            }
            catch (Exception e)
            {
                ValUE.Common.Logging.Logs.Get(_port.Chip.PortName).Warn("Failed to add I2C mapping.", e);
                // Null tells the caller that nothing was written.
                return null;
            }
        }

        /// <summary>
        /// Reads I2C settings from device tree.
        /// </summary>
        /// <returns>Returns device tree I2C port settings if found, otherwise null.</returns>
        public AcmpAddress? ReadDeviceTreeI2cPortSettings()
        {
            try
            {
                var addresses = ReadDeviceTreeMappings();
                if (addresses is null) return null;
             
                // Only the first configured address is returned, because the lookup below never
                // yields an empty array.
                return addresses[0];
            }
            catch (Exception e)
            {
                ValUE.Common.Logging.Logs.Get(_port.Chip.PortName).Warn("Failed to get I2C Addr Info.", e);
            }
            
            return null;
        }

        /// <summary>
        /// Reads I2C mappings from device tree.
        /// </summary>
        /// <returns>Returns device tree I2C mappings if found, otherwise null.</returns>
        public AcmpAddress[] ReadDeviceTreeMappings()
        {
            APhyPortDtNode dtNode = _port.Chip.APhyDtNode.APhyPorts.FirstOrDefault(x => x.Id == _port.Id);
            // Returns null rather than an empty array when the port node or its address list is
            // absent, and exceptions are not caught here.
            if (dtNode != null && dtNode.I2cAddresses != null && dtNode.I2cAddresses.Any()) 
                return dtNode.I2cAddresses;
            
            return null;
        }
    }
}
