/*
 * Calls two PostSharp aspects by hand, with no weaving. NullParameterCheckAspect is validated and
 * initialized on the private Target method, then OnEntry gets argument arrays.
 * DisposeCheckAspect's ProvideAspects and CompileTimeValidate are checked on local classes.
 */
using System;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using PostSharp.Aspects;
using PostSharp.Aspects.Internals;
using Welvalia.Aspects;
using Xunit;

public class AspectTests
{
    /// <summary>
    /// Only optional carries CanBeNull, so it is the one reference parameter allowed to be null;
    /// number is an int and can't be null.
    /// </summary>
    private static void Target(string first, [CanBeNull] string optional, int number, string last)
    {
    }

    [Fact]
    public void NullParameterCheckNamesTheFirstUncheckedNullArgument()
    {
        var method = typeof(AspectTests).GetMethod(nameof(Target), BindingFlags.NonPublic | BindingFlags.Static);
        var aspect = new NullParameterCheckAspect();
        Assert.True(aspect.CompileTimeValidate(method));
        // Runs the compile-time steps in the order a weaver would, before any OnEntry call.
        aspect.CompileTimeInitialize(method, new AspectInfo());

        // A null in optional passes without an exception.
        aspect.OnEntry(new MethodExecutionArgs(null, new Arguments(new object[] { "a", null, 1, "b" })) { Method = method });
        // Both optional and last are null here, and the exception names last.
        var exception = Assert.Throws<ArgumentNullException>(() => aspect.OnEntry(new MethodExecutionArgs(null, new Arguments(new object[] { "a", null, 1, null })) { Method = method }));
        Assert.Equal("last", exception.ParamName);
    }

    private interface IAsyncDisposable
    {
    }

    private class PlainDisposable : IDisposable
    {
        public void Dispose()
        {
        }
    }

    private class BothDisposable : PlainDisposable, IAsyncDisposable
    {
    }

    [Fact]
    public void DisposeCheckProvidesOneLifetimeAspectPerDisposableClass()
    {
        var aspect = new DisposeCheckAspect();
        // A class that is only IDisposable gets exactly one aspect, of the no-override sync kind.
        Assert.IsType<InternalSyncDisposeCheckAspectNoOverride>(aspect.ProvideAspects(typeof(PlainDisposable)).Single().Aspect);
        Assert.Empty(aspect.ProvideAspects(typeof(BothDisposable)));
        // The test class itself is not disposable, so the aspect refuses it.
        Assert.False(aspect.CompileTimeValidate(typeof(AspectTests)));
    }
}
