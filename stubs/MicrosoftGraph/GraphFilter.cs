// Stand-in for the Microsoft Graph v4 client (Microsoft.Graph 4.x): the OData $filter forms the code builds,
// startswith(property, 'value') terms joined by "or" (case-insensitive, '' inside a value is a quote).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Graph
{
    internal static class GraphFilter
    {
        /// <summary>
        /// Only startswith terms joined by or are parsed. Any other filter, such as an eq
        /// comparison or an and, throws NotSupportedException here, whereas the Graph service
        /// accepts those operators.
        /// </summary>
        public static List<KeyValuePair<string, string>> Parse(string filter)
        {
            List<KeyValuePair<string, string>> terms = new List<KeyValuePair<string, string>>();
            int pos = 0;
            while (true)
            {
                string function = ReadWord(filter, ref pos);
                if (!function.Equals("startswith", StringComparison.OrdinalIgnoreCase))
                {
                    throw new NotSupportedException("Unsupported filter: " + filter);
                }
                Expect(filter, ref pos, '(');
                string property = ReadWord(filter, ref pos);
                Expect(filter, ref pos, ',');
                string value = ReadString(filter, ref pos);
                Expect(filter, ref pos, ')');
                terms.Add(new KeyValuePair<string, string>(property, value));
                SkipSpaces(filter, ref pos);
                if (pos == filter.Length)
                {
                    return terms;
                }
                if (!ReadWord(filter, ref pos).Equals("or", StringComparison.OrdinalIgnoreCase))
                {
                    throw new NotSupportedException("Unsupported filter: " + filter);
                }
            }
        }

        public static bool Matches(object item, List<KeyValuePair<string, string>> terms)
        {
            foreach (KeyValuePair<string, string> term in terms)
            {
                // An unknown property throws NotSupportedException here, whereas the Graph service
                // answers such a filter with an error response, which the real client raises as a
                // ServiceException.
                PropertyInfo property = item.GetType().GetProperty(term.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null)
                {
                    throw new NotSupportedException("Unknown property in filter: " + term.Key);
                }
                string actual = property.GetValue(item) as string;
                if (actual != null && actual.StartsWith(term.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static void SkipSpaces(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        private static string ReadWord(string text, ref int pos)
        {
            SkipSpaces(text, ref pos);
            int start = pos;
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
            {
                pos++;
            }
            if (pos == start)
            {
                throw new NotSupportedException("Unsupported filter: " + text);
            }
            return text.Substring(start, pos - start);
        }

        private static void Expect(string text, ref int pos, char expected)
        {
            SkipSpaces(text, ref pos);
            if (pos == text.Length || text[pos] != expected)
            {
                throw new NotSupportedException("Unsupported filter: " + text);
            }
            pos++;
        }

        private static string ReadString(string text, ref int pos)
        {
            Expect(text, ref pos, '\'');
            System.Text.StringBuilder value = new System.Text.StringBuilder();
            while (true)
            {
                if (pos == text.Length)
                {
                    throw new NotSupportedException("Unterminated string in filter: " + text);
                }
                if (text[pos] == '\'')
                {
                    if (pos + 1 < text.Length && text[pos + 1] == '\'')
                    {
                        value.Append('\'');
                        pos += 2;
                        continue;
                    }
                    pos++;
                    return value.ToString();
                }
                value.Append(text[pos]);
                pos++;
            }
        }
    }
}
