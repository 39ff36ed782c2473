using System;

namespace Cross.Attributes
{
    /// <summary>
    /// Attribute for providing description text
    /// </summary>
    public class DescriptionAttribute : Attribute
    {
        /// <summary>
        /// Read by GetDescription as the display label for an enum member.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">The description text</param>
        public DescriptionAttribute(string value)
        {
            Value = value;
        }
    }
}
