using System;
using PostSharp.Aspects;

namespace Welvalia.Aspects
{
    // Aspects the licensing parts put on single methods and classes. Like their neighbours they
    // take effect only where a weaver applies them.

    /// <summary>Lifetime check on a Dispose(bool) method.</summary>
    [Serializable]
    public class DisposeCheckAttribute : OnMethodBoundaryAspect
    {
    }

    /// <summary>Marks the public Dispose method.</summary>
    [Serializable]
    public class DisposeAttribute : OnMethodBoundaryAspect
    {
    }

    /// <summary>Runs the method under the instance's lock.</summary>
    [Serializable]
    public class LockingAttribute : OnMethodBoundaryAspect
    {
    }

    /// <summary>Marks a public entry point of a service.</summary>
    [Serializable]
    public class EntryPointAttribute : OnMethodBoundaryAspect
    {
    }

    /// <summary>Excludes the method from logging.</summary>
    [Serializable]
    public class DoesNotLogAspect : OnMethodBoundaryAspect
    {
    }

    /// <summary>Instance-level initialization of a class.</summary>
    [Serializable]
    public class InitializeAttribute : InstanceLevelAspect
    {
    }
}

namespace Welvalia.Aspects.Aspect
{
    /// <summary>Base of the aspects in this namespace, which the licence exceptions import.</summary>
    [Serializable]
    public abstract class MethodAspect : OnMethodBoundaryAspect
    {
    }
}
