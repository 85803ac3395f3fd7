using System;
using System.Linq.Expressions;

namespace Velbebex.MVVM.Extensions
{
    /// <summary>
    /// Property names read from lambda expressions, so that a rename reaches every place that names
    /// the property.
    /// </summary>
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The name of the member that <paramref name="expression"/> reads, e.g. <c>() => Title</c>.
        /// </summary>
        public static string GetPropertyNameFromExpression<T>(Expression<Func<T>> expression)
        {
            return MemberName(expression.Body);
        }

        /// <summary>
        /// The name of the member of <typeparamref name="T"/> that <paramref name="expression"/> reads,
        /// e.g. <c>c => c.CornerRadius</c>.
        /// </summary>
        public static string GetPropertyNameFromTypedExpression<T>(Expression<Func<T, object>> propertyExpression)
        {
            return MemberName(propertyExpression.Body);
        }

        internal static string MemberName(Expression body)
        {
            // A value-type member comes wrapped in a conversion to object.
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The expression does not name a property: " + body);
        }
    }

    /// <summary>
    /// <see cref="ExpressionExtensions.GetPropertyNameFromTypedExpression{T}"/> as the extension its callers
    /// also write (a static class imported with <c>using static</c> lends its methods only in their plain
    /// form, so the two forms stand in two classes).
    /// </summary>
    public static class TypedExpressionExtensions
    {
        /// <summary>
        /// The name of the member of <typeparamref name="T"/> that <paramref name="expression"/> reads.
        /// </summary>
        public static string GetPropertyNameFromTypedExpression<T>(this Expression<Func<T, object>> expression)
        {
            return ExpressionExtensions.MemberName(expression.Body);
        }
    }
}
