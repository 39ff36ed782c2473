// Stand-in for PostSharp Patterns (PostSharp.Patterns.Contracts, PostSharp.Patterns.Diagnostics):
// the contract and logging attributes the parts are marked with. No weaver: they check and log nothing.
using System;
using PostSharp.Extensibility;

namespace PostSharp.Patterns.Contracts
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.ReturnValue)]
    public sealed class RequiredAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.ReturnValue)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}

namespace PostSharp.Patterns.Diagnostics
{
    [Serializable]
    public sealed class LogAttribute : MulticastAttribute
    {
    }
}
