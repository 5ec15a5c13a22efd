/*
 * Holds every input any dialog type can take in one mutable object; each DialogBox helper fills
 * only the properties its DialogType uses and leaves the rest at their defaults.
 */
using System;

namespace Privito.Common.Notifying
{
    public class DialogBoxArgs
    {
        public DialogType Type { get; set; }
        public string Title { get; set; }
        public DialogIcon Icon { get; set; }
        public string Message { get; set; }
        public object DefaultValue { get; set; }
        public DialogButtons Buttons { get; set; }
        public object[] Options { get; set; }
        public string Filter { get; set; }
        public Func<object, string> Validator { get; set; }
        public double[] ChartXData { get; set; }
        public double[] ChartYData { get; set; }
        public object Owner { get; set; }

        public DialogBoxArgs() { }

        /// <summary>
        /// Copies the instance shallowly: the Options array, chart arrays and Validator delegate
        /// are shared with the source, so changing an array element in one is seen through the
        /// other.
        /// </summary>
        public DialogBoxArgs(DialogBoxArgs args)
        {
            Type = args.Type;
            Title = args.Title;
            Icon = args.Icon;
            Message = args.Message;
            DefaultValue = args.DefaultValue;
            Buttons = args.Buttons;
            Options = args.Options;
            Filter = args.Filter;
            Validator = args.Validator;
            ChartXData = args.ChartXData;
            ChartYData = args.ChartYData;
            Owner = args.Owner;
        }
    }
}
