/*
 * Separates plugins that perform actions from plugins that do monitoring.
 */
namespace ValUE.Business.Plugins {
    public enum PluginType {
        Actions,
        Monitoring,
    }
}
