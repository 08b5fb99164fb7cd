/*
 * Parses a JSON string into plain .NET objects by recursive descent, with every reader sharing one
 * cursor index passed by ref. Parse starts ReadValue at position 0. ReadValue skips whitespace and
 * branches on the next character to the object, array, string, literal or number reader. Each
 * reader leaves the cursor just past what it consumed, so the caller resumes right after it.
 * Objects become case-insensitive dictionaries, arrays become object lists, numbers become
 * doubles, and literals become bool or null. Structural errors raise FormatException with the
 * cursor position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MIVELIA.Updater
{
    /// <summary>
    /// Doc JSON toi thieu, khong dung JavaScriptSerializer.
    /// Object → Dictionary(kieu value either Dictionary, List hoac string),
    /// number → double, true/false → bool, null → null.
    /// </summary>
    internal static class MiniJson
    {
        public static object Parse(string json)
        {
            int i = 0;
            var v = ReadValue(json, ref i);
            SkipWs(json, ref i);
            // Non-whitespace left after the first complete value is rejected; for "{} x" the
            // object ends at 2, whitespace is skipped to 3, and the error reports position 3.
            if (i < json.Length) throw new FormatException("JSON thừa ký tự ở vị trí " + i);
            return v;
        }

        private static object ReadValue(string s, ref int i)
        {
            SkipWs(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON kết thúc đột ngột");
            var c = s[i];
            if (c == '{') return ReadObject(s, ref i);
            if (c == '[') return ReadArray(s, ref i);
            if (c == '"') return ReadString(s, ref i);
            // The literals must match exactly, case included. Any other character falls through to
            // ReadNumber, which reports it as invalid.
            if (Match(s, ref i, "true")) return true;
            if (Match(s, ref i, "false")) return false;
            if (Match(s, ref i, "null")) return null;
            return ReadNumber(s, ref i);
        }

        private static Dictionary<string, object> ReadObject(string s, ref int i)
        {
            // Because the keys ignore case, "AppCode" and "appcode" land on the same entry, and
            // the later one overwrites the earlier at the assignment below.
            var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase); // key JSON ko phan biet hoa thuong
            i++; SkipWs(s, ref i);
            // An empty object is handled before the loop, because the loop expects a quoted key
            // straight away.
            if (i < s.Length && s[i] == '}') { i++; return d; }
            while (true)
            {
                SkipWs(s, ref i);
                var key = ReadString(s, ref i);
                SkipWs(s, ref i); Expect(s, ref i, ':');
                d[key] = ReadValue(s, ref i);
                SkipWs(s, ref i);
                // A comma means another key follows; anything else ends the loop and must then be
                // the closing brace.
                if (i < s.Length && s[i] == ',') { i++; continue; }
                break;
            }
            Expect(s, ref i, '}');
            return d;
        }

        private static List<object> ReadArray(string s, ref int i)
        {
            var list = new List<object>();
            i++; SkipWs(s, ref i);
            if (i < s.Length && s[i] == ']') { i++; return list; }
            while (true)
            {
                list.Add(ReadValue(s, ref i));
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == ',') { i++; continue; }
                break;
            }
            Expect(s, ref i, ']');
            return list;
        }

        /// <summary>
        /// The cursor must sit on the opening quote, and it ends just past the closing quote.
        /// </summary>
        private static string ReadString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var sb = new StringBuilder();
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c == '\\')
                {
                    if (i >= s.Length) break;
                    char e = s[i++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            i += 4;
                            break;
                        // Any other escaped character is kept as itself, which covers \" \\ and
                        // \/.
                        default: sb.Append(e); break; // \" \\ \/
                    }
                }
                else sb.Append(c);
            }
            // Reached when the input ends before a closing quote, including a string that ends in
            // a lone backslash.
            throw new FormatException("Chuỗi JSON chưa đóng");
        }

        private static double ReadNumber(string s, ref int i)
        {
            int st = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            if (st == i) throw new FormatException("Ký tự JSON không hợp lệ ở vị trí " + i);
            return double.Parse(s.Substring(st, i - st), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static bool Match(string s, ref int i, string word)
        {
            // On a mismatch the cursor stays put, so ReadValue can try the next alternative.
            if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
            i += word.Length;
            return true;
        }

        private static void Expect(string s, ref int i, char c)
        {
            // Consumes exactly one required character, or fails with the position where it was
            // expected.
            if (i >= s.Length || s[i] != c) throw new FormatException("JSON thiếu '" + c + "' ở vị trí " + i);
            i++;
        }

        private static void SkipWs(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }
    }
}
