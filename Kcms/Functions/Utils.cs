using System.Globalization;
using System.Linq;
using System.Text;

namespace Kcms.Functions
{
    public static class Utils
    {
        /// <summary>
        /// Troca as letras acentuadas pelas letras sem acento (ex.: "Pão" vira "Pao").
        /// </summary>
        public static string NormalizeAccentedChars(string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto ?? "";

            return new string(texto.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .ToArray()).Normalize(NormalizationForm.FormC);
        }
    }
}
