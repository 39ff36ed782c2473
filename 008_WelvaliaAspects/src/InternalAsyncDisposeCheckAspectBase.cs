/*
 * Shared base for the async lifetime aspects. It introduces an IsDisposed property over a field
 * that derived aspects set. It also guards the type's own public instance methods so they throw
 * once the imported IsDisposed getter reports true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Aspects.Internals;
using PostSharp.Reflection;

namespace Welvalia.Aspects
{
    [Serializable]
    public class InternalAsyncDisposeCheckAspectBase : InstanceLevelAspect
    {
        [SuppressMessage(
           "StyleCop.CSharp.MaintainabilityRules",
           "SA1401:FieldsMustBePrivate",
           Justification = "Reviewed. Suppression is OK here.")]
        [ImportMember("get_" + nameof(IsDisposed), IsRequired = true, Order = ImportMemberOrder.BeforeIntroductions)]
        [UsedImplicitly]
        public Func<bool> GetIsDisposedMethod;
        protected bool IsDisposedBackField;

        /// <summary>
        /// Visibility Family makes the introduced property protected; if the type already has an
        /// IsDisposed, that member is kept and nothing is added.
        /// </summary>
        [IntroduceMember(IsVirtual = true, OverrideAction = MemberOverrideAction.Ignore, Visibility = Visibility.Family)]
        [UsedImplicitly]
        public bool IsDisposed => this.IsDisposedBackField;

        [OnMethodEntryAdvice(SemanticallyAdvisedMethodKinds = SemanticallyAdvisedMethodKinds.None)]
        [MethodPointcut(nameof(SelectMethodsThatShouldCheckForDisposedObject))]
        [DebuggerStepThrough]
        [DebuggerNonUserCode]
        public void OnEntry(MethodExecutionArgs args)
        {
            // Example message after disposal: Foo.Send was invoked after the object has been
            // disposed.
            if (this.GetIsDisposedMethod != null && this.GetIsDisposedMethod())
            {
                throw new ObjectDisposedException($"{args.Instance.GetType().Name}.{args.Method.Name} was invoked after the object has been disposed.");
            }
        }

        /// <summary>
        /// Matches only the exact signature Task DisposeAsync(), so a ValueTask-returning or
        /// parameterised overload does not count.
        /// </summary>
        internal static bool IsDisposeAsyncMethod(MethodInfo methodInfo)
        {
            var methodParameters = methodInfo.GetParameters();
            return methodInfo.Name.Equals("DisposeAsync", StringComparison.Ordinal)
                   && methodInfo.ReturnType == typeof(Task)
                   && !methodParameters.Any();
        }

        /// <summary>
        /// DisposeAsync, the IsDisposed getter and event remove accessors stay callable after
        /// disposal, so repeat disposal and unsubscribing do not throw. Only public methods
        /// declared on the type itself are guarded; inherited ones are not.
        /// </summary>
        private static IEnumerable<MethodBase> SelectMethodsThatShouldCheckForDisposedObject(Type type)
        {
            return type
                .GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance)
                .Where(
                    methodInfo => !methodInfo.IsAbstract
                                  && !methodInfo.IsConstructor
                                  && !methodInfo.Name.Equals("DisposeAsync", StringComparison.Ordinal)
                                  && !methodInfo.Name.Equals("get_" + nameof(IsDisposed), StringComparison.Ordinal)
                                  && (!methodInfo.IsSpecialName || !methodInfo.Name.StartsWith("remove_", StringComparison.Ordinal)));
        }
    }
}
