using System;
using System.Globalization;

namespace BrilalinComun
{
    /// <summary>
    /// Opción con llave y nombre (preferencias de la empresa, opciones del usuario) y conversiones
    /// de los valores leídos de la base de datos. Una opción que no está guardada tiene valor nulo.
    /// </summary>
    [Serializable]
    public class TmspOpcion
    {
        public string Llave { get; set; }
        public string Nombre { get; set; }
        public string ValorString { get; set; }
        public string ValorBlobString { get; set; }
        public bool GuardarEnRegistry { get; set; }

        public TmspOpcion(string ALlave, string ANombre)
        {
            Llave = ALlave;
            Nombre = ANombre;
        }

        public static bool OpcStrToBool(string AValor)
        {
            // Only "S", "1" or "true" in any case is true; null, "s" and anything else are false.
            return AValor == "S" || AValor == "1" || string.Equals(AValor, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static int OpcStrToInt(string AValor)
        {
            int lValor;
            // Null or non-numeric text gives 0.
            return int.TryParse(AValor, out lValor) ? lValor : 0;
        }

        public static decimal OpcStrToDecimal(string AValor)
        {
            decimal lValor;
            // The invariant culture is tried only when the current culture cannot parse the text;
            // 0 if neither can.
            if (decimal.TryParse(AValor, NumberStyles.Number, CultureInfo.CurrentCulture, out lValor))
                return lValor;
            return decimal.TryParse(AValor, NumberStyles.Number, CultureInfo.InvariantCulture, out lValor) ? lValor : 0;
        }

        //Acepta "yyyyMMdd HH:mm:ss" y los formatos de la cultura actual; vacío es DateTime.MinValue
        public static DateTime OpcStrToDateTime(string AValor)
        {
            DateTime lValor;
            // The fixed format is tried first, then the current culture; null or unparsable text
            // gives DateTime.MinValue.
            if (DateTime.TryParseExact(AValor, "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out lValor))
                return lValor;
            return DateTime.TryParse(AValor, CultureInfo.CurrentCulture, DateTimeStyles.None, out lValor) ? lValor : DateTime.MinValue;
        }
    }
}
