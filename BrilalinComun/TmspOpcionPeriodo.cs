using System;
using System.Globalization;

namespace BrilalinComun
{
    /// <summary>
    /// Opción de periodo de un visor: del FechaIni al FechaFin (2) o los últimos Dias días (3);
    /// 0 es sin periodo. Se guarda en ValorString como "tipo|dias|yyyyMMdd|yyyyMMdd".
    /// </summary>
    [Serializable]
    public class TmspOpcionPeriodo : TmspOpcion
    {
        public enum TmspTipoPeriodo
        {
            tppNinguno = 0,
            tppDel = 2,
            tppDia = 3
        }

        public int TipoPeriodo { get; set; }
        public int Dias { get; set; }
        public DateTime FechaIni { get; set; }
        public DateTime FechaFin { get; set; }

        public TmspOpcionPeriodo(string ALlave, string ANombre) : base(ALlave, ANombre)
        {
        }

        public string TextoPeriodoSel()
        {
            switch (TipoPeriodo)
            {
                case (int)TmspTipoPeriodo.tppDel:
                    return "Del " + FechaIni.ToString("dd/MM/yyyy") + " al " + FechaFin.ToString("dd/MM/yyyy");
                case (int)TmspTipoPeriodo.tppDia:
                    return Dias == 1 ? "Hoy" : "Últimos " + Dias + " días";
                default:
                    return "Todo";
            }
        }

        //Fechas inicial y final del periodo a la fecha de hoy dada
        public void GetFechas(DateTime AHoy, out DateTime AFechaIni, out DateTime AFechaFin)
        {
            if (TipoPeriodo == (int)TmspTipoPeriodo.tppDia)
            {
                // Dias 7 starts six days before AHoy and ends on AHoy, seven days counting today;
                // Dias of 0 or less counts as 1, today only.
                AFechaIni = AHoy.Date.AddDays(1 - Math.Max(Dias, 1));
                AFechaFin = AHoy.Date;
            }
            else
            {
                AFechaIni = FechaIni.Date;
                AFechaFin = FechaFin.Date;
            }
        }

        internal void Codificar()
        {
            // With unset dates, TipoPeriodo 3 and Dias 7 encode as "3|7|00010101|00010101", since
            // an unassigned DateTime is MinValue.
            ValorString = TipoPeriodo + "|" + Dias + "|" + FechaIni.ToString("yyyyMMdd") + "|" + FechaFin.ToString("yyyyMMdd");
        }

        internal void Decodificar()
        {
            string[] lPartes = (ValorString ?? string.Empty).Split('|');
            // A null, empty or malformed value, anything other than four parts, leaves the current
            // properties untouched.
            if (lPartes.Length != 4)
                return;
            TipoPeriodo = OpcStrToInt(lPartes[0]);
            Dias = OpcStrToInt(lPartes[1]);
            // ParseExact throws FormatException when a date part is not eight digits in yyyyMMdd,
            // unlike the two number parts, which fall back to 0.
            FechaIni = DateTime.ParseExact(lPartes[2], "yyyyMMdd", CultureInfo.InvariantCulture);
            FechaFin = DateTime.ParseExact(lPartes[3], "yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
