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
            // Leading spaces are ignored; null or empty gives false.
            return !string.IsNullOrEmpty(ARuta) && ARuta.Trim().StartsWith("/");
        }

        public static DateTime StrToDateTimeddMMyyyy(string AFecha)
        {
            return DateTime.ParseExact(AFecha.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        //Fecha con el formato "dd/MMM/yy HH:mm" de la cultura actual
        public static DateTime StrToDateTimeddMMMyyHHmm(string AFecha)
        {
            // Month abbreviations follow the current culture, so the same text can fail to parse
            // under another culture.
            return DateTime.ParseExact(AFecha.Trim(), "dd/MMM/yy HH:mm", CultureInfo.CurrentCulture);
        }

        //Total de caracteres de las cadenas ya asignadas en el arreglo
        public static int TamanoArregloCadenas(ref string[] AArreglo)
        {
            int lTamano = 0;
            foreach (string lCadena in AArreglo)
                lTamano += lCadena == null ? 0 : lCadena.Length;
            return lTamano;
        }

        //Quita acentos y caracteres fuera de ASCII (tickets de texto)
        public static string GetTextoSoloAscii(string ATexto)
        {
            if (string.IsNullOrEmpty(ATexto))
                return string.Empty;
            StringBuilder lSb = new StringBuilder();
            // FormD splits an accented letter into the base letter plus a combining mark, which
            // the next check drops: "canción" becomes "cancion".
            foreach (char lCaracter in ATexto.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(lCaracter) == UnicodeCategory.NonSpacingMark)
                    continue;
                // Anything still outside ASCII is replaced, so "€" becomes "?".
                lSb.Append(lCaracter < 128 ? lCaracter : '?');
            }
            return lSb.ToString();
        }
    }
}
