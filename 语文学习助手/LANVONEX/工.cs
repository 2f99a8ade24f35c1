using System;

namespace LANVONEX
{
    public static class 工
    {
        /// <summary>
        /// Whether the two types are the same once a Nullable&lt;&gt; is unwrapped, so int and int?
        /// count as one.
        /// </summary>
        public static bool 源头一致吗(Type a, Type b)
        {
            return (Nullable.GetUnderlyingType(a) ?? a) == (Nullable.GetUnderlyingType(b) ?? b);
        }

        public static class 转
        {
            /// <summary>
            /// Null, DBNull and text that is no number give 0.
            /// </summary>
            public static int ToInt(object value)
            {
                if (value == null || value == DBNull.Value)
                {
                    return 0;
                }
                if (value is IConvertible && !(value is string))
                {
                    try
                    {
                        return Convert.ToInt32(value);
                    }
                    catch (Exception)
                    {
                    }
                }
                int.TryParse(value.ToString(), out int result);
                return result;
            }
        }
    }
}
