using System;

namespace Cross.Attributes
{
    /// <summary>
    /// This attribute is used to provide style for an enum type
    /// </summary>
    public class StyleAttribute : Attribute
    {
        /// <summary>
        /// Read by GetStyle; an enum member without this attribute uses its own name as the style.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">The style for the enum type</param>
        public StyleAttribute(string value)
        {
            Value = value;
        }
    }
}
