using System;
using System.Reflection;
using System.Linq.Expressions;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Defines extensions to <see cref="System.Reflection"/> and thoses that come from <see cref="System.Linq.Expressions"/> in <see name="ExpressionTrees"/>.
    /// </summary>
    public static class Reflect
    {
        /// <summary>
        /// Gets a MethodInfo instance representing the method called in the specified expression.
        /// </summary>
        /// <typeparam name="TClass">The type of class containing the method being called.</typeparam>
        /// <param name="expression">A lambda expression containing a method call.</param>
        /// <returns>The method info.</returns>
        public static MethodInfo GetMethod<TClass>(Expression<Action<TClass>> expression)
        {
            // Only a body that is itself a method call is accepted, such as x => x.Save(). A
            // property access or any other body throws.
            MethodCallExpression mce = expression.Body as MethodCallExpression;
            if (mce == null)
            {
                throw new ArgumentException(GeneralStrings.NotMethodCallError);
            }
            return mce.Method;
        }

        /// <summary>
        /// Gets a PropertyInfo instance representing the property called in the specified expression.
        /// </summary>
        /// <typeparam name="TClass">The type of class containing the property being accessed.</typeparam>
        /// <param name="expression">A lambda expression containing a property access.</param>
        /// <returns>The property info.</returns>

        public static PropertyInfo GetProperty<TClass>(Expression<Func<TClass, object>> expression)
        {
            MemberExpression me;
            // When a value-type property is returned as object, the compiler wraps it in a Convert
            // node. For example, x => x.Id with an int Id must be unwrapped to reach the member.
            UnaryExpression ue = expression.Body as UnaryExpression;
            if (ue != null)
            {
                me = ue.Operand as MemberExpression;
            }
            else
            {
                me = expression.Body as MemberExpression;
            }

            // Fields also produce a MemberExpression, so they are rejected here along with
            // non-member bodies.
            if (me == null || !(me.Member is PropertyInfo))
            {
                throw new ArgumentException(GeneralStrings.NotPropertyAccessOperatorError);
            }

            return (PropertyInfo)me.Member;
        }
    }
}
