using System;
using JetBrains.Annotations;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Aspects.Dependencies;
using PostSharp.Aspects.Internals;
using PostSharp.Reflection;
using Debugger = System.Diagnostics.Debugger;

namespace Welvalia.Aspects
{
    [ProvideAspectRole("Lifetime")]
    [AspectTypeDependency(AspectDependencyAction.Conflict, typeof(InternalAsyncDisposeCheckAspect))]
    [Serializable]
    public class InternalSyncDisposeCheckAspectNoOverride : InternalSyncDisposeCheckAspectBase
    {
        /// <summary>
        /// Bound before introductions, so it refers to the inherited Dispose(bool) rather than the
        /// one introduced below.
        /// </summary>
        [ImportMember(nameof(Dispose), Order = ImportMemberOrder.BeforeIntroductions)]
        [UsedImplicitly]
        public Action<bool> BaseDisposeMethod;

        /// <summary>
        /// Introduced only when the class declares no Dispose(bool); Ignore keeps an existing
        /// member untouched.
        /// </summary>
        [IntroduceMember(IsVirtual = true, OverrideAction = MemberOverrideAction.Ignore, Visibility = Visibility.Family)]
        [UsedImplicitly]
        public void Dispose(bool disposing)
        {
            // we don't call the inner Dispose here but delegate it to the base.
            // however, we still want to avoid the GC including this instance in case this instance was instantiated but the inner aspect was not called
            // ReSharper disable once SuppressFinalizeForCallToSelf
            GC.SuppressFinalize(this);
            // ReSharper disable once SuppressFinalizeForCallToSelf
            GC.SuppressFinalize(this.Instance);

            // The flag is set only if the base dispose returns normally; on an exception the
            // object stays not disposed.
            this.BaseDisposeMethod(disposing);
            this.IsDisposedBackField = true;

            // upon dispose(true) we explicitly release our managed resources and we don't want the GC to callback using the finalizer.
            // thus, we will inject a call to GC.SuppressFinalize into his to avoid that additional non-productive overhead
            if (disposing)
            {
                return;
            }

            // during this "debugger break" you might want to change "this" to the actual value - i.e. "list - ..." and see who called this object
            var message = $"We are destroying an object of type {this.Instance.GetType().FullName} which has not been disposed explictly beforehand.\r\nThe object implements IDisposable and should be disposed explicitly, and not rely on the garbage collector to finalize it.";
            Debugger.Break();
            // Thrown after the base cleanup has already run, so resources are released before the
            // failure surfaces.
            throw new InvalidOperationException(message);
        }
    }
}
