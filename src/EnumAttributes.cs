/*
 * Reflection-based extension methods that read text attached to enum members: the ShortName and
 * Value attributes declared here, plus the framework's EnumMember and Description attributes. Each
 * lookup finds the member whose name equals the value's ToString text. When the attribute is
 * absent, it falls back to the member name or an empty string. GetValueByDescription runs the
 * other way, scanning all members for a matching description.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RaldaNo
{
    /// <summary>
    /// Attaches an alternative short text to an enum member; GetShortName reads it back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShortNameAttribute : Attribute
    {
        public string Value { get; private set; }
        public ShortNameAttribute(string value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Attaches a free-form string to an enum member; GetValue reads it back. It has nothing to do
    /// with the member's numeric value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ValueAttribute : Attribute
    {
        public string Value { get; private set; }
        public ValueAttribute(string value)
        {
            Value = value;
        }
    }

    public static class EnumHelper
    {
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            var type = enumVal.GetType();
            // For a value that is not a single named member, such as an undefined number, ToString
            // gives text that names no member, and memInfos[0] then throws.
            var memInfos = type.GetMember(enumVal.ToString());
            var attributes = memInfos[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        public static string GetMemberValue(this Enum enumVal)
        {
            var val = enumVal.ToString();

            var type = enumVal.GetType();
            var memInfos = type.GetMember(val);
            var attributes = memInfos[0].GetCustomAttributes(typeof(EnumMemberAttribute), false);
            // Without an EnumMember attribute, the member name itself is returned.
            return (attributes.Length > 0) ? ((EnumMemberAttribute)attributes[0]).Value : val;
        }

        public static string GetShortName(this Enum enumVal)
        {
            var val = enumVal.ToString();

            var type = enumVal.GetType();
            var memInfos = type.GetMember(val);
            var attributes = memInfos[0].GetCustomAttributes(typeof(ShortNameAttribute), false);
            // Fallback chain: ShortName first, then the EnumMember value, then the member name.
            return (attributes.Length > 0) ? ((ShortNameAttribute)attributes[0]).Value : enumVal.GetMemberValue();
        }

        public static string GetDescription(this Enum enumVal)
        {
            var val = enumVal.ToString();

            var type = enumVal.GetType();
            var memInfos = type.GetMember(val);
            var attributes = memInfos[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Unlike GetMemberValue and GetShortName, a missing Description gives an empty string
            // rather than the name.
            return (attributes.Length > 0) ? ((DescriptionAttribute)attributes[0]).Description : string.Empty;

        }

        public static string GetValue(this Enum enumVal)
        {
            var val = enumVal.ToString();

            var type = enumVal.GetType();
            var memInfos = type.GetMember(val);
            var attributes = memInfos[0].GetCustomAttributes(typeof(ValueAttribute), false);
            return (attributes.Length > 0) ? ((ValueAttribute)attributes[0]).Value : string.Empty;

        }

        /// <summary>
        /// Compares the ToString text of the argument with each member's description using exact,
        /// case-sensitive equality. The first match in Enum.GetValues order wins, and no match
        /// throws.
        /// </summary>
        public static T GetValueByDescription<T>(object description) where T : Enum
        {
            if (description == null)
            {
                throw new Exception("Input parameter can't be null");
            }

            foreach (var obj in Enum.GetValues(typeof(T)))
            {
                // A member without a Description compares as an empty string, so an empty
                // description matches the first such member.
                if (GetDescription((T)obj) == description.ToString())
                {
                    return (T)obj;
                }
            }

            throw new Exception($"Enum not found for description '{description}'");
        }
    }
}
