using System;
using System.ComponentModel;
using System.Reflection;

namespace PowerStudio
{
    /// <summary>
    /// Reads the display text that an enum value carries in its [Description] attribute.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Returns the [Description] text of the value. A value without one gives its name when
        /// nameIfNone is set, else an empty string; the database stores the name, since its
        /// columns take no empty value.
        /// </summary>
        public static string GetDescription(Enum value, bool nameIfNone)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            if (attribute != null)
                return attribute.Description;
            return nameIfNone ? value.ToString() : string.Empty;
        }
    }
}
