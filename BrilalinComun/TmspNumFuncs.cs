using System;

namespace BrilalinComun
{
    /// <summary>
    /// Funciones numéricas.
    /// </summary>
    public static class TmspNumFuncs
    {
        //Redondea a la unidad mínima (0.01 = centavos)
        public static decimal RoundMin(decimal AValor, decimal AMinimo)
        {
            // AMinimo must not be zero. For example, 12.345 with 0.01 becomes 12.35, and 12.37
            // with 0.05 becomes 12.35.
            return Math.Round(AValor / AMinimo, MidpointRounding.AwayFromZero) * AMinimo;
        }

        //0 si la diferencia no pasa de la tolerancia; 1 si A es mayor; -1 si es menor
        public static int DblComp(decimal A, decimal B, decimal ATolerancia)
        {
            // The tolerance is inclusive: a difference equal to it counts as equal.
            if (Math.Abs(A - B) <= ATolerancia)
                return 0;
            return A > B ? 1 : -1;
        }

        public static decimal GetPorcentaje(decimal AParte, decimal ATotal)
        {
            // A zero total gives 0 instead of failing; 25 of 200 gives 12.5.
            return ATotal == 0 ? 0 : AParte * 100 / ATotal;
        }
    }
}
