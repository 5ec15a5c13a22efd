/*
 * Templates that choose how a plugin parameter is presented to the user.
 */
namespace ValUE.Business.Plugins {
   public enum PluginParameterTemplate {
      TextBox,
      File,
      CheckBox,
      ComboBox,
      RadioButtons,
      Buttons,
      CheckBoxes,
      TextBlock,
      Progress,
   }
}
