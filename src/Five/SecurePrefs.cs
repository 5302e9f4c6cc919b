/*
 * Keeps typed values in a static in-memory dictionary. The Set, Get and Add methods change only
 * that dictionary; persistence happens only through the byte arrays that Serialize returns and
 * Deserialize takes, which the caller must store. Init must run before either of those, because
 * both set the AES key it derives, and a null key throws. A getter returns the default both for a
 * missing key and for a key that holds another type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Five
{
    /// <summary>
    /// Typed key/value save store. The whole store is serialized to bytes encrypted with AES under
    /// a key derived from the one given to Init; a missing key reads false, 0 or "".
    /// </summary>
    public static class SecurePrefs
    {
        private const string Magic = "SecurePrefs1";

        private static Dictionary<string, object> values = new Dictionary<string, object>();
        private static byte[] aesKey;

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Derives the cipher key from both strings; serializeKey may be null.
        /// </summary>
        public static void Init(string key, string serializeKey)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 gives 32 bytes, so the AES key is 256 bits. Null parts count as empty,
                // and the newline between the parts makes ("ab","c") and ("a","bc") hash
                // differently.
                aesKey = sha.ComputeHash(Encoding.UTF8.GetBytes((key ?? string.Empty) + "\n" + (serializeKey ?? string.Empty)));
            }
            IsInitialized = true;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void Clear()
        {
            // Empties only the memory copy; stored bytes change only when the caller serializes
            // again.
            values.Clear();
        }

        public static bool GetBool(string key)
        {
            object value;
            // A key set through SetInt reads false here rather than throwing, and the same type
            // test applies in every getter.
            return values.TryGetValue(key, out value) && value is bool && (bool)value;
        }

        public static void SetBool(string key, bool value)
        {
            values[key] = value;
        }

        public static int GetInt(string key)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static int AddInt(string key, int delta)
        {
            // A missing key starts from 0, so AddInt("x", 3) on a new key stores 3. A key holding
            // a long or another type also restarts from 0 and is overwritten as an int. In the
            // default unchecked context, int.MaxValue + 1 wraps to int.MinValue.
            int total = GetInt(key) + delta;
            values[key] = total;
            return total;
        }

        public static long GetLong(string key)
        {
            object value;
            return values.TryGetValue(key, out value) && value is long ? (long)value : 0L;
        }

        public static void SetLong(string key, long value)
        {
            values[key] = value;
        }

        public static long AddLong(string key, long delta)
        {
            long total = GetLong(key) + delta;
            values[key] = total;
            return total;
        }

        public static float GetFloat(string key)
        {
            object value;
            return values.TryGetValue(key, out value) && value is float ? (float)value : 0f;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static string GetString(string key)
        {
            object value;
            return values.TryGetValue(key, out value) && value is string ? (string)value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            // Null is stored as "", so GetString never returns null.
            values[key] = value ?? string.Empty;
        }

        /// <summary>
        /// The whole store as encrypted bytes: a random IV followed by the AES-CBC cipher text of
        /// a tagged line list.
        /// </summary>
        public static byte[] Serialize()
        {
            StringBuilder text = new StringBuilder();
            // This header line is checked by Deserialize after decryption to notice bytes
            // decrypted under another key.
            text.Append(Magic).Append('\n');
            foreach (KeyValuePair<string, object> pair in values)
            {
                // Each entry becomes one line of a type tag, the escaped key and the escaped
                // invariant-culture value, separated by tabs. For example, key a<tab>b holding int
                // 7 becomes the line i, tab, a\tb, tab, 7. Bools are written as True or False.
                text.Append(Tag(pair.Value)).Append('\t')
                    .Append(Escape(pair.Key)).Append('\t')
                    .Append(Escape(Convert.ToString(pair.Value, CultureInfo.InvariantCulture))).Append('\n');
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey;
                // A fresh random IV is used on each call, so the same contents give different
                // bytes every time.
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    // The IV is written unencrypted ahead of the cipher text; Deserialize reads it
                    // back as the first 16 bytes, which is the AES block size.
                    output.Write(aes.IV, 0, aes.IV.Length);
                    byte[] plain = Encoding.UTF8.GetBytes(text.ToString());
                    byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                    output.Write(cipher, 0, cipher.Length);
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Replaces the store with the one in the bytes. Data written under another key or
        /// damaged data throws and leaves the store as it was.
        /// </summary>
        public static void Deserialize(byte[] data)
        {
            string text;
            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey;
                byte[] iv = new byte[16];
                // Input shorter than 16 bytes makes Array.Copy throw before anything is decrypted.
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                // Under a wrong key the default PKCS7 padding check usually throws a
                // CryptographicException here. When the padding happens to pass, the header
                // comparison below rejects the text.
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                text = Encoding.UTF8.GetString(plain);
            }

            string[] lines = text.Split('\n');
            if (lines[0] != Magic)
            {
                throw new InvalidDataException("SecurePrefs: data was not written with this key.");
            }

            Dictionary<string, object> loaded = new Dictionary<string, object>();
            for (int i = 1; i < lines.Length; i++)
            {
                // Skips the empty piece that Split yields after the final newline.
                if (lines[i].Length == 0) { continue; }

                // Escaping guarantees that neither the key nor the value holds a raw tab, so a
                // line written by Serialize splits into exactly three parts.
                string[] parts = lines[i].Split('\t');
                string key = Unescape(parts[1]);
                string value = Unescape(parts[2]);
                switch (parts[0])
                {
                    // bool.Parse accepts the True and False strings that Convert.ToString wrote.
                    case "b": loaded[key] = bool.Parse(value); break;
                    case "i": loaded[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "l": loaded[key] = long.Parse(value, CultureInfo.InvariantCulture); break;
                    case "f": loaded[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case "s": loaded[key] = value; break;
                    default: throw new InvalidDataException("SecurePrefs: unknown value type " + parts[0]);
                }
            }

            values = loaded;
        }

        /// <summary>
        /// Anything that is not a bool, int, long or float is tagged as a string; only the Set
        /// methods add values, so only strings reach that case.
        /// </summary>
        private static string Tag(object value)
        {
            if (value is bool) { return "b"; }
            if (value is int) { return "i"; }
            if (value is long) { return "l"; }
            if (value is float) { return "f"; }
            return "s";
        }

        private static string Escape(string s)
        {
            // Backslashes are doubled first; doing it after the other replacements would double
            // the backslash of each \t or \n just added.
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        }

        private static string Unescape(string s)
        {
            StringBuilder result = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                // A trailing lone backslash is kept as is, and any other escaped character is
                // copied literally. For example, backslash, backslash, t decodes to backslash, t,
                // which undoes Escape.
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    result.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]);
                }
                else
                {
                    result.Append(s[i]);
                }
            }
            return result.ToString();
        }
    }
}
