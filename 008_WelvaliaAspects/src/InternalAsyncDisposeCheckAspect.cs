/*
 * Advises a DisposeAsync the class declares itself, so that a repeat call does no work and the
 * object counts as disposed only once the returned task succeeds. The entry advice short-circuits
 * when already disposed. The exit advice swaps the returned task for a wrapper that records
 * success or passes on a fault or cancellation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Aspects.Dependencies;
using PostSharp.Aspects.Internals;
using PostSharp.Reflection;

namespace Welvalia.Aspects
{
    [ProvideAspectRole("Lifetime")]
    [AspectTypeDependency(AspectDependencyAction.Conflict, typeof(InternalSyncDisposeCheckAspect))]
    [Serializable]
    public class InternalAsyncDisposeCheckAspect : InternalAsyncDisposeCheckAspectBase
    {
        [OnMethodEntryAdvice(SemanticallyAdvisedMethodKinds = SemanticallyAdvisedMethodKinds.None)]
        [MethodPointcut(nameof(SelectDisposeAsyncMethod))]
        public void OnDisposeAsyncEntry(MethodExecutionArgs args)
        {
            // On a repeat call the body is skipped and the caller receives an already completed
            // task.
            if (this.GetIsDisposedMethod())
            {
                var taskCompletionSource = new TaskCompletionSource<object>();
                taskCompletionSource.SetResult(null);
                args.ReturnValue = taskCompletionSource.Task;
                args.FlowBehavior = FlowBehavior.Return;
            }

            // we don't call the GC here but delegate it to the inner dispose methods.
            // however, we still want to avoid the GC including this instance in case this instance was instantiated but the inner aspect was not called
            GC.SuppressFinalize(this);
            // ReSharper disable once SuppressFinalizeForCallToSelf
            GC.SuppressFinalize(this.Instance);
        }

        [OnMethodExitAdvice(Master = nameof(OnDisposeAsyncEntry))]
        [MethodPointcut(nameof(SelectDisposeAsyncMethod))]
        public void OnDisposeAsyncExit(MethodExecutionArgs args)
        {
            // If the body threw before returning a task, the exception propagates as is and the
            // object stays undisposed.
            if (args.Exception == null)
            {
                var task = (Task)args.ReturnValue;
                var taskCompletionSource = new TaskCompletionSource<object>(TaskCreationOptions.AttachedToParent);
                task.ContinueWith(
                    t =>
                    {
                        // The fault is unwrapped from the AggregateException so an awaiting caller
                        // sees the original exception. For example, an IOException from the body
                        // surfaces as IOException and IsDisposed stays false, so a later call runs
                        // the body again.
                        if (t.IsFaulted && t.Exception != null)
                        {
                            taskCompletionSource.SetException(t.Exception.InnerException);
                            return;
                        }

                        if (t.IsCanceled)
                        {
                            taskCompletionSource.SetCanceled();
                            return;
                        }

                        // Set only after successful completion, so guarded methods still run while
                        // disposal is pending.
                        this.IsDisposedBackField = true;
                        taskCompletionSource.SetResult(0);
                    });

                args.ReturnValue = taskCompletionSource.Task;
                args.FlowBehavior = FlowBehavior.Return;
            }
        }

        /// <summary>
        /// Also used by the provider to choose between this variant and the introducing one.
        /// </summary>
        public static IEnumerable<MethodBase> SelectDisposeAsyncMethod(Type type)
        {
            return type
                .GetMethods(BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Where(methodInfo => !methodInfo.IsAbstract && IsDisposeAsyncMethod(methodInfo));
        }
    }
}
