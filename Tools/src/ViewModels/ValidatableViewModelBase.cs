using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Privito.Common.Validation;
using Tools.Mvvm;

namespace Tools.ViewModels
{
    /// <summary>
    /// Validates properties through the first ValidatorAttribute on each (read once per instance,
    /// so InitValidator can tune it) and reports errors through INotifyDataErrorInfo. A property
    /// set through SetProperty is validated at once. A validator result of null or empty text
    /// means valid; an exception thrown while validating becomes the error text.
    /// </summary>
    public abstract class ValidatableViewModelBase : ViewModelBase, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, ValidatorAttribute> _validators = new Dictionary<string, ValidatorAttribute>();
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        protected ValidatableViewModelBase()
        {
            foreach (var property in GetType().GetProperties())
            {
                var validator = property.GetCustomAttributes<ValidatorAttribute>(true).FirstOrDefault();
                if (validator != null)
                {
                    _validators[property.Name] = validator;
                }
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public virtual bool HasErrors
        {
            get
            {
                lock (_errors)
                {
                    return _errors.Count > 0;
                }
            }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            lock (_errors)
            {
                return propertyName != null && _errors.TryGetValue(propertyName, out var error) ? new[] { error } : Array.Empty<string>();
            }
        }

        /// <summary>
        /// Throws if the property has no validator or it is not of type T.
        /// </summary>
        protected void InitValidator<T>(string property, Action<T> init) where T : ValidatorAttribute
        {
            init((T)_validators[property]);
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            var changed = base.SetProperty(ref storage, value, propertyName);
            ValidateProperty(propertyName);
            return changed;
        }

        protected virtual void ValidateProperty([CallerMemberName] string propertyName = null)
        {
            if (propertyName == null || !_validators.TryGetValue(propertyName, out var validator))
            {
                return;
            }

            string error;
            try
            {
                error = validator.Validate(GetType().GetProperty(propertyName).GetValue(this));
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            SetError(propertyName, error);
        }

        /// <summary>
        /// Validates the property while the condition holds; otherwise clears its error.
        /// </summary>
        protected void ValidatePropertyIf(Func<bool> condition, string propertyName)
        {
            if (condition())
            {
                ValidateProperty(propertyName);
            }
            else
            {
                SetError(propertyName, null);
            }
        }

        protected void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        private void SetError(string propertyName, string error)
        {
            bool changed;
            lock (_errors)
            {
                _errors.TryGetValue(propertyName, out var old);
                if (string.IsNullOrEmpty(error))
                {
                    changed = _errors.Remove(propertyName);
                }
                else
                {
                    changed = old != error;
                    _errors[propertyName] = error;
                }
            }

            if (changed)
            {
                RaiseErrorsChanged(propertyName);
            }
        }
    }
}
