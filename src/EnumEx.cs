/*
 * Converts between enum values and their stored text: a member's DescriptionAttribute text where
 * it has one, otherwise the member name. HandlerXML uses GetDescription and
 * GetValueFromDescription as a pair to save enum values and load them back.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace LorneDex
{
    public static class EnumEx
    {
        /// <summary>
        /// Get Enum Value From Attribute
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="description"></param>
        /// <returns></returns>
        public static T GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum) throw new InvalidOperationException();
            // Scans the enum's public fields in declaration order and returns the first match,
            // using an ordinal, case-sensitive comparison. A member that has a Description matches
            // only that text and never its name. For example, a member Foo with Description Bar
            // matches "Bar" but not "Foo". If nothing matches, the ArgumentException below is
            // thrown.
            foreach (var field in type.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attribute != null)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }
            throw new ArgumentException("Not found.", "description");
        }

        /// <summary>
        /// Get Enum Attribute
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(this Enum value)
        {
            var attribute = Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;

            if (attribute != null)
                return attribute.Description;

            return value.ToString();
        }
    }
}
