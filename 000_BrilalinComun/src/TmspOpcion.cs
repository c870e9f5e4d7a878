using System;

namespace BrilalinComun
{
    /// <summary>
    /// Opción con nombre y conversiones de los valores leídos de la base de datos.
    /// </summary>
    public class TmspOpcion
    {
        public static bool OpcStrToBool(string AValor)
        {
            return AValor == "S" || AValor == "1" || string.Equals(AValor, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static int OpcStrToInt(string AValor)
        {
            int lValor;
            return int.TryParse(AValor, out lValor) ? lValor : 0;
        }
    }
}
