/*
 * Reflection shortcuts that read the first attribute of a given type from an assembly or member,
 * and that build delegates to read or write a field or property. The delegates are built as
 * expression trees. The setter builder uses the private GetUnderlyingType to learn the member's
 * type, so it can convert the incoming object. Each build call compiles a new tree, and the
 * returned delegate then runs without further reflection lookups.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace Utility.Helpers
{
    public static class ReflectioHelper
    {
        public static T GetAttribute<T>(this Assembly assembly) where T : Attribute
        {
            // A null input gives null, and several matches give the first. Inherit is false, so on
            // members, attributes declared on base types are not searched.
            return assembly == null
                       ? null
                       : assembly.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }

        public static T GetAttribute<T>(this MemberInfo member) where T : Attribute
        {
            return member == null
                       ? null
                       : member.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }

        private static Type GetUnderlyingType(this MemberInfo member)
        {
            // Methods yield their return type. Any other member kind, such as a constructor or
            // nested type, throws.
            switch (member.MemberType)
            {
                case MemberTypes.Event:
                    return ((EventInfo)member).EventHandlerType;
                case MemberTypes.Field:
                    return ((FieldInfo)member).FieldType;
                case MemberTypes.Method:
                    return ((MethodInfo)member).ReturnType;
                case MemberTypes.Property:
                    return ((PropertyInfo)member).PropertyType;
                default:
                    throw new ArgumentException
                    (
                        "Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo"
                    );
            }
        }

        public static class FastInvoke
        {
            public static Func<T, object> BuildUntypedGetter<T>(MemberInfo memberInfo)
            {
                Type targetType = memberInfo.DeclaringType;
                ParameterExpression exTarget = Expression.Parameter(targetType, "t");
                // MakeMemberAccess accepts only fields and properties, so other member kinds fail
                // here at build time. The parameter is typed as the member's declaring type.
                MemberExpression exBody = Expression.MakeMemberAccess(exTarget, memberInfo);
                // Boxes value-typed members so they fit the object return.
                UnaryExpression exConvertToObject = Expression.Convert(exBody, typeof(object));
                Expression<Func<T, object>> lambda = Expression.Lambda<Func<T, object>>(exConvertToObject, exTarget);
                return lambda.Compile();
            }
            public static Action<T, object> BuildUntypedSetter<T>(MemberInfo memberInfo)
            {
                Type targetType = memberInfo.DeclaringType;
                ParameterExpression exTarget = Expression.Parameter(targetType, "t");
                MemberExpression exBody = Expression.MakeMemberAccess(exTarget, memberInfo);
                ParameterExpression exValue = Expression.Parameter(typeof(object), "p");
                // Unboxes or casts the incoming object to the member's type. A value of the wrong
                // runtime type throws InvalidCastException when the delegate runs. Assign requires
                // a writable member.
                UnaryExpression exConvertToUnderlyingType = Expression.Convert(exValue, memberInfo.GetUnderlyingType());
                BinaryExpression exSetter = Expression.Assign(exBody, exConvertToUnderlyingType);
                Expression<Action<T, object>> lambda = Expression.Lambda<Action<T, object>>(exSetter, exTarget, exValue);
                return lambda.Compile();
            }
        }
    }



}
