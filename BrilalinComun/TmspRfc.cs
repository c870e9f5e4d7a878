namespace BrilalinComun
{
    /// <summary>
    /// RFC a partir de un RFC o una CURP: una CURP (18 caracteres) da las 10 primeras posiciones.
    /// </summary>
    public class TmspRfc
    {
        public string Rfc { get; set; }

        public TmspRfc(string ARfcCurp)
        {
            // Null becomes empty. Dashes and spaces are removed before the length test, so a CURP
            // written with separators still counts as 18 characters.
            string lValor = (ARfcCurp ?? string.Empty).Trim().ToUpper().Replace("-", "").Replace(" ", "");
            Rfc = lValor.Length == 18 ? lValor.Substring(0, 10) : lValor;
        }
    }
}
