using System;
using System.Diagnostics;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Aspects.Dependencies;
using PostSharp.Aspects.Internals;
using PostSharp.Reflection;

namespace Welvalia.Aspects
{
    [ProvideAspectRole("Lifetime")]
    [AspectTypeDependency(AspectDependencyAction.Conflict, typeof(InternalAsyncDisposeCheckAspect))]
    [Serializable]
    public class InternalAsyncDisposeCheckAspectNoOverride : InternalAsyncDisposeCheckAspectBase
    {
        /// <summary>
        /// Bound before introductions, so it points at the DisposeAsync the class had before this
        /// aspect introduced its own.
        /// </summary>
        [ImportMember("DisposeAsync", Order = ImportMemberOrder.BeforeIntroductions)]
        [UsedImplicitly]
        public Func<Task> BaseDisposeAsyncMethod;

        [IntroduceMember(IsVirtual = true, OverrideAction = MemberOverrideAction.Ignore, Visibility = Visibility.Public)]
        [DebuggerStepThrough]
        [UsedImplicitly]
        public async Task DisposeAsync()
        {
            // we don't call the inner Dispose here but delegate it to the base.
            // however, we still want to avoid the GC including this instance in case this instance was instantiated but the inner aspect was not called
            GC.SuppressFinalize(this);
            // ReSharper disable once SuppressFinalizeForCallToSelf
            GC.SuppressFinalize(this.Instance);

            if (this.BaseDisposeAsyncMethod != null)
            {
                await this.BaseDisposeAsyncMethod();
            }
            this.IsDisposedBackField = true;
        }
    }
}
