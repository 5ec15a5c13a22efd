using System;

namespace Privito.Common.Validation
{
  /// <summary>
  /// Validate returns an empty string for a valid value; derived classes override it to return a
  /// message.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public abstract class ValidatorAttribute : Attribute
  {
    public string ErrorMessage { get; set; } = "Invalid value";

    public virtual string Validate(object value)
    {
      return string.Empty;
    }
  }
}
