// Stand-in for PostSharp (PostSharp.Aspects): the aspect bases and advice arguments the parts use.
// There is no weaver here: the aspects compile, and their advices run only when called directly.
using System;
using System.Collections.Generic;
using System.Reflection;
using PostSharp.Aspects.Internals;
using PostSharp.Extensibility;
using PostSharp.Reflection;

namespace PostSharp.Aspects
{
    public interface IAspect
    {
    }

    public interface IAspectProvider
    {
        IEnumerable<AspectInstance> ProvideAspects(object targetElement);
    }

    public sealed class AspectInstance
    {
        public AspectInstance(object targetElement, IAspect aspect)
        {
            this.TargetElement = targetElement;
            this.Aspect = aspect;
        }

        public object TargetElement { get; }

        public IAspect Aspect { get; }
    }

    public class AspectInfo
    {
    }

    [Serializable]
    public abstract class Aspect : MulticastAttribute, IAspect
    {
    }

    [Serializable]
    public abstract class OnMethodBoundaryAspect : Aspect
    {
        public SemanticallyAdvisedMethodKinds SemanticallyAdvisedMethodKinds { get; set; }

        public virtual bool CompileTimeValidate(MethodBase method) => true;

        public virtual void CompileTimeInitialize(MethodBase method, AspectInfo aspectInfo)
        {
        }

        public virtual void OnEntry(MethodExecutionArgs args)
        {
        }
    }

    [Serializable]
    public abstract class MethodLevelAspect : Aspect
    {
        public virtual bool CompileTimeValidate(MethodBase method) => true;
    }

    [Serializable]
    public abstract class InstanceLevelAspect : Aspect
    {
        /// <summary>The object the aspect instance belongs to.</summary>
        [NonSerialized]
        private object instance;

        public object Instance
        {
            get => this.instance;
            set => this.instance = value;
        }

        public virtual bool CompileTimeValidate(Type type) => true;
    }

    [Serializable]
    public sealed class CustomAttributeIntroductionAspect : IAspect
    {
        public CustomAttributeIntroductionAspect(ObjectConstruction attributeData)
        {
            this.CustomAttribute = attributeData;
        }

        public ObjectConstruction CustomAttribute { get; }
    }

    public enum FlowBehavior
    {
        Default,
        Continue,
        RethrowException,
        Return,
        ThrowException,
    }

    [Flags]
    public enum SemanticallyAdvisedMethodKinds
    {
        None = 0,
        Async = 1,
        Iterator = 2,
        All = Async | Iterator,
    }

    public class MethodExecutionArgs
    {
        public MethodExecutionArgs(object instance, Arguments arguments)
        {
            this.Instance = instance;
            this.Arguments = arguments;
        }

        public object Instance { get; set; }

        public Arguments Arguments { get; }

        public MethodBase Method { get; set; }

        public object ReturnValue { get; set; }

        public Exception Exception { get; set; }

        public FlowBehavior FlowBehavior { get; set; }
    }

    public class LocationInterceptionArgs
    {
        private readonly Func<object> getter;
        private readonly Action<object> setter;

        /// <summary>
        /// GetCurrentValue and ProceedSetValue only call the getter and setter delegates passed in
        /// here, so the caller that builds these arguments decides what the location is. In
        /// PostSharp the weaver builds them for each intercepted field or property.
        /// </summary>
        public LocationInterceptionArgs(object instance, LocationInfo location, Func<object> getter, Action<object> setter)
        {
            this.Instance = instance;
            this.Location = location;
            this.getter = getter;
            this.setter = setter;
        }

        public object Instance { get; }

        public LocationInfo Location { get; }

        public object Value { get; set; }

        /// <summary>Reads the location's value as it is stored now.</summary>
        public object GetCurrentValue() => this.getter();

        /// <summary>Stores <see cref="Value"/> in the location.</summary>
        public void ProceedSetValue() => this.setter(this.Value);
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class LinesOfCodeAvoidedAttribute : Attribute
    {
        public LinesOfCodeAvoidedAttribute(int linesOfCodeAvoided)
        {
            this.LinesOfCodeAvoided = linesOfCodeAvoided;
        }

        public int LinesOfCodeAvoided { get; }
    }
}

namespace PostSharp.Aspects.Internals
{
    /// <summary>The arguments of an advised method, by position.</summary>
    public class Arguments : List<object>
    {
        /// <summary>
        /// This Arguments is a plain list copied from the given values. PostSharp's Arguments is an
        /// abstract class whose instances the weaver creates.
        /// </summary>
        public Arguments(IEnumerable<object> values)
            : base(values)
        {
        }
    }
}
