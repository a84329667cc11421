/*
 * Turns a property-access lambda into a dotted rule name. The member chain is walked from the
 * outermost member inward, then the parameter type's name is added and the list reversed. For r =>
 * r.Sales.Create on a type named Rules, the list fills as Create, Sales, Rules and joins as
 * "Rules.Sales.Create".
 */
namespace Grassland.Foundation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    public static class RuleSet<TRule>
    {
        public static string Rule(Expression<Func<TRule, bool>> expression)
        {
            // The cast throws InvalidCastException when the body is not a member access, for
            // example r => !r.Sales.Create.
            var memberExpression = (MemberExpression)expression.Body;
            return retrieve(expression);
        }

        private static string retrieve<T, P>(Expression<Func<T, P>> expr)
        {
            List<string> list = new List<string>();

            MemberExpression me;
            // A Convert node appears when the lambda converts the member to P; its operand is the
            // member access.
            switch (expr.Body.NodeType)
            {
                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                    var ue = expr.Body as UnaryExpression;
                    me = ((ue != null) ? ue.Operand : null) as MemberExpression;
                    break;
                default:
                    me = expr.Body as MemberExpression;
                    break;
            }

            while (me != null)
            {
                String name = me.Member.Name;
                Type type = me.Type;
                list.Add(name);

                // Extract the prev node
                me = me.Expression as MemberExpression;
            }
            list.Add(typeof(T).Name);
            list.Reverse();

            return string.Join(".", list.ToArray());
        }
    }
}
