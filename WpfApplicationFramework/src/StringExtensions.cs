/*
 * Extends string with a whitespace test that returns true for null, for an empty string, or when
 * Char.IsWhiteSpace holds for every character, including the full-width space in the example
 * above.
 */
using System;

namespace WpfApplicationFramework
{
    public static class StringExtensions
    {
        /// <summary>
        /// 書式文字列 (<see cref="string.Format(string, object[])"/>) に引数を当てはめます。
        /// </summary>
        public static string AsFormat(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// 文字列が null または空白で構成されているかどうかを示す値を返します。
        /// 例：　
        /// string str1 = null;
        /// String.Empty;
        /// " ";
        /// "　";
        /// は、true を返します
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string s)
        {
            // O valor é nulo ou vazio.
            if (String.IsNullOrEmpty(s))
            {
                return true;
            }

            // O valor é composto apenas por espaços em branco.
            foreach (char c in s.ToCharArray())
            {
                // Stops at the first character that is not whitespace, so "  a" returns false
                // after three checks.
                if (!Char.IsWhiteSpace(c))
                {
                    return false;
                }
            }

            // Reached only when every character was whitespace.
            return true;
        }
    }
}
