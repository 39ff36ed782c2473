namespace Welvalia.Aspects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;

    using PostSharp.Aspects;
    using PostSharp.Aspects.Advices;
    using PostSharp.Aspects.Dependencies;
    using PostSharp.Extensibility;

    /// <summary>
    /// A version of PostSharp's NotifyPropertyChangedAttribute which checks equality before setting and offers a hookpoint.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    [MulticastAttributeUsage(MulticastTargets.Class, Inheritance = MulticastInheritance.Strict)]
    [LinesOfCodeAvoided(5)]
    [Serializable]
    public sealed class NotifyPropertyChangedAspect : InstanceLevelAspect, INotifyPropertyChanged
    {
        /// <summary>PostSharp import this method if possible. If not import C# field.</summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. PostSharp requires this to be public.")]
        [ImportMember("RaisePropertyChanged", IsRequired = false, Order = ImportMemberOrder.Default)]
        public Action<string> RaisePropertyChangedMethod;

        /// <inheritdoc />
        [field: NonSerialized]
        [IntroduceMember(OverrideAction = MemberOverrideAction.Fail)]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Advice which is called if a value is set for a property of this class which the NotifyAttribute is set on.</summary>
        /// <param name="args">Holds data of the aspect advised method.</param>
        [OnLocationSetValueAdvice, MethodPointcut("SelectNotifyProperties")]
        [AspectRoleDependency(
            AspectDependencyAction.Order,
            AspectDependencyPosition.Before,
            "Lifetime")]
        public void OnPropertySet(LocationInterceptionArgs args)
        {
            // Reads the current value before writing so an unchanged assignment raises no event.
            var currentValue = args.GetCurrentValue();
            var value = args.Value;

            // the same value is set
            if (value == currentValue)
            {
                return;
            }

            // custom equals implementation
            if (value != null && value.Equals(currentValue))
            {
                return;
            }

            // The event is raised only after the value is stored, so handlers see the new value.
            args.ProceedSetValue();
            // Falls back to the introduced PropertyChanged event if the target type has no RaisePropertyChanged member
            // to import, since the import is not required.
            if (this.RaisePropertyChangedMethod != null)
            {
                this.RaisePropertyChangedMethod.Invoke(args.Location.Name);
            }
            else
            {
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(args.Instance, new PropertyChangedEventArgs(args.Location.Name));
                }
            }
        }

        private static IEnumerable<PropertyInfo> SelectNotifyProperties(Type type)
        {
            // DeclaredOnly limits selection to each class's own public writable properties;
            // inherited ones are handled by the aspect multicast to the derived class.
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(property => property.CanWrite && property.IsDefined(typeof(NotifyAttribute), inherit: true));
        }
    }
}
