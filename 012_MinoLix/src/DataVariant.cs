/*
 * Holds one value of a fixed set of types (byte, char, short, int, float, double, string, byte[])
 * boxed in an object, with a DataType tag set by the matching constructor. Values are read back
 * through implicit conversion operators. Each one succeeds only when the requested type equals the
 * tag exactly, so a variant built from a byte cannot be read as an int. ToString formats the value
 * according to the tag. Clear resets the variant to the empty tag with no data.
 */
using System;

namespace MinoLix
{
    public class DataVariant
    {
        private DataType m_eType;    //数据类型
        /// <summary>
        /// For byte[] and string the caller's reference is stored. Later changes to a passed array
        /// therefore show through this variant.
        /// </summary>
        private object m_Data;       //存储数据

        public DataVariant()
        {
            // A default-constructed variant stays empty, since only the typed constructors set a
            // value.
            Clear();
        }

        //支持的数据类型包括:
        //byte, char, short, int
        //float, double, string, byte[]
        public DataVariant(byte byValue)
        {
            m_Data = byValue;
            m_eType = DataType.DT_BYTE;
        }

        public DataVariant(char cValue)
        {
            m_Data = cValue;
            m_eType = DataType.DT_CHAR;
        }

        public DataVariant(short sValue)
        {
            m_Data = sValue;
            m_eType = DataType.DT_SHORT;
        }

        public DataVariant(int nValue)
        {
            m_Data = nValue;
            m_eType = DataType.DT_INT;
        }

        public DataVariant(float fValue)
        {
            m_Data = fValue;
            m_eType = DataType.DT_FLOAT;
        }

        public DataVariant(double dbValue)
        {
            m_Data = dbValue;
            m_eType = DataType.DT_DOUBLE;
        }

        public DataVariant(string strValue)
        {
            // A null string still sets the string tag, so IsEmpty is false and the string
            // conversion returns null. A null byte[] behaves the same way with the byte[] tag.
            m_Data = strValue;
            m_eType = DataType.DT_STRING;
        }

        public DataVariant(byte[] arrData)
        {
            m_Data = arrData;
            m_eType = DataType.DT_BYTES;
        }

        //清空数据
        public void Clear()
        {
            m_eType = DataType.DT_NONE;
            m_Data = null;
        }

        //是否为空
        public bool IsEmpty()
        {
            // Only the tag is checked, not whether m_Data is null.
            return m_eType == DataType.DT_NONE;
        }

        public bool IsRawBytes()
        {
            return m_eType == DataType.DT_BYTES;
        }

        #region 隐式类型转换
        public static implicit operator byte(DataVariant data)
        {
            // There is no widening or numeric conversion: the tag must match exactly, or a plain
            // System.Exception is thrown. A null variant fails earlier, with a
            // NullReferenceException on data.m_eType.
            if (DataType.DT_BYTE == data.m_eType)
            {
                return (byte)data.m_Data;
            }

            throw new Exception("invalid cast to byte");
        }

        public static implicit operator char(DataVariant data)
        {
            if (DataType.DT_CHAR == data.m_eType)
            {
                return (char)data.m_Data;
            }

            throw new Exception("invalid cast to char");
        }

        public static implicit operator short(DataVariant data)
        {
            if (DataType.DT_SHORT == data.m_eType)
            {
                return (short)data.m_Data;
            }

            throw new Exception("invalid cast to short");
        }

        /// <summary>
        /// The same exact-tag rule applies here. A variant made from a short throws even though a
        /// short value fits in an int.
        /// </summary>
        public static implicit operator int(DataVariant data)
        {
            if (DataType.DT_INT == data.m_eType)
            {
                return (int)data.m_Data;
            }

            throw new Exception("invalid cast to int");
        }

        public static implicit operator float(DataVariant data)
        {
            if (DataType.DT_FLOAT == data.m_eType)
            {
                return (float)data.m_Data;
            }

            throw new Exception("invalid cast to float");
        }

        public static implicit operator double(DataVariant data)
        {
            if (DataType.DT_DOUBLE == data.m_eType)
            {
                return (double)data.m_Data;
            }

            throw new Exception("invalid cast to double");
        }

        public static implicit operator string(DataVariant data)
        {
            if (DataType.DT_STRING == data.m_eType)
            {
                return (string)data.m_Data;
            }

            throw new Exception("invalid cast to string");
        }

        public static implicit operator byte[](DataVariant data)
        {
            if (DataType.DT_BYTES == data.m_eType)
            {
                return (byte[])data.m_Data;
            }

            throw new Exception("invalid cast to byte[]");
        }
        #endregion

        public override string ToString()
        {
            // Float and double use fixed-point format with three decimals, so 1.5f gives "1.500",
            // with the decimal separator taken from the current culture. byte[] and the empty tag
            // fall to the default branch and give an empty string.
            switch (m_eType)
            {
                case DataType.DT_BYTE:
                    return ((byte)m_Data).ToString();
                case DataType.DT_CHAR:
                    return ((char)m_Data).ToString();
                case DataType.DT_SHORT:
                    return ((short)m_Data).ToString();
                case DataType.DT_INT:
                    return ((int)m_Data).ToString();
                case DataType.DT_FLOAT:
                    return ((float)m_Data).ToString("f3");
                case DataType.DT_DOUBLE:
                    return ((double)m_Data).ToString("f3");
                case DataType.DT_STRING:
                    return (string)m_Data;
                default:
                    return "";
            }
        }
    }
}
