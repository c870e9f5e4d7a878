/*
 * Writes an amount in Spanish words for printed documents. GetCantidadStr splits the absolute
 * value into whole units and cents and spells the whole part with the recursive Numero. It then
 * appends the currency, the cents (as digits over 100 or in words) and a suffix, and upper-cases
 * the result. Numero works down through millions, thousands, hundreds and tens, and uses the word
 * tables for everything below one hundred.
 */
using System;

namespace BrilalinComun
{
    /// <summary>
    /// Cantidad con letra: "MIL DOSCIENTOS PESOS 50/100 M.N.". Con centavos, éstos también van con letra.
    /// </summary>
    public class TmspCantStr
    {
        public enum TLenguaje
        {
            lnEspanol
        }

        /// <summary>
        /// Indexed directly by the values 0 to 29, each of which has a single-word form; index 0 is
        /// empty because the caller spells zero itself.
        /// </summary>
        private static readonly string[] FUnidades = { "", "UN", "DOS", "TRES", "CUATRO", "CINCO", "SEIS", "SIETE", "OCHO", "NUEVE",
            "DIEZ", "ONCE", "DOCE", "TRECE", "CATORCE", "QUINCE", "DIECISÉIS", "DIECISIETE", "DIECIOCHO", "DIECINUEVE",
            "VEINTE", "VEINTIÚN", "VEINTIDÓS", "VEINTITRÉS", "VEINTICUATRO", "VEINTICINCO", "VEINTISÉIS", "VEINTISIETE", "VEINTIOCHO", "VEINTINUEVE" };
        /// <summary>
        /// Covers tens from 30 up only; 0 to 29 come from FUnidades, so the first three slots are
        /// unused.
        /// </summary>
        private static readonly string[] FDecenas = { "", "", "", "TREINTA", "CUARENTA", "CINCUENTA", "SESENTA", "SETENTA", "OCHENTA", "NOVENTA" };
        private static readonly string[] FCentenas = { "", "CIENTO", "DOSCIENTOS", "TRESCIENTOS", "CUATROCIENTOS", "QUINIENTOS",
            "SEISCIENTOS", "SETECIENTOS", "OCHOCIENTOS", "NOVECIENTOS" };

        public string GetCantidadStr(double ACantidad, TLenguaje ALenguaje, bool AConCentavos, string AMoneda, string ASufijo)
        {
            // The sign is dropped, so -5 reads like 5. The small nudge keeps a value stored just
            // under an integer, such as 2.9999999999, from flooring to 2.
            long lEnteros = (long)Math.Floor(Math.Abs(ACantidad) + 0.0000001);
            int lCentavos = (int)Math.Round((Math.Abs(ACantidad) - lEnteros) * 100);
            // Rounding can reach 100. For example, 1.999 gives 1 unit and 99.9 cents, which rounds
            // to 100 and carries to 2 units and 0 cents.
            if (lCentavos == 100)
            {
                lEnteros++;
                lCentavos = 0;
            }
            string lTexto = lEnteros == 0 ? "CERO" : Numero(lEnteros);
            // For example, 1200.50 with AConCentavos false, AMoneda "PESOS" and ASufijo "M.N."
            // gives "MIL DOSCIENTOS PESOS 50/100 M.N."; with AConCentavos true, the cents read
            // "CON CINCUENTA CENTAVOS".
            string lCentavosTexto = AConCentavos ? "CON " + (lCentavos == 0 ? "CERO" : Numero(lCentavos)) + " CENTAVOS" : lCentavos.ToString("00") + "/100";
            // Trim drops the space an empty suffix would leave at the end.
            return (lTexto + " " + AMoneda + " " + lCentavosTexto + " " + ASufijo).Trim().ToUpper();
        }

        private static string Numero(long ANumero)
        {
            if (ANumero >= 1000000)
            {
                long lMillones = ANumero / 1000000;
                // An exact number of millions ends in " DE"; for example, 2000000 gives "DOS
                // MILLONES DE", which the currency name then follows.
                string lTexto = lMillones == 1 ? "UN MILLÓN" : Numero(lMillones) + " MILLONES";
                return ANumero % 1000000 == 0 ? lTexto + " DE" : lTexto + " " + Numero(ANumero % 1000000);
            }
            if (ANumero >= 1000)
            {
                long lMiles = ANumero / 1000;
                // One thousand is "MIL", not "UN MIL". For example, 1200 gives "MIL" plus
                // Numero(200), which is "DOSCIENTOS".
                string lTexto = lMiles == 1 ? "MIL" : Numero(lMiles) + " MIL";
                return ANumero % 1000 == 0 ? lTexto : lTexto + " " + Numero(ANumero % 1000);
            }
            if (ANumero >= 100)
            {
                // Exactly 100 is "CIEN"; 101 to 199 use "CIENTO" plus the rest.
                if (ANumero == 100)
                    return "CIEN";
                return ANumero % 100 == 0 ? FCentenas[ANumero / 100] : FCentenas[ANumero / 100] + " " + Numero(ANumero % 100);
            }
            if (ANumero >= 30)
                return ANumero % 10 == 0 ? FDecenas[ANumero / 10] : FDecenas[ANumero / 10] + " Y " + FUnidades[ANumero % 10];
            // Values below 30 come straight from the table; Numero(0) returns an empty string,
            // which GetCantidadStr replaces with "CERO".
            return FUnidades[ANumero];
        }
    }
}
