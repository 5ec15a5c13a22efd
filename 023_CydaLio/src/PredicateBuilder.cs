/*
 * Joins expression-tree predicates into one lambda, so that a chain of conditions can be passed as
 * a single filter to IQueryable.Where. NewPredicate seeds a chain with an always-true lambda. Or
 * and And join two lambdas with short-circuit operators.
 */
using System;
using System.Linq.Expressions;

namespace CydaLio
{
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> NewPredicate<T>()
        {
            return f => true;
        }

        public static Expression<Func<T, bool>> Or<T>
            (this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            // Invoking the second lambda with the first one's parameters ties both bodies to one
            // parameter, so the result is a valid single-parameter lambda.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters);
            return Expression.Lambda<Func<T, bool>>(Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
        }

        public static Expression<Func<T, bool>> And<T>
            (this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
        }
    }
}
