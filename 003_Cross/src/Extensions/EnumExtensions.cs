/*
 * Reads attributes off enum members by reflection. GetAttribute finds the declared field whose
 * name equals the value's ToString text, and GetDescription and GetStyle return that attribute's
 * Value or fall back to the member name, so MsbTypeEnum.Backup gives "MsbTypeBackupIcon" as its
 * style and "Backup" as its description.
 */
using System;
using System.Reflection;
using Cross.Attributes;

namespace Cross.Extensions
{
    public static class EnumExtensions
    {
        public static T GetAttribute<T>(this Enum enumValue) where T : Attribute
        {
            // Needs a single defined member; an undefined numeric value or a flag combination has
            // no field of that name, so the field lookup yields null.
            return enumValue.GetType().GetTypeInfo().GetDeclaredField(enumValue.ToString()).GetCustomAttribute<T>();
        }

        public static string GetDescription(this Enum enumValue)
        {
            var descriptionAttribute = enumValue.GetAttribute<DescriptionAttribute>();
            if (descriptionAttribute != null)
            {
                return descriptionAttribute.Value;
            }
            return enumValue.ToString();
        }

        public static string GetStyle(this Enum enumValue)
        {
            var styleAttribute = enumValue.GetAttribute<StyleAttribute>();
            if (styleAttribute != null)
            {
                return styleAttribute.Value;
            }
            return enumValue.ToString();
        }
    }
}
