/*
 * Subclass of YMediumString that adds no state; its == and != cast to the base so comparison is by
 * text, while Equals and GetHashCode stay reference-based.
 */
using System;

namespace LANVONEX
{
    public class YLongString : YMediumString
    {
        public YLongString(string value) : base(value) { }
        public YLongString(char[] value) : base(value) { }
        public YLongString() : base() { }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Both null compare equal; one null compares unequal.
        /// </summary>
        public static bool operator ==(YLongString obj1, YLongString obj2)
        {
            return (YMediumString)obj1 == (YMediumString)obj2;
        }

        public static bool operator !=(YLongString obj1, YLongString obj2)
        {
            return (YMediumString)obj1 != (YMediumString)obj2;
        }
    }
}
