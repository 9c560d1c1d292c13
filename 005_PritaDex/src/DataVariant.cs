/*
 * Holds one value of a fixed set of primitive, string or byte-array types, together with a tag
 * saying which kind it holds. Each constructor stores the boxed value and sets the matching tag.
 * The implicit conversion operators read the value back only when the tag equals the requested
 * type, and throw otherwise, so a variant built from a byte cannot be read as an int. Clear
 * returns an instance to the tagged-empty state that the parameterless constructor also uses, and
 * ToString formats by tag.
 */
using System;

namespace PritaDex
{
    namespace Utility
    {
        /// <summary>
        /// Tags for the kinds of value a DataVariant can hold; DT_NONE marks an instance holding
        /// nothing.
        /// </summary>
        public enum DataType
        {
            DT_NONE = 0,
            DT_BYTE = 1,
            DT_CHAR = 2,
            DT_SHORT = 3,
            DT_INT = 4,
            DT_FLOAT = 5,
            DT_DOUBLE = 6,
            DT_STRING = 7,
            DT_BYTES = 8,
        }

        public class DataVariant
        {
            /// <summary>
            /// Tag that decides which conversion operator and which ToString branch succeed; each
            /// constructor sets it to match the runtime type it stores in m_Data.
            /// </summary>
            DataType m_eType;
            /// <summary>
            /// Boxed value, or null after Clear; value types are boxed when stored, so the unboxing
            /// casts below need the exact type.
            /// </summary>
            object m_Data;

            public DataVariant()
            {
                Clear();
            }
            public DataVariant(byte byValue)
            {
                this.m_Data = byValue;
                this.m_eType = DataType.DT_BYTE;
            }
            public DataVariant(char cValue)
            {
                this.m_Data = cValue;
                this.m_eType = DataType.DT_CHAR;
            }
            public DataVariant(short sValue)
            {
                this.m_Data = sValue;
                this.m_eType = DataType.DT_SHORT;
            }
            public DataVariant(int nValue)
            {
                this.m_Data = nValue;
                this.m_eType = DataType.DT_INT;
            }
            public DataVariant(float fValue)
            {
                this.m_Data = fValue;
                this.m_eType = DataType.DT_FLOAT;
            }
            public DataVariant(double dbValue)
            {
                this.m_Data = dbValue;
                this.m_eType = DataType.DT_DOUBLE;
            }
            /// <summary>
            /// A null string still gets the DT_STRING tag, so IsEmpty returns false and the string
            /// conversion returns null.
            /// </summary>
            public DataVariant(string strValue)
            {
                this.m_Data = strValue;
                this.m_eType = DataType.DT_STRING;
            }
            public DataVariant(byte[] arrData)
            {
                this.m_Data = arrData;
                this.m_eType = DataType.DT_BYTES;
            }

            /// <summary>
            /// Puts the instance in the same state the parameterless constructor leaves it in.
            /// </summary>
            public void Clear()
            {
                this.m_eType = DataType.DT_NONE;
                this.m_Data = null;
            }
            /// <summary>
            /// Looks only at the tag, not at whether m_Data is null.
            /// </summary>
            public bool IsEmpty()
            {
                return this.m_eType == DataType.DT_NONE;
            }
            public bool IsRawBytes()
            {
                return this.m_eType == DataType.DT_BYTES;
            }

            /// <summary>
            /// Every conversion operator follows this pattern: the tag must equal the target type
            /// or a plain Exception is thrown. There is no widening, so a DT_SHORT value converted
            /// to int throws. Converting a null DataVariant throws NullReferenceException when the
            /// tag is read.
            /// </summary>
            public static implicit operator byte(DataVariant data)
            {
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

            /// <summary>
            /// Formats the stored value by tag; float and double use the fixed-point format with
            /// three decimals in the current culture, so 2.5f gives 2.500 where the decimal
            /// separator is a period.
            /// </summary>
            public override string ToString()
            {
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
                    // DT_NONE and DT_BYTES both land here and give an empty string rather than any
                    // array contents.
                    default:
                        return "";
                }
            }
        }
    }
}
