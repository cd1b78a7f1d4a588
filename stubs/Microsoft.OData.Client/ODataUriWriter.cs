// Part of the Microsoft.OData.Client stand-in: writes LINQ lambdas as OData URI expressions (property paths, and $filter
// for the shapes the callers use: property == value joined by &&).
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.OData.Client
{
    internal static class ODataUriWriter
    {
        /// <summary>
        /// The name the service gives a member: its <see cref="OriginalNameAttribute"/>, or its own name.
        /// </summary>
        internal static string GetServiceName(MemberInfo member)
        {
            return member.GetCustomAttribute<OriginalNameAttribute>()?.OriginalName ?? member.Name;
        }

        /// <summary>
        /// Writes a lambda such as <c>x => x.Vehicle</c> as the property name it reads.
        /// </summary>
        internal static string WritePath(LambdaExpression lambda)
        {
            if (lambda.Body is MemberExpression member && member.Expression == lambda.Parameters[0])
                return GetServiceName(member.Member);

            throw new NotSupportedException("Only a property of the query's element is supported: " + lambda);
        }

        /// <summary>
        /// Writes a predicate such as <c>x => x.Status == status &amp;&amp; x.ShopId == shopId</c> as
        /// <c>Status eq 'Open' and ShopId eq 5</c>, evaluating the parts that do not read the element.
        /// </summary>
        internal static string WriteFilter(LambdaExpression lambda)
        {
            return Write(lambda.Body, lambda.Parameters[0]);
        }

        private static string Write(Expression expression, ParameterExpression element)
        {
            switch (expression)
            {
                case BinaryExpression binary when binary.NodeType == ExpressionType.AndAlso:
                    return Write(binary.Left, element) + " and " + Write(binary.Right, element);
                case BinaryExpression binary when binary.NodeType == ExpressionType.Equal:
                    return Write(binary.Left, element) + " eq " + Write(binary.Right, element);
                case MemberExpression member when member.Expression == element:
                    return GetServiceName(member.Member);
                case BinaryExpression _:
                    throw new NotSupportedException("The operator is not supported: " + expression);
            }
            return WriteLiteral(Expression.Lambda(expression).Compile().DynamicInvoke());
        }

        private static string WriteLiteral(object? value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case bool flag:
                    return flag ? "true" : "false";
                case IFormattable number:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    throw new NotSupportedException("The value is not supported: " + value);
            }
        }
    }
}
