/*
 * Reflection rules for deciding which parameters need a null check and whether a return value is
 * declared nullable. A parameter qualifies when it is an input (not out or retval), is not an
 * optional parameter defaulting to null, and has a class or interface type. It is exempt when it
 * carries JetBrains CanBeNull, or when the matching parameter of the method it implements or
 * overrides does. The base method is found by name and exact parameter-type sequence, first across
 * the declaring type's interfaces and then up the base-class chain. The lookups recurse, so the
 * attribute carries through several levels.
 */
namespace Welvalia.Aspects
{
    using System;
    using System.Linq;
    using System.Reflection;

    internal class NullableDetectionLogic
    {
        public static bool CanBeMarkedAsNullable(ParameterInfo parameterInfo)
        {
            if (!IsInputAndReferenceParameter(parameterInfo))
            {
                return false;
            }

            return !parameterInfo.IsOptional || parameterInfo.DefaultValue != null;
        }

        public static bool IsInputAndReferenceParameter(ParameterInfo parameterInfo)
        {
            if (parameterInfo.IsOut || parameterInfo.IsRetval)
            {
                return false;
            }

            // An optional parameter such as string s = null declares null as an intended value, so
            // it is left unchecked.
            if (parameterInfo.IsOptional && parameterInfo.DefaultValue == null)
            {
                return false;
            }

            return IsTypeNullable(parameterInfo.ParameterType);
        }

        public static bool IsMarkedAsNullable(ParameterInfo parameterInfo)
        {
            if (parameterInfo.IsDefined(typeof(JetBrains.Annotations.CanBeNullAttribute), inherit: true))
            {
                return true;
            }

            var baseMethodParameter = GetBaseMethodParameter(parameterInfo);

            // Through recursion, a parameter on an override of a method that implements an
            // interface method whose parameter is marked CanBeNull still counts as marked.
            return baseMethodParameter != null && IsMarkedAsNullable(baseMethodParameter);
        }

        public static bool IsMethodReturnValueMarkedAsNullable(MethodBase methodBase)
        {
            if (!(methodBase is MethodInfo methodInfo))
            {
                return false;
            }

            // The attribute is accepted either on the return value or on the method itself.
            if (methodInfo.ReturnTypeCustomAttributes.IsDefined(typeof(JetBrains.Annotations.CanBeNullAttribute), inherit: true) ||
                methodInfo.IsDefined(typeof(JetBrains.Annotations.CanBeNullAttribute), inherit: true))
            {
                return true;
            }

            var baseMethodDefinition = GetBaseMethodDefinition(methodInfo);

            return baseMethodDefinition != null && IsMethodReturnValueMarkedAsNullable(baseMethodDefinition);
        }

        public static bool IsTypeNullable(Type type)
        {
            // Structs give false, so neither Nullable<T> parameters such as int? nor enums are
            // ever checked. Strings, arrays and delegates give true.
            return type.IsClass || type.IsInterface;
        }

        private static MethodInfo GetBaseMethodDefinition(MethodInfo methodInfo)
        {
            if (methodInfo.IsConstructor)
            {
                return null;
            }

            MethodInfo baseMethod = null;

            var declaringType = methodInfo.DeclaringType;

            if (declaringType == null)
            {
                return null;
            }

            // Search the interface this method may have come from.
            foreach (var interfaceMethods in declaringType.GetInterfaces().Select(iface => iface.GetMethods()))
            {
                // The first interface that has a method with the same name and identical parameter
                // types in the same order wins, and the search stops there.
                baseMethod = interfaceMethods.FirstOrDefault(
                    interfaceMethod => string.Equals(interfaceMethod.Name, methodInfo.Name, StringComparison.Ordinal) &&
                                       interfaceMethod.GetParameters().Select(x => x.ParameterType).SequenceEqual(methodInfo.GetParameters().Select(x => x.ParameterType)));

                if (baseMethod != null)
                {
                    break;
                }
            }

            // Search in base types.
            if (baseMethod == null)
            {
                // Base classes are walked from the nearest upward, and only when no interface
                // method matched.
                for (var type = declaringType.BaseType;
                    type != null;
                    type = type.BaseType)
                {
                    // Both public and non-public instance methods of base types are searched.
                    baseMethod = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(
                        parentMethod => string.Equals(parentMethod.Name, methodInfo.Name, StringComparison.Ordinal) &&
                                      parentMethod.GetParameters().Select(x => x.ParameterType).SequenceEqual(methodInfo.GetParameters().Select(x => x.ParameterType)));

                    if (baseMethod != null)
                    {
                        break;
                    }
                }
            }

            return baseMethod;
        }

        private static ParameterInfo GetBaseMethodParameter(ParameterInfo parameterInfo)
        {
            var method = parameterInfo.Member as MethodInfo;

            if (method == null)
            {
                return null;
            }

            var baseMethodDefinition = GetBaseMethodDefinition(method);

            // The same position is used in the base method, which is valid because the match
            // required its parameter types to line up one to one.
            return baseMethodDefinition?.GetParameters().ElementAt(parameterInfo.Position);
        }
    }
}
