/*
 * Kinds of UI control a custom monitor layout can describe.
 */
namespace ValUE.Business.CustomMonitoring
{
    public enum ControlType
    {
        GROUP_BOX,
        TEXT_BOX,
        COMBO_BOX
    }
}
