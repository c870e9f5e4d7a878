namespace BrilalinComun
{
    /// <summary>
    /// Formatos de presentación.
    /// </summary>
    public static class TmspFormatos
    {
        //Quita los ceros de relleno del folio: "CC0000012" es "CC12"
        public static string FolioSinJustificar(string AFolio)
        {
            // Null or empty gives an empty string.
            if (string.IsNullOrEmpty(AFolio))
                return string.Empty;
            string lFolio = AFolio.Trim();
            int lInicioNumero = 0;
            // The prefix is everything before the first digit; a folio with no digits comes back
            // trimmed and unchanged.
            while (lInicioNumero < lFolio.Length && !char.IsDigit(lFolio[lInicioNumero]))
                lInicioNumero++;
            string lNumero = lFolio.Substring(lInicioNumero).TrimStart('0');
            // An all-zero number keeps a single "0": "CC000" becomes "CC0".
            return lFolio.Substring(0, lInicioNumero) + (lNumero.Length == 0 && lInicioNumero < lFolio.Length ? "0" : lNumero);
        }
    }
}
