using System;
using System.Globalization;
using System.Text;

namespace BrilalinComun
{
    /// <summary>
    /// Ayudantes de cadenas.
    /// </summary>
    public static class TmspStrings
    {
        //Una ruta que empieza con "/" es de un servidor Unix
        public static bool EsRutaUnix(string ARuta)
        {
            return !string.IsNullOrEmpty(ARuta) && ARuta.Trim().StartsWith("/");
        }

        public static DateTime StrToDateTimeddMMyyyy(string AFecha)
        {
            return DateTime.ParseExact(AFecha.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        //Quita acentos y caracteres fuera de ASCII (tickets de texto)
        public static string GetTextoSoloAscii(string ATexto)
        {
            if (string.IsNullOrEmpty(ATexto))
                return string.Empty;
            StringBuilder lSb = new StringBuilder();
            foreach (char lCaracter in ATexto.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(lCaracter) == UnicodeCategory.NonSpacingMark)
                    continue;
                lSb.Append(lCaracter < 128 ? lCaracter : '?');
            }
            return lSb.ToString();
        }
    }
}
