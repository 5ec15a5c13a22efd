/*
 * Protocol identifiers that a plugin can be associated with.
 */
namespace ValUE.Business.Plugins {
   public enum PluginProtocol {
      VCP,
      HIF1,
      DBG,
      APHY,
      ACMP
   }
}
