// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): makes a query expression behave as the
// server's SQL does on null columns: a string method on null gives null (string result) or false (bool result).
using System;
using System.Linq.Expressions;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal sealed class NullSafeStrings : ExpressionVisitor
    {
        internal static TDelegate Compile<TDelegate>(Expression<TDelegate> expression)
        {
            return ((Expression<TDelegate>)new NullSafeStrings().Visit(expression)).Compile();
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            var call = (MethodCallExpression)base.VisitMethodCall(node);
            if (call.Object == null || call.Object.Type != typeof(string))
                return call;
            var isNull = Expression.Equal(call.Object, Expression.Constant(null, typeof(string)));
            if (call.Type == typeof(bool))
                return Expression.AndAlso(Expression.Not(isNull), call);
            if (call.Type == typeof(string))
                return Expression.Condition(isNull, Expression.Constant(null, typeof(string)), call);
            return call;
        }
    }
}
