/*
 * Validation attribute that passes any value to the assigned business parameter's ValidateValue
 * and returns that method's string result.
 */
using Tools;
using Privito.Common.Validation;

namespace ValUE.ViewModels
{
	public class PluginActionParameterValidatorAttribute : ValidatorAttribute
	{
		public ValUE.Business.Plugins.PluginActionParameter Parameter { get; set; }

		public override string Validate(object value)
		{
			return Parameter.ValidateValue(value);
		}
	}
}
