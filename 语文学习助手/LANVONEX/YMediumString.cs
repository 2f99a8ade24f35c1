/*
 * Wraps a string in a mutable object: the indexer setter replaces one character, and the other
 * members pass through to the held string. == compares the held text, but Equals and GetHashCode
 * defer to object. So two instances with equal text are == yet not Equals, and their hash codes do
 * not follow the text.
 */
using System;

namespace LANVONEX
{
    public class YMediumString
    {
        /// <summary>
        /// Null when built from a null string; the string-reading members then throw.
        /// </summary>
        private string stringValue;
        public YMediumString(string value)
        {
            stringValue = value;
        }
        public YMediumString(char[] value)
        {
            stringValue = new string(value);
        }
        public YMediumString()
        {
            stringValue = "";
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(YMediumString obj1, YMediumString obj2)
        {
            // Also true when both are null.
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return false;
            }
            return obj1.stringValue == obj2.stringValue;
        }

        public static bool operator !=(YMediumString obj1, YMediumString obj2)
        {
            return !(obj1 == obj2);
        }

        public char[] ToCharArray()
        {
            return stringValue.ToCharArray();
        }
        public char this[int index]
        {
            get
            {
                return stringValue[index];
            }
            set
            {
                // Each write copies the whole string, sets one char and builds a new string; an
                // index out of range throws from the array.
                char[] ch = stringValue.ToCharArray();
                ch[index] = value;
                stringValue = new string(ch);
            }
        }
        public int Length { get { return stringValue.Length; } }
        public bool Contains(string value)
        {
            return stringValue.Contains(value);
        }
        public bool StartsWith(string value)
        {
            return stringValue.StartsWith(value);
        }
        public bool EndsWith(string value)
        {
            return stringValue.EndsWith(value);
        }
        public string Substring(int startIndex)
        {
            return stringValue.Substring(startIndex);
        }
        public string Substring(int startIndex, int length)
        {
            return stringValue.Substring(startIndex, length);
        }
        public override string ToString()
        {
            return stringValue;
        }
    }
}
