/*
 * Older IDataErrorInfo base class. At construction it maps each public property that carries a
 * ValidatorAttribute to that attribute. The string indexer then reads the property's current value
 * by reflection and validates it. Properties without a validator report no error, a null result
 * becomes an empty string, and any exception's message is returned as the error. InitValidator
 * configures a registered validator after construction and returns this for chaining.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Tools.Common;
using Privito.Common.Validation;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    [Obsolete("Use ViewModelBaseExtended instead.")]
    public abstract class ViewModelBaseExtendedDeprecated : ViewModelBase, IDataErrorInfo
    {
        #region Constructor(s)

        public ViewModelBaseExtendedDeprecated()
        {
            // GetType gives the runtime type, so properties of derived classes are scanned from
            // this base constructor.
            InitValidators();
        }

        #endregion Constructor(s)

        #region Public

        public ViewModelBaseExtendedDeprecated InitValidator<T>(string property, Action<T> init)
            where T : ValidatorAttribute
        {
            // Throws if the property has no registered validator or if that validator is not a T.
            var validator = (T) _validators[property];
            init(validator);
            return this;
        }

        public bool IsPropertyValid(string property)
        {
            // Valid means the indexer returned null or empty text.
            return string.IsNullOrEmpty(this[property]);
        }

        public virtual string this[string property]
        {
            get
            {
                try
                {
                    if (!_validators.ContainsKey(property))
                        return string.Empty;

                    var validator = _validators[property];
                    object value = GetType().GetProperty(property).GetValue(this);
                    return validator.Validate(value) ?? string.Empty;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// The object-level error is always empty; only per-property errors are reported.
        /// </summary>
        public virtual string Error { get { return string.Empty; } }


        public static void InvokeUI(Action action)
        {
            GuiFramework.InvokeUI(action);
        }

        public static Task InvokeUIAsync(Action action)
        {
            return GuiFramework.InvokeUIAsync(action);
        }

        public static Task InvokeUIAsync(int priority, Action action)
        {
            return GuiFramework.InvokeUIAsync(priority, action);
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Keyed by property name, with one validator per property; filled only by InitValidators.
        /// </summary>
        private Dictionary<string, ValidatorAttribute> _validators =
            new Dictionary<string, ValidatorAttribute>();

        private void InitValidators()
        {
            foreach (var prop in GetType().GetProperties())
            {
                var attributes = prop.GetCustomAttributes(typeof(ValidatorAttribute), true);
                // Only the first validator attribute is kept, inherited ones included.
                var attr = attributes.FirstOrDefault();
                if (attr != null)
                {
                    var attrs = attr as ValidatorAttribute;
                    _validators.Add(prop.Name, attrs);
                }
            }
        }

        #endregion Private
    }
}
