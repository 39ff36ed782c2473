using System;

namespace Welvalia.Aspects
{
    /// <summary>Marks a property that should raise a property changed event if it is changed.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class NotifyAttribute : Attribute
    {
    }
}
