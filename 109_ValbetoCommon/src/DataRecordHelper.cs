using System;
using System.Data;

namespace Valbeto.Common
{
    /// <summary>
    /// Typed field readers for IDataRecord. Overloads without defaultValue throw on DBNull like the
    /// underlying reader; overloads with defaultValue return it instead. Name overloads resolve the
    /// ordinal on each call.
    /// </summary>
    public static class DataRecordHelper
    {
        #region Boolean overloads
        /// <summary>
        /// Gets the <see cref="Boolean"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Boolean"/> value of the specified field.</returns>
        public static bool GetBoolean(IDataRecord dr, int ordinal)
        {
            return dr.GetBoolean(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Boolean"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Boolean"/> value of the specified field.</returns>
        public static bool GetBoolean(this IDataRecord dr, string name)
        {
            return GetBoolean(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Boolean"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Boolean"/> value of the specified field.</returns>
        public static bool GetBoolean(IDataRecord dr, int ordinal, bool defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetBoolean(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Boolean"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Boolean"/> value of the specified field.</returns>
        public static bool GetBoolean(this IDataRecord dr, string name, bool defaultValue)
        {
            return GetBoolean(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Byte overloads
        /// <summary>
        /// Gets the <see cref="Byte"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Byte"/> value of the specified field.</returns>
        public static byte GetByte(IDataRecord dr, int ordinal)
        {
            return dr.GetByte(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Byte"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Byte"/> value of the specified field.</returns>
        public static byte GetByte(this IDataRecord dr, string name)
        {
            return GetByte(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Byte"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Byte"/> value of the specified field.</returns>
        public static byte GetByte(IDataRecord dr, int ordinal, byte defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetByte(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Byte"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Byte"/> value of the specified field.</returns>
        public static byte GetByte(this IDataRecord dr, string name, byte defaultValue)
        {
            return GetByte(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion
        
        #region Byte[] overloads
        /// <summary>
        /// Gets the <see cref="Byte"/> array value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Byte"/> array value of the specified field.</returns>
        public static byte[] GetByteArray(IDataRecord dr, int ordinal)
        {
            // A null buffer returns the field length only; the second call then copies that many
            // bytes.
            long fieldLength = dr.GetBytes(ordinal, 0, null, 0, 0);
            // Convert.ToInt32 throws OverflowException for fields longer than Int32.MaxValue bytes
            // rather than truncating.
            int byteRange = Convert.ToInt32(fieldLength);
            byte[] bytes = new byte[byteRange];
            dr.GetBytes(ordinal, 0, bytes, 0, byteRange);
            return bytes;
        }

        /// <summary>
        /// Gets the <see cref="Byte"/> array value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Byte"/> array value of the specified field.</returns>
        public static byte[] GetByteArray(this IDataRecord dr, string name)
        {
            return GetByteArray(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Byte"/> array value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Byte"/> array value of the specified field.</returns>
        public static byte[] GetByteArray(IDataRecord dr, int ordinal, byte[] defaultValue)
        {
            // The DBNull test comes first because GetBytes cannot be called on a null field.
            if (dr.IsDBNull(ordinal))
                return defaultValue;

            long fieldLength = dr.GetBytes(ordinal, 0, null, 0, 0);
            int byteRange = Convert.ToInt32(fieldLength);
            byte[] bytes = new byte[byteRange];
            dr.GetBytes(ordinal, 0, bytes, 0, byteRange);
            return bytes;
        }

        /// <summary>
        /// Gets the <see cref="Byte"/> array value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Byte"/> array value of the specified field.</returns>
        public static byte[] GetByteArray(this IDataRecord dr, string name, byte[] defaultValue)
        {
            return GetByteArray(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Char overloads
        /// <summary>
        /// Gets the <see cref="Char"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Char"/> value of the specified field.</returns>
        public static char GetChar(IDataRecord dr, int ordinal)
        {
            return dr.GetChar(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Char"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Char"/> value of the specified field.</returns>
        public static char GetChar(this IDataRecord dr, string name)
        {
            return GetChar(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Char"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Char"/> value of the specified field.</returns>
        public static char GetChar(IDataRecord dr, int ordinal, char defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetChar(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Char"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Char"/> value of the specified field.</returns>
        public static char GetChar(this IDataRecord dr, string name, char defaultValue)
        {
            return GetChar(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region DateTime overloads
        /// <summary>
        /// Gets the <see cref="DateTime"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="DateTime"/> value of the specified field.</returns>
        public static DateTime GetDateTime(IDataRecord dr, int ordinal)
        {
            return dr.GetDateTime(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="DateTime"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="DateTime"/> value of the specified field.</returns>
        public static DateTime GetDateTime(this IDataRecord dr, string name)
        {
            return GetDateTime(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="DateTime"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="DateTime"/> value of the specified field.</returns>
        public static DateTime GetDateTime(IDataRecord dr, int ordinal, DateTime defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetDateTime(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="DateTime"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="DateTime"/> value of the specified field.</returns>
        public static DateTime GetDateTime(this IDataRecord dr, string name, DateTime defaultValue)
        {
            return GetDateTime(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Decimal overloads
        /// <summary>
        /// Gets the <see cref="Decimal"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Decimal"/> value of the specified field.</returns>
        public static decimal GetDecimal(IDataRecord dr, int ordinal)
        {
            return dr.GetDecimal(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Decimal"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Decimal"/> value of the specified field.</returns>
        public static decimal GetDecimal(this IDataRecord dr, string name)
        {
            return GetDecimal(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Decimal"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Decimal"/> value of the specified field.</returns>
        public static decimal GetDecimal(IDataRecord dr, int ordinal, decimal defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetDecimal(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Decimal"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Decimal"/> value of the specified field.</returns>
        public static decimal GetDecimal(this IDataRecord dr, string name, decimal defaultValue)
        {
            return GetDecimal(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Double overloads
        /// <summary>
        /// Gets the <see cref="Double"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Double"/> value of the specified field.</returns>
        public static double GetDouble(IDataRecord dr, int ordinal)
        {
            return dr.GetDouble(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Double"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Double"/> value of the specified field.</returns>
        public static double GetDouble(this IDataRecord dr, string name)
        {
            return GetDouble(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Double"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Double"/> value of the specified field.</returns>
        public static double GetDouble(IDataRecord dr, int ordinal, double defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetDouble(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Double"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Double"/> value of the specified field.</returns>
        public static double GetDouble(this IDataRecord dr, string name, double defaultValue)
        {
            return GetDouble(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Float overloads
        /// <summary>
        /// Gets the <see cref="Single"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Single"/> value of the specified field.</returns>
        public static float GetFloat(IDataRecord dr, int ordinal)
        {
            return dr.GetFloat(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Single"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Single"/> value of the specified field.</returns>
        public static float GetFloat(this IDataRecord dr, string name)
        {
            return GetFloat(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Single"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Single"/> value of the specified field.</returns>
        public static float GetFloat(IDataRecord dr, int ordinal, float defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetFloat(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Single"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Single"/> value of the specified field.</returns>
        public static float GetFloat(this IDataRecord dr, string name, float defaultValue)
        {
            return GetFloat(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Guid overloads
        /// <summary>
        /// Gets the <see cref="Guid"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Guid"/> value of the specified field.</returns>
        public static Guid GetGuid(IDataRecord dr, int ordinal)
        {
            return dr.GetGuid(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Guid"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Guid"/> value of the specified field.</returns>
        public static Guid GetGuid(this IDataRecord dr, string name)
        {
            return GetGuid(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Guid"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Guid"/> value of the specified field.</returns>
        public static Guid GetGuid(IDataRecord dr, int ordinal, Guid defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetGuid(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Guid"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Guid"/> value of the specified field.</returns>
        public static Guid GetGuid(this IDataRecord dr, string name, Guid defaultValue)
        {
            return GetGuid(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Short overloads
        /// <summary>
        /// Gets the <see cref="Int16"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Int16"/> value of the specified field.</returns>
        public static short GetInt16(IDataRecord dr, int ordinal)
        {
            return dr.GetInt16(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Int16"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Int16"/> value of the specified field.</returns>
        public static short GetInt16(this IDataRecord dr, string name)
        {
            return GetInt16(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Int16"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Int16"/> value of the specified field.</returns>
        public static short GetInt16(IDataRecord dr, int ordinal, short defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetInt16(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Int16"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Int16"/> value of the specified field.</returns>
        public static short GetInt16(this IDataRecord dr, string name, short defaultValue)
        {
            return GetInt16(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Int overloads
        /// <summary>
        /// Gets the <see cref="Int32"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Int32"/> value of the specified field.</returns>
        public static int GetInt32(IDataRecord dr, int ordinal)
        {
            return dr.GetInt32(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Int32"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Int32"/> value of the specified field.</returns>
        public static int GetInt32(this IDataRecord dr, string name)
        {
            return GetInt32(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Int32"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Int32"/> value of the specified field.</returns>
        public static int GetInt32(IDataRecord dr, int ordinal, int defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetInt32(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Int32"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Int32"/> value of the specified field.</returns>
        public static int GetInt32(this IDataRecord dr, string name, int defaultValue)
        {
            return GetInt32(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region Long overloads
        /// <summary>
        /// Gets the <see cref="Int64"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="Int64"/> value of the specified field.</returns>
        public static long GetInt64(IDataRecord dr, int ordinal)
        {
            return dr.GetInt64(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Int64"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="Int64"/> value of the specified field.</returns>
        public static long GetInt64(this IDataRecord dr, string name)
        {
            return GetInt64(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="Int64"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Int64"/> value of the specified field.</returns>
        public static long GetInt64(IDataRecord dr, int ordinal, long defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetInt64(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="Int64"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="Int64"/> value of the specified field.</returns>
        public static long GetInt64(this IDataRecord dr, string name, long defaultValue)
        {
            return GetInt64(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion

        #region String overloads
        /// <summary>
        /// Gets the <see cref="String"/> value of the specified field.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <returns>The <see cref="String"/> value of the specified field.</returns>
        public static string GetString(IDataRecord dr, int ordinal)
        {
            return dr.GetString(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="String"/> value of the specified field.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The <see cref="String"/> value of the specified field.</returns>
        public static string GetString(this IDataRecord dr, string name)
        {
            return GetString(dr, dr.GetOrdinal(name));
        }

        /// <summary>
        /// Gets the <see cref="String"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="ordinal">The ordinal position of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="String"/> value of the specified field.</returns>
        public static string GetString(IDataRecord dr, int ordinal, string defaultValue)
        {
            return (dr.IsDBNull(ordinal)) ? defaultValue : dr.GetString(ordinal);
        }

        /// <summary>
        /// Gets the <see cref="String"/> value of the specified field or the default
        /// value if the value of the field is DBNull.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="defaultValue">The default value if the value of the field is DBNull.</param>
        /// <returns>The <see cref="String"/> value of the specified field.</returns>
        public static string GetString(this IDataRecord dr, string name, string defaultValue)
        {
            return GetString(dr, dr.GetOrdinal(name), defaultValue);
        }
        #endregion
    }
}
