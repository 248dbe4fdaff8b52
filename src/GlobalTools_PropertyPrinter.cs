/*
 * Dumps an object's public properties as indented "Name: value" lines, optionally skipping default
 * values.
 */
using System;
using System.Reflection;
using System.Text;

namespace RaldaNo
{
    public static partial class GlobalTools
    {
        /// <summary>
        /// Values print through their ToString and nested objects are not recursed into. With
        /// suppressDefault, null values and value-type defaults such as 0 or false are left out.
        /// </summary>
        public static string PrintAllProperties(this object obj, int indent = 0, bool suppressDefault = true)
        {
            if (obj == null) return "{Null}";
            string indentString = new string(' ', indent);
            var sb = new StringBuilder();
            PropertyInfo[] properties = obj.GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                // Indexers take arguments, so they have no single value to print.
                if (property.GetIndexParameters().Length > 0) continue;
                object value = property.GetValue(obj, null);
                if (suppressDefault && IsDefaultFor(value, property.PropertyType)) continue;

                sb.AppendLine(String.Format("{0}{1}: {2}", indentString, property.Name, value ?? "(null)"));
            }
            return sb.ToString();
        }

        public static bool IsDefaultFor(object value, Type type)
        {
            // Value types are compared against a fresh default instance, such as 0 or
            // DateTime.MinValue. Reference types count as default only when null.
            return value == null || (type.IsValueType && Object.Equals(value, Activator.CreateInstance(type)));
        }
    }

}
