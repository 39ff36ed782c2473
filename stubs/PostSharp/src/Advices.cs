// Stand-in for PostSharp (PostSharp.Aspects.Advices and PostSharp.Aspects.Dependencies): the advice,
// pointcut, import/introduce and dependency attributes the aspects are marked with.
using System;
using PostSharp.Aspects.Internals;
using PostSharp.Reflection;

namespace PostSharp.Aspects.Advices
{
    /// <summary>
    /// No weaver is present, so the advice, pointcut, import and introduce attributes here are only
    /// stored metadata. A marked method is not hooked into the advised code as PostSharp would
    /// arrange at build time; it runs only when called directly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public abstract class AdviceAttribute : Attribute
    {
        public string Master { get; set; }
    }

    public sealed class OnMethodEntryAdviceAttribute : AdviceAttribute
    {
        public SemanticallyAdvisedMethodKinds SemanticallyAdvisedMethodKinds { get; set; }
    }

    public sealed class OnMethodExitAdviceAttribute : AdviceAttribute
    {
    }

    public sealed class OnLocationSetValueAdviceAttribute : AdviceAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MethodPointcutAttribute : Attribute
    {
        public MethodPointcutAttribute(string methodName)
        {
            this.MethodName = methodName;
        }

        public string MethodName { get; }
    }

    public enum ImportMemberOrder
    {
        Default,
        BeforeIntroductions,
        AfterIntroductions,
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ImportMemberAttribute : Attribute
    {
        public ImportMemberAttribute(string memberName)
        {
            this.MemberName = memberName;
        }

        public string MemberName { get; }

        public bool IsRequired { get; set; }

        public ImportMemberOrder Order { get; set; }
    }

    public enum MemberOverrideAction
    {
        Default,
        Fail,
        Ignore,
        OverrideOrFail,
        OverrideOrIgnore,
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class IntroduceMemberAttribute : Attribute
    {
        public bool IsVirtual { get; set; }

        public MemberOverrideAction OverrideAction { get; set; }

        public Visibility Visibility { get; set; }
    }
}

namespace PostSharp.Aspects.Dependencies
{
    public enum AspectDependencyAction
    {
        None,
        Order,
        Require,
        Conflict,
        Commute,
    }

    public enum AspectDependencyPosition
    {
        Any,
        Before,
        After,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public abstract class AspectDependencyAttribute : Attribute
    {
        protected AspectDependencyAttribute(AspectDependencyAction action, AspectDependencyPosition position)
        {
            this.Action = action;
            this.Position = position;
        }

        public AspectDependencyAction Action { get; }

        public AspectDependencyPosition Position { get; }
    }

    public sealed class AspectTypeDependencyAttribute : AspectDependencyAttribute
    {
        public AspectTypeDependencyAttribute(AspectDependencyAction action, Type aspectType)
            : base(action, AspectDependencyPosition.Any)
        {
            this.AspectType = aspectType;
        }

        public Type AspectType { get; }
    }

    public sealed class AspectRoleDependencyAttribute : AspectDependencyAttribute
    {
        public AspectRoleDependencyAttribute(AspectDependencyAction action, AspectDependencyPosition position, string role)
            : base(action, position)
        {
            this.Role = role;
        }

        public string Role { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideAspectRoleAttribute : Attribute
    {
        public ProvideAspectRoleAttribute(string role)
        {
            this.Role = role;
        }

        public string Role { get; }
    }
}
