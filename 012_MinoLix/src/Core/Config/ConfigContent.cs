/*
 * Holds one configuration section as text. Scalar values live in one string-keyed map and list
 * values live as string arrays in a second map, so the same key can exist in both without
 * clashing. Typed setters turn ints, floats, vectors, quaternions and colors into strings, and
 * typed getters parse them back, returning false and a default when the key is missing or the text
 * does not parse. Vector, quaternion and float color values are written and read as
 * comma-separated components in the invariant culture, while numeric scalars go through the
 * current culture. INIConfig reads and writes both maps directly when loading and saving.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Core.IO;
using System;
using System.Globalization;

namespace MinoLix.Core.Config
{
    public class ConfigContent
    {
        /// <summary>
        /// Scalar values by key. It is internal so INIConfig.Save can enumerate it. A stored null
        /// value reads back as null, and every typed getter then reports the key as missing.
        /// </summary>
        internal Dictionary<string, string> pairs { get; } = new Dictionary<string, string>();
        /// <summary>
        /// List values by key, kept apart from pairs, so the indexer and Remove never touch them.
        /// Each array holds one already formatted string per element, in the order it was set or
        /// read from '+' lines.
        /// </summary>
        internal Dictionary<string, string[]> arrayPairs { get; } = new Dictionary<string, string[]>();

        #region StringFormat

        /// <summary>
        /// Produces "x,y": (1.5, -2) gives "1.5,-2". The format applies to each component, so "F2"
        /// gives "1.50,-2.00".
        /// </summary>
        string ToString(Vector2 value, string format = null)
        {
            // Components are written and parsed with the invariant culture, so the decimal
            // separator never collides with the ',' between components.
            return $"{value.x.ToString(format, CultureInfo.InvariantCulture)},{value.y.ToString(format, CultureInfo.InvariantCulture)}";
        }

        bool TryParse(string value, out Vector2 result)
        {
            // Starts from zero, so a null or empty value yields (0,0) alongside false.
            result = Vector2.zero;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            // Splitting on ',' must give exactly two parts, so "1,2,3" or "1" fails.
            string[] temp = value.Split(',');
            if (temp == null || temp.Length != 2)
            {
                return false;
            }
            // NumberStyles.Float accepts surrounding spaces, a sign, a decimal point and an
            // exponent, so "1.5, -2e1" parses to (1.5, -20). If x parses but y does not, x keeps
            // its value while y is zero, so callers go by the return value.
            if (!float.TryParse(temp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x) || !float.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same layout as the Vector2 form with a third component: (1,2,3) gives "1,2,3".
        /// </summary>
        string ToString(Vector3 value, string format = null)
        {
            return $"{value.x.ToString(format, CultureInfo.InvariantCulture)},{value.y.ToString(format, CultureInfo.InvariantCulture)},{value.z.ToString(format, CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// Mirrors the Vector2 parser but needs exactly three comma-separated parts.
        /// </summary>
        bool TryParse(string value, out Vector3 result)
        {
            result = Vector3.zero;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string[] temp = value.Split(',');
            if (temp == null || temp.Length != 3)
            {
                return false;
            }
            if (!float.TryParse(temp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x) ||
                !float.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y) ||
                !float.TryParse(temp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.z))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the raw x,y,z,w quaternion components in that order, not Euler angles.
        /// </summary>
        string ToString(Quaternion value, string format = null)
        {
            return $"{value.x.ToString(format, CultureInfo.InvariantCulture)},{value.y.ToString(format, CultureInfo.InvariantCulture)},{value.z.ToString(format, CultureInfo.InvariantCulture)},{value.w.ToString(format, CultureInfo.InvariantCulture)}";
        }

        bool TryParse(string value, out Quaternion result)
        {
            // Defaults to identity, so a null or empty value leaves the identity rotation. Parsed
            // components are stored exactly as read, with no normalisation.
            result = Quaternion.identity;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string[] temp = value.Split(',');
            if (temp == null || temp.Length != 4)
            {
                return false;
            }
            if (!float.TryParse(temp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x) ||
                !float.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y) ||
                !float.TryParse(temp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.z) ||
                !float.TryParse(temp[3], NumberStyles.Float, CultureInfo.InvariantCulture, out result.w))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the four bytes r,g,b,a as integers, so opaque red is "255,0,0,255". byte.ToString
        /// receives the format without a culture argument.
        /// </summary>
        string ToString(Color32 value, string format = null)
        {
            return $"{value.r.ToString(format)},{value.g.ToString(format)},{value.b.ToString(format)},{value.a.ToString(format)}";
        }

        bool TryParse(string value, out Color32 result)
        {
            // Color.black converts to Color32 (0,0,0,255), so an empty value leaves opaque black.
            result = Color.black;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string[] temp = value.Split(',');
            if (temp == null || temp.Length != 4)
            {
                return false;
            }
            // Each part must be a whole number from 0 to 255, so "256" or "0.5" fails the byte
            // parse.
            if (!byte.TryParse(temp[0], out result.r) ||
                !byte.TryParse(temp[1], out result.g) ||
                !byte.TryParse(temp[2], out result.b) ||
                !byte.TryParse(temp[3], out result.a))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Float channels are written unclamped in the invariant culture: (1, 0.5, 0, 1) gives
        /// "1,0.5,0,1".
        /// </summary>
        string ToString(Color value, string format = null)
        {
            return $"{value.r.ToString(format, CultureInfo.InvariantCulture)},{value.g.ToString(format, CultureInfo.InvariantCulture)},{value.b.ToString(format, CultureInfo.InvariantCulture)},{value.a.ToString(format, CultureInfo.InvariantCulture)}";
        }

        bool TryParse(string value, out Color result)
        {
            // Four parts are required, and channels outside 0..1 are kept as parsed.
            result = Color.black;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string[] temp = value.Split(',');
            if (temp == null || temp.Length != 4)
            {
                return false;
            }
            if (!float.TryParse(temp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.r) ||
                !float.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.g) ||
                !float.TryParse(temp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.b) ||
                !float.TryParse(temp[3], NumberStyles.Float, CultureInfo.InvariantCulture, out result.a))
            {
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Reads and writes scalar entries only; arrayPairs is never consulted.
        /// </summary>
        public string this[string key]
        {
            get
            {
                // A null or empty key reads as null instead of throwing, and so does a key that is
                // absent.
                if (string.IsNullOrEmpty(key))
                {
                    return null;
                }
                string value = null;
                pairs.TryGetValue(key, out value);
                return value;
            }
            set
            {
                // Overwrites any existing value; Dictionary throws ArgumentNullException for a
                // null key.
                pairs[key] = value;
            }
        }

        #region SetFunc

        /// <summary>
        /// Formats with a null provider, so numeric types use the current culture, which GetInt and
        /// GetFloat also parse with. SetValue("hp", 100) stores "100".
        /// </summary>
        public void SetValue<T>(string key, T value, string format = null)
        where T : IFormattable
        {
            this[key] = value.ToString(format, null);
        }

        public void SetValue(string key, Vector2 value, string format = null)
        {
            this[key] = ToString(value, format);
        }

        public void SetValue(string key, Vector3 value, string format = null)
        {
            this[key] = ToString(value, format);
        }

        public void SetValue(string key, Quaternion value, string format = null)
        {
            this[key] = ToString(value, format);
        }

        /// <summary>
        /// Takes no format, so the bytes are written as plain integers.
        /// </summary>
        public void SetValue(string key, Color32 value)
        {
            this[key] = ToString(value, null);
        }

        public void SetValue(string key, Color value, string format = null)
        {
            this[key] = ToString(value, format);
        }

        #endregion

        #region GetFunc

        /// <summary>
        /// Returns false with result 0 when the key is missing, empty or not an integer: "12.5"
        /// fails, while "42" gives 42.
        /// </summary>
        public bool GetInt(string key, out int result)
        {
            result = 0;
            string temp = this[key];
            if (string.IsNullOrEmpty(temp) || !int.TryParse(temp, out result))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses with the current culture and default number styles, unlike the invariant-culture
        /// vector parsers.
        /// </summary>
        public bool GetFloat(string key, out float result)
        {
            result = 0;
            string temp = this[key];
            if (string.IsNullOrEmpty(temp) || !float.TryParse(temp, out result))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every typed getter follows one pattern: fetch the scalar text through the indexer,
        /// reject null or empty, then defer to the matching TryParse. After a parse failure the out
        /// value may still hold components parsed before the failing one.
        /// </summary>
        public bool GetVector2(string key, out Vector2 result)
        {
            result = Vector2.zero;
            string temp = this[key];
            if (string.IsNullOrEmpty(temp) || !TryParse(temp, out result))
            {
                return false;
            }
            return true;
        }

        public bool GetVector3(string key, out Vector3 result)
        {
            result = Vector3.zero;
            string temp = this[key];
            if (string.IsNullOrEmpty(temp) || !TryParse(temp, out result))
            {
                return false;
            }
            return true;
        }

        public bool GetRotation(string key, out Quaternion result)
        {
            result = Quaternion.identity;
            string temp = this[key];
            if (string.IsNullOrEmpty(temp) || !TryParse(temp, out result))
            {
                return false;
            }
            return true;
        }

        public bool GetColor32(string key, out Color32 result)
        {
            // Starts transparent black. A missing key keeps that value, but a present value that
            // fails to parse starts from the parser's opaque black.
            result = new Color32(0, 0, 0, 0);
            string temp = this[key];
            if (string.IsNullOrEmpty(temp) || !TryParse(temp, out result))
            {
                return false;
            }
            return true;
        }

        public bool GetColor(string key, out Color result)
        {
            result = new Color(0, 0, 0, 0);
            string temp = this[key];
            if (string.IsNullOrEmpty(temp) || !TryParse(temp, out result))
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Array

        /// <summary>
        /// Stores the caller's array itself, so later edits to that array show up in this content.
        /// A null or empty key or a null array is ignored silently, leaving any existing entry in
        /// place. INIConfig commits '+' lines through this overload.
        /// </summary>
        public void SetValue(string key, string[] value)
        {
            if (string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }
            arrayPairs[key] = value;
        }

        /// <summary>
        /// Converts each element with ToString(format, null) into a new array. An empty input
        /// stores an entry that later reads back as true with zero elements.
        /// </summary>
        public void SetValue<T>(string key, T[] value, string format = null)
        where T : IFormattable
        {
            if (string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }
            string[] temp = new string[value.Length];
            for (int i = 0; i < value.Length; ++i)
            {
                temp[i] = value[i].ToString(format, null);
            }
            arrayPairs[key] = temp;
        }

        /// <summary>
        /// Each element becomes one "x,y" string, so two points store {"1,2", "3,4"}.
        /// </summary>
        public void SetValue(string key, Vector2[] value, string format = null)
        {
            if (string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }
            string[] temp = new string[value.Length];
            for (int i = 0; i < value.Length; ++i)
            {
                temp[i] = ToString(value[i], format);
            }
            arrayPairs[key] = temp;
        }

        public void SetValue(string key, Vector3[] value, string format = null)
        {
            if (string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }
            string[] temp = new string[value.Length];
            for (int i = 0; i < value.Length; ++i)
            {
                temp[i] = ToString(value[i], format);
            }
            arrayPairs[key] = temp;
        }

        public void SetValue(string key, Quaternion[] value, string format = null)
        {
            if (string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }
            string[] temp = new string[value.Length];
            for (int i = 0; i < value.Length; ++i)
            {
                temp[i] = ToString(value[i], format);
            }
            arrayPairs[key] = temp;
        }

        /// <summary>
        /// The format is applied to every byte of every color.
        /// </summary>
        public void SetValue(string key, Color32[] value, string format = null)
        {
            if (string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }
            string[] temp = new string[value.Length];
            for (int i = 0; i < value.Length; ++i)
            {
                temp[i] = ToString(value[i], format);
            }
            arrayPairs[key] = temp;
        }

        public void SetValue(string key, Color[] value, string format = null)
        {
            if (string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }
            string[] temp = new string[value.Length];
            for (int i = 0; i < value.Length; ++i)
            {
                temp[i] = ToString(value[i], format);
            }
            arrayPairs[key] = temp;
        }

        /// <summary>
        /// A missing key gives an empty array and false. Elements parse in order, and the first
        /// failure returns false at once, leaving result with the elements parsed so far and zeros
        /// after them.
        /// </summary>
        public bool GetIntArray(string key, out int[] result)
        {
            string[] temps;
            if (arrayPairs.TryGetValue(key, out temps))
            {
                result = new int[temps.Length];
                for (int i = 0; i < temps.Length; ++i)
                {
                    if (!int.TryParse(temps[i], out result[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            result = new int[0];
            return false;
        }

        /// <summary>
        /// Parses each element as a current-culture float, with the same early exit as GetIntArray.
        /// </summary>
        public bool GetFloatArray(string key, out float[] result)
        {
            string[] temps;
            if (arrayPairs.TryGetValue(key, out temps))
            {
                result = new float[temps.Length];
                for (int i = 0; i < temps.Length; ++i)
                {
                    if (!float.TryParse(temps[i], out result[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            result = new float[0];
            return false;
        }

        /// <summary>
        /// Each element must be a complete "x,y" string; the first malformed one stops the loop
        /// with false.
        /// </summary>
        public bool GetVector2Array(string key, out Vector2[] result)
        {
            string[] temps;
            if (arrayPairs.TryGetValue(key, out temps))
            {
                result = new Vector2[temps.Length];
                for (int i = 0; i < temps.Length; ++i)
                {
                    if (!TryParse(temps[i], out result[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            result = new Vector2[0];
            return false;
        }

        /// <summary>
        /// Declared without an access modifier, so it is private to this class. It behaves like
        /// GetVector2Array but with three components per element.
        /// </summary>
        bool GetVector3Array(string key, out Vector3[] result)
        {
            string[] temps;
            if (arrayPairs.TryGetValue(key, out temps))
            {
                result = new Vector3[temps.Length];
                for (int i = 0; i < temps.Length; ++i)
                {
                    if (!TryParse(temps[i], out result[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            result = new Vector3[0];
            return false;
        }

        bool GetRotationArray(string key, out Quaternion[] result)
        {
            string[] temps;
            if (arrayPairs.TryGetValue(key, out temps))
            {
                result = new Quaternion[temps.Length];
                for (int i = 0; i < temps.Length; ++i)
                {
                    if (!TryParse(temps[i], out result[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            result = new Quaternion[0];
            return false;
        }

        bool GetColor32Array(string key, out Color32[] result)
        {
            string[] temps;
            if (arrayPairs.TryGetValue(key, out temps))
            {
                result = new Color32[temps.Length];
                for (int i = 0; i < temps.Length; ++i)
                {
                    if (!TryParse(temps[i], out result[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            result = new Color32[0];
            return false;
        }

        bool GetColorArray(string key, out Color[] result)
        {
            string[] temps;
            if (arrayPairs.TryGetValue(key, out temps))
            {
                result = new Color[temps.Length];
                for (int i = 0; i < temps.Length; ++i)
                {
                    if (!TryParse(temps[i], out result[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            result = new Color[0];
            return false;
        }

        #endregion

        /// <summary>
        /// Removes only the scalar entry; an array under the same key stays until RemoveArray.
        /// Missing keys are ignored.
        /// </summary>
        public void Remove(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            pairs.Remove(key);
        }

        public void RemoveArray(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            arrayPairs.Remove(key);
        }

        /// <summary>
        /// Replaces this content with a copy of content. Both maps are cleared first, then every
        /// scalar is copied and every array is rebuilt element by element into a new array, so
        /// later array edits on either side stay separate. A null content throws only after this
        /// content has been cleared.
        /// </summary>
        public void Copy(ConfigContent content)
        {
            pairs.Clear();
            arrayPairs.Clear();
            foreach (KeyValuePair<string, string> pair in content.pairs)
            {
                pairs[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, string[]> pair in content.arrayPairs)
            {
                arrayPairs[pair.Key] = new string[pair.Value.Length];
                for (int i = 0; i < pair.Value.Length; ++i)
                {
                    arrayPairs[pair.Key][i] = pair.Value[i];
                }
            }
        }
    }
}
