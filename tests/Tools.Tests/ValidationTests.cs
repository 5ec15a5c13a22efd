/*
 * Checks that ValidatableViewModelBase runs a property's validator attributes when SetProperty
 * assigns it and keeps the messages per property. It also raises ErrorsChanged when those messages
 * change, lets InitValidator reconfigure a validator, and lets ValidatePropertyIf skip one.
 */
using System.Linq;
using Privito.Common.Validation;
using Tools.Common.Validation;
using Tools.ViewModels;

namespace Tools.Tests
{
    public class ValidationTests
    {
        private class MaxLengthAttribute : ValidatorAttribute
        {
            /// <summary>
            /// This is 3 unless set; the view model raises it to 5 for Name.
            /// </summary>
            public int Max { get; set; } = 3;

            // null for valid, as ValUE's validators return it
            public override string Validate(object value) => ValidationSpecialCases.Contains(value) || ((string)value).Length <= Max ? null : "too long";
        }

        private class PathAttribute : ValidatorAttribute
        {
            public override string Validate(object value)
            {
                ValidationUtils.ValidateFilePath((string)value, false);
                // Reached only when ValidateFilePath does not throw.
                return string.Empty;
            }
        }

        private class ViewModel : ValidatableViewModelBase
        {
            private string _name;
            private string _path;

            public ViewModel() => InitValidator<MaxLengthAttribute>(nameof(Name), v => v.Max = 5);

            /// <summary>
            /// Values listed here pass without the length check, however long they are.
            /// </summary>
            [MaxLength(ValidationSpecialCases = new object[] { "special-case" })]
            public string Name { get => _name; set => SetProperty(ref _name, value); }

            [Path]
            public string FilePath { get => _path; set => SetProperty(ref _path, value); }

            public void CheckNameIf(bool condition) => ValidatePropertyIf(() => condition, nameof(Name));
        }

        [Fact]
        public void PropertiesAreValidatedOnSetThroughTheirAttributes()
        {
            var vm = new ViewModel();
            var changes = 0;
            vm.ErrorsChanged += (s, e) => changes++;

            vm.Name = "abcde";                  // valid with the Max set by InitValidator
            Assert.False(vm.HasErrors);
            vm.Name = "abcdef";
            Assert.Equal(new[] { "too long" }, vm.GetErrors(nameof(ViewModel.Name)).Cast<string>());
            vm.CheckNameIf(false);              // condition off clears the error
            Assert.False(vm.HasErrors);
            // Twelve characters, but listed as a special case.
            vm.Name = "special-case";
            Assert.False(vm.HasErrors);

            vm.FilePath = "relative.txt";       // a thrown message becomes the error
            Assert.Contains("absolute", vm.GetErrors(nameof(ViewModel.FilePath)).Cast<string>().Single());
            // Three changes: the error for abcdef, its clearing by CheckNameIf(false), and the
            // error for relative.txt; the valid sets raise none.
            Assert.Equal(3, changes);
        }
    }
}
