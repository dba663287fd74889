/*
 * Converts loosely typed database cells and screen text into strings, numbers, dates and flags,
 * turning null and DBNull into "", 0, false or DateTime.MinValue instead of throwing. ConvertValue
 * holds these tolerant rules and some of the extension methods delegate to it. ToInt32 and
 * ToDecimal with enmCalcType instead parse strictly in the current culture and throw on bad text.
 */
using Kcms.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Kcms.Class
{
    public enum enmCalcType
    {
        Dec
    }

    /// <summary>
    /// Conversões tolerantes de valores vindos do banco de dados e da tela (cultura atual).
    /// </summary>
    public static class ConvertValue
    {
        public static string ToString(object valor)
        {
            return (valor == null || valor is DBNull) ? "" : Convert.ToString(valor);
        }

        public static decimal ToDecimal(object valor)
        {
            if (valor == null || valor is DBNull)
                return 0;

            if (valor is string texto)
            {
                decimal resultado;
                // Unparseable text gives 0. Under pt-BR, "1.234,56" gives 1234.56, while "R$ 5"
                // gives 0 because NumberStyles.Number does not allow a currency symbol.
                return decimal.TryParse(texto, NumberStyles.Number, CultureInfo.CurrentCulture, out resultado) ? resultado : 0;
            }

            // Non-string values go through Convert.ToDecimal, which throws for types with no
            // numeric meaning, such as a DateTime.
            return Convert.ToDecimal(valor);
        }

        public static int ToInt(object valor)
        {
            // Truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. A value outside the int
            // range throws OverflowException on the cast.
            return (int)decimal.Truncate(ToDecimal(valor));
        }

        public static DateTime ToDateTime(object valor)
        {
            // Blank text counts as no date. Other text is parsed in the current culture and throws
            // if it is invalid.
            if (valor == null || valor is DBNull || (valor is string && string.IsNullOrWhiteSpace((string)valor)))
                return DateTime.MinValue;

            return Convert.ToDateTime(valor);
        }

        public static bool ToBool(object valor)
        {
            string texto = ToString(valor).Trim().ToUpper();
            // Only these four forms are true after trimming and upper-casing. Everything else is
            // false, including "N", "0", "sim", empty text and null.
            return texto == "S" || texto == "1" || texto == "TRUE" || texto == "T";
        }
    }

    public static class ExtensionMethods
    {
        public static string GetValueOrDefault(this string valor)
        {
            return valor ?? "";
        }

        public static int ToInt(this object valor)
        {
            return ConvertValue.ToInt(valor);
        }

        public static int ToInt32(this string valor)
        {
            return int.Parse(valor, NumberStyles.Integer, CultureInfo.CurrentCulture);
        }

        public static int ToInt32OrDefault(this string valor)
        {
            int resultado;
            // Text such as "12a", or null, gives 0, whereas ToInt32 above throws for the same
            // input.
            return int.TryParse(valor, NumberStyles.Integer, CultureInfo.CurrentCulture, out resultado) ? resultado : 0;
        }

        public static decimal ToDecimalOrDefault(this string valor)
        {
            return ConvertValue.ToDecimal(valor);
        }

        public static decimal ToDecimal(this string valor, enmCalcType tipo)
        {
            return decimal.Parse(valor, NumberStyles.Number, CultureInfo.CurrentCulture);
        }

        public static bool ToBool(this string valor)
        {
            return ConvertValue.ToBool(valor);
        }

        public static bool ToBoolean(this string valor)
        {
            return ConvertValue.ToBool(valor);
        }

        /// <summary>
        /// Remove acentos e os caracteres que não são letras, números, espaço ou pontuação simples.
        /// </summary>
        public static string RemoveSpecialChars(this string valor)
        {
            // Accents are removed before filtering, so "Ação 10%" becomes "Acao 10%". Without that
            // step, ç and ã would be deleted and the result would be "Ao 10%". Null input gives
            // "".
            return Regex.Replace(Utils.NormalizeAccentedChars(valor.GetValueOrDefault()), @"[^A-Za-z0-9 .,\-/()%+]", "");
        }

        public static string ToString(this decimal valor, int digitos)
        {
            // Math.Round rounds half to even before the digits are fixed. With 2 digits, 2.345
            // gives 2.34 (shown as "2,34" in pt-BR) and 2.355 gives 2.36.
            return Math.Round(valor, digitos).ToString("F" + digitos, CultureInfo.CurrentCulture);
        }

        public static string Join(this IEnumerable<string> valores, string separador)
        {
            return string.Join(separador, valores);
        }
    }
}
