using System;

namespace BrilalinComun
{
    /// <summary>
    /// Fechas de periodos.
    /// </summary>
    public static class TmspPeriodoDeFechas
    {
        //Último día del mes de la fecha
        public static DateTime FinMes(DateTime AFecha)
        {
            return new DateTime(AFecha.Year, AFecha.Month, 1).AddMonths(1).AddDays(-1);
        }
    }
}
