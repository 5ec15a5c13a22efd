/*
 * Input and output pin kinds for HDMI and I2S connections.
 */
namespace ValUE.Business.Topology {
   public enum PinType {
      HdmiIn,
      HdmiOut,
      I2sIn,
      I2sOut
   }
}
