/*
 * Declares attribute types that only carry metadata; none of them contains logic, so any meaning
 * they have comes from code that reads them through reflection. ExposeAttribute, KeyAttribute and
 * the other marker attributes may only be placed on fields and properties, and ReadOnlyAttribute
 * on classes as well. DateTime, DisplayName and DisplayWidth have no AttributeUsage, so they take
 * the language defaults.
 */
using System;

namespace Core.Data.Annotations
{
    public class DateTimeAttribute : Attribute
    {
        /// <summary>
        /// Public field with no constructor argument, so it stays false unless set in the attribute
        /// usage.
        /// </summary>
        public bool isUTC;
    }

    public class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(String displayName)
        {
            DisplayName = displayName;
        }

        public String DisplayName { get; set; }
    }

    public class DisplayWidthAttribute : Attribute
    {
        public DisplayWidthAttribute(Int32 displayWidth)
        {
            DisplayWidth = displayWidth;
        }

        public Int32 DisplayWidth { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExposeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OrderedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PrefabReferenceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// Min and Max both default to 0 and nothing here checks that Min is not above Max.
        /// </summary>
        public Int32 Min { get; set; }
        public Int32 Max { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RequiredAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class UniqueAttribute : Attribute
    {
    }
}
