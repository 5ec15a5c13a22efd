/*
 * A named text-box control whose value defaults to an empty string.
 */
using System;

namespace ValUE.Business.CustomMonitoring
{
    public class TextBoxControl : BaseControl
    {
        public string Value { get; set; }

        public TextBoxControl(string name, string value = null)
        {
            // A null name is rejected here, so every text box has a non-null Name.
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Value = value ?? string.Empty;
        }

        public override ControlType Type => ControlType.TEXT_BOX;
    }
}
