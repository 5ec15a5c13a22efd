/*
 * Levels at which a plugin applies; None is the default zero value.
 */
namespace ValUE.Business.Plugins {
   public enum PluginLevel {
      None,
      Chip,
      Port,
      Topology,
      OfflineTools,
      OnlineTools
   }
}
