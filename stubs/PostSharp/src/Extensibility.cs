// Stand-in for PostSharp (PostSharp.Extensibility and PostSharp.Reflection): multicast attributes,
// build messages and the reflection helpers the aspects use.
using System;
using System.Reflection;

namespace PostSharp.Extensibility
{
    [Flags]
    public enum MulticastTargets
    {
        Default = 0,
        Class = 1,
        Struct = 2,
        Enum = 4,
        Delegate = 8,
        Interface = 16,
        AnyType = Class | Struct | Enum | Delegate | Interface,
        Field = 32,
        Method = 64,
        InstanceConstructor = 128,
        StaticConstructor = 256,
        Property = 512,
        Event = 1024,
        AnyMember = Field | Method | InstanceConstructor | StaticConstructor | Property | Event,
        Assembly = 2048,
        Parameter = 4096,
        ReturnValue = 8192,
    }

    [Flags]
    public enum MulticastAttributes
    {
        Default = 0,
        Private = 2,
        Protected = 4,
        Internal = 8,
        InternalAndProtected = 16,
        InternalOrProtected = 32,
        Public = 64,
        AnyVisibility = Private | Protected | Internal | InternalAndProtected | InternalOrProtected | Public,
        Static = 128,
        Instance = 256,
        Abstract = 512,
        NonAbstract = 1024,
        Virtual = 2048,
        NonVirtual = 4096,
        Managed = 8192,
        NonManaged = 16384,
        Literal = 32768,
        NonLiteral = 65536,
        InParameter = 131072,
        OutParameter = 262144,
        RefParameter = 524288,
        CompilerGenerated = 1048576,
        UserGenerated = 2097152,
    }

    public enum MulticastInheritance
    {
        None,
        Strict,
        Multicast,
    }

    /// <summary>An attribute put on an element or spread from the assembly onto matching elements.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    [Serializable]
    public abstract class MulticastAttribute : Attribute
    {
        /// <summary>
        /// These multicast settings are only stored. Nothing here spreads the attribute onto
        /// matching elements, which PostSharp does at build time.
        /// </summary>
        public string AttributeTargetTypes { get; set; }

        public MulticastAttributes AttributeTargetTypeAttributes { get; set; }

        public MulticastAttributes AttributeTargetMemberAttributes { get; set; }

        public MulticastTargets AttributeTargetElements { get; set; }

        public int AttributePriority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MulticastAttributeUsageAttribute : Attribute
    {
        public MulticastAttributeUsageAttribute(MulticastTargets validOn)
        {
            this.ValidOn = validOn;
        }

        public MulticastTargets ValidOn { get; }

        public MulticastInheritance Inheritance { get; set; }
    }

    public enum SeverityType
    {
        Verbose,
        ImportantInfo,
        Info,
        Warning,
        Error,
        Fatal,
    }

    /// <summary>Build messages. With no weaver they go to standard error.</summary>
    public static class Message
    {
        public static void Write(object location, SeverityType severity, string messageId, string messageFormat, params object[] arguments)
        {
            Console.Error.WriteLine($"{severity} {messageId}: {string.Format(messageFormat, arguments)} ({location})");
        }
    }
}

namespace PostSharp.Reflection
{
    public enum Visibility
    {
        Public,
        Family,
        Assembly,
        FamilyOrAssembly,
        FamilyAndAssembly,
        Private,
    }

    /// <summary>A constructor call with its arguments, used to introduce an attribute.</summary>
    [Serializable]
    public sealed class ObjectConstruction
    {
        [NonSerialized]
        private readonly ConstructorInfo constructor;

        public ObjectConstruction(ConstructorInfo constructor, params object[] constructorArguments)
        {
            this.constructor = constructor;
            this.ConstructorArguments = constructorArguments;
        }

        public ConstructorInfo Constructor => this.constructor;

        public object[] ConstructorArguments { get; }
    }

    /// <summary>A field or property an aspect intercepts.</summary>
    public class LocationInfo
    {
        /// <summary>
        /// Only a property can be wrapped here, while PostSharp's LocationInfo also wraps fields
        /// and parameters. Name reads PropertyInfo, so a LocationInfo built with null throws when
        /// Name is read.
        /// </summary>
        public LocationInfo(PropertyInfo property)
        {
            this.PropertyInfo = property;
        }

        public PropertyInfo PropertyInfo { get; }

        public string Name => this.PropertyInfo.Name;
    }
}
