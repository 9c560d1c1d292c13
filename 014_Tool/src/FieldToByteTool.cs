/*
 * Packs strings into one byte array as length-prefixed UTF-8 records and unpacks them again. Each
 * record is a four-byte BitConverter length in machine byte order followed by that many bytes.
 */
using System.Collections.Generic;
using System.Text;

namespace Tool
{
    public class FieldToByteTool
    {
        public static byte[] Serialize(params string[] fields)
        {
            if (fields == null)
                return null;
            List<byte> byteList = new List<byte>();

            foreach (var item in fields)
            {
                // Null entries are skipped, not written, so they vanish on a round trip: ["a",
                // null, "bc"] becomes 4+1+4+2 = 11 bytes and deserializes to ["a", "bc"].
                if (item != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(item);
                    int length = data.Length;
                    byteList.AddRange(System.BitConverter.GetBytes(length));
                    byteList.AddRange(data);
                }
            }
            return byteList.ToArray();
        }

        public static string[] DeSerialize(byte[] data)
        {
            if (data == null)
                return null;

            List<string> fieldList = new List<string>();
            int copyIndex = 0;
            while (copyIndex + 4 <= data.Length)
            {
                //长度赋值
                int curLength = System.BitConverter.ToInt32(data, copyIndex);
                copyIndex += 4;
                // A negative length, or one longer than the bytes left, stops parsing; a truncated
                // tail is dropped and the fields read so far are returned.
                if (curLength < 0 || curLength > data.Length - copyIndex)
                    break;
                fieldList.Add(Encoding.UTF8.GetString(data, copyIndex, curLength));
                copyIndex += curLength;
            }

            return fieldList.ToArray();
        }
    }
}
