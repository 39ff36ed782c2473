/*
 * Synchronous counterpart of the async base: it introduces IsDisposed over a field the sync
 * aspects set, and makes the type's own public instance methods throw ObjectDisposedException once
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Aspects.Internals;
using PostSharp.Reflection;

namespace Welvalia.Aspects
{
    [Serializable]
    public class InternalSyncDisposeCheckAspectBase : InstanceLevelAspect
    {
        [SuppressMessage(
             "StyleCop.CSharp.MaintainabilityRules",
             "SA1401:FieldsMustBePrivate",
             Justification = "Reviewed. Suppression is OK here.")]
        [ImportMember("get_" + nameof(IsDisposed), IsRequired = true, Order = ImportMemberOrder.BeforeIntroductions)]
        [UsedImplicitly]
        public Func<bool> GetIsDisposedMethod;
        /// <summary>
        /// Written only by derived aspects after a Dispose(bool) call completes without an
        /// exception; nothing here resets it.
        /// </summary>
        protected bool IsDisposedBackField;

        /// <summary>
        /// Family visibility makes the introduced property protected; an existing IsDisposed is
        /// left in place.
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
            // When the getter delegate is unbound, no method is blocked.
            if (this.GetIsDisposedMethod != null && this.GetIsDisposedMethod())
            {
                throw new ObjectDisposedException($"{args.Instance.GetType().Name}.{args.Method.Name} was invoked after the object has been disposed.");
            }
        }

        /// <summary>
        /// Excluding by name leaves both Dispose() and Dispose(bool) callable after disposal, so
        /// disposing twice does not throw. The IsDisposed getter and event remove accessors are
        /// also excluded, while add accessors and other public methods are guarded.
        /// </summary>
        protected static IEnumerable<MethodBase> SelectMethodsThatShouldCheckForDisposedObject(Type type)
        {
            return type
                .GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance)
                .Where(
                    methodInfo => !methodInfo.IsAbstract
                        && !methodInfo.IsConstructor
                        && !methodInfo.Name.Equals("Dispose", StringComparison.Ordinal)
                        && !methodInfo.Name.Equals("get_" + nameof(IsDisposed), StringComparison.Ordinal)
                        && (!methodInfo.IsSpecialName || !methodInfo.Name.StartsWith("remove_", StringComparison.Ordinal)));
        }
    }
}
