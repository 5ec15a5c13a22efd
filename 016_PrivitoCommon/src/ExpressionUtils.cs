/*
 * Gets the name of the property that a lambda such as x => x.Name selects. The generic overload
 * casts to LambdaExpression and hands off to the private overload. That overload accepts a body
 * that is a member access, or a unary node wrapping one.
 */
using System;
using System.Linq.Expressions;

namespace Privito.Common
{
  public static class ExpressionUtils
  {
    public static string GetPropertyName<T1, T2>(Expression<Func<T1, T2>> propertyExpression)
    {
      return GetPropertyName((LambdaExpression)propertyExpression);
    }

    static string GetPropertyName(LambdaExpression propertyExpression)
    {
      if (propertyExpression == null)
        throw new ArgumentNullException("propertyExpression");

      // A field access also arrives here as a MemberExpression, so the member must still be
      // checked to be a property.
      if (propertyExpression.Body is MemberExpression)
      {
        var memberExpression = (MemberExpression)propertyExpression.Body;
        var propertyInfo = memberExpression.Member as System.Reflection.PropertyInfo;

        if (propertyInfo == null)
          throw new ArgumentException("Argument is not a property", "propertyExpression");

        return propertyInfo.Name;
      }
      else if (propertyExpression.Body is UnaryExpression)
      {
        // A lambda returning a value type as object, e.g. Func<T, object> x => x.Id, wraps the
        // access in a Convert node, so its operand is unwrapped first.
        var unaryExpression = (UnaryExpression)propertyExpression.Body;
        var memberExpression = unaryExpression.Operand as MemberExpression;

        if (memberExpression == null)
          throw new ArgumentException("Invalid argument", "propertyExpression");

        var propertyInfo = memberExpression.Member as System.Reflection.PropertyInfo;

        if (propertyInfo == null)
          throw new ArgumentException("Argument is not a property", "propertyExpression");

        return propertyInfo.Name;
      }

      // Any other body, such as a method call or a constant, is rejected.
      throw new ArgumentException("Invalid argument", "propertyExpression");
    }
  }
}
