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

    /// <summary>
    /// Values that derived validators accept without checking (e.g. "" for an optional field).
    /// </summary>
    public object[] ValidationSpecialCases { get; set; } = new object[0];

    public virtual string Validate(object value)
    {
      return string.Empty;
    }
  }
}
