using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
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
    public class InternalSyncDisposeCheckAspect : InternalSyncDisposeCheckAspectBase
    {
        /// <summary>
        /// Materialized with ToArray so the Any() check and the pointcut see a fixed list.
        /// </summary>
        public static IEnumerable<MethodBase> SelectDisposeMethod(Type type)
        {
            return type
                .GetMethods(BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Where(methodInfo => !methodInfo.IsAbstract && IsDisposeMethod(methodInfo)).ToArray();
        }

        [OnMethodEntryAdvice]
        [MethodPointcut(nameof(SelectDisposeMethod))]
        public void OnDisposeEntry(MethodExecutionArgs args)
        {
            // Repeated Dispose(bool) calls return immediately without running the body again.
            if (this.GetIsDisposedMethod())
            {
                args.FlowBehavior = FlowBehavior.Return;
            }

            // we don't call the GC here but delegate it to the inner dispose methods.
            // however, we still want to avoid the GC including this instance in case this instance was instantiated but the inner aspect was not called
            GC.SuppressFinalize(this);
            // ReSharper disable once SuppressFinalizeForCallToSelf
            GC.SuppressFinalize(this.Instance);
        }

        [OnMethodExitAdvice(Master = nameof(OnDisposeEntry))]
        [MethodPointcut(nameof(SelectDisposeMethod))]
        public void OnDisposeExit(MethodExecutionArgs args)
        {
            // The advised method always has exactly one bool parameter, guaranteed by
            // IsDisposeMethod.
            var disposing = (bool)args.Arguments.Single();
            if (args.Exception != null)
            {
                // A throwing Dispose leaves the object not disposed and the original exception
                // unchanged.
                return;
            }

            this.IsDisposedBackField = true;

            // upon dispose(true) we explicitly release our managed resources and we don't want the GC to callback using the finalizer.
            // thus, we will inject a call to GC.SuppressFinalize into his to avoid that additional non-productive overhead
            if (disposing)
            {
                return;
            }

            var message =
                $"We are destroying an object of type {this.Instance.GetType().FullName} which has not been disposed explictly beforehand.\r\nThe object implements IDisposable and should be disposed explicitly, and not rely on the garbage collector to finalize it.";
            // Breaks into an attached debugger, then replaces the method's outcome with an
            // exception so a missed dispose fails loudly.
            Debugger.Break();
            args.Exception = new InvalidOperationException(message);
            args.FlowBehavior = FlowBehavior.ThrowException;
        }

        /// <summary>
        /// Selects methods that are supposed to be called upon dispose.
        /// i.e. MethodInfo.Name should be "Dispose", has no return value and has exactly one argument of type bool.
        /// </summary>
        /// <param name="methodInfo">The method info to be checked.</param>
        /// <returns>true iff <paramref name="methodInfo"/> matches our stated assumption</returns>
        private static bool IsDisposeMethod(MethodInfo methodInfo)
        {
            var methodParameters = methodInfo.GetParameters();
            // Matches the standard protected Dispose(bool) pattern; the parameterless Dispose() is
            // not advised here.
            return methodInfo.Name.Equals("Dispose", StringComparison.Ordinal)
                   && methodInfo.ReturnType == typeof(void)
                   && methodParameters.Count() == 1
                   && methodParameters.Single().ParameterType == typeof(bool);
        }
    }
}
