/*
 * Computes calendar ranges. The week, month and year helpers take today from the database server
 * clock at midnight and return the range through the ref arguments.
 */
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
            // Stepping back to day 1 avoids invalid dates: 2024-01-31 becomes 2024-01-01, then
            // 2024-02-01, then 2024-02-29.
            return new DateTime(AFecha.Year, AFecha.Month, 1).AddMonths(1).AddDays(-1);
        }

        //La misma fecha del año anterior (periodo de comparación)
        public static DateTime GetFechaAnterior(DateTime AFecha)
        {
            return AFecha.AddYears(-1);
        }

        //Semana actual, de lunes a domingo
        public static void GetFechasSemanaActual(ref DateTime AFechaIni, ref DateTime AFechaFin)
        {
            DateTime lHoy = TmspInfoServerBd.GetFechaHoraServer().Date;
            // DayOfWeek counts Sunday as 0, so (n+6)%7 gives the days since Monday: Wednesday (3)
            // gives 2 and Sunday (0) gives 6.
            AFechaIni = lHoy.AddDays(-(((int)lHoy.DayOfWeek + 6) % 7));
            AFechaFin = AFechaIni.AddDays(6);
        }

        public static void GetFechasMesActual(ref DateTime AFechaIni, ref DateTime AFechaFin)
        {
            DateTime lHoy = TmspInfoServerBd.GetFechaHoraServer().Date;
            AFechaIni = new DateTime(lHoy.Year, lHoy.Month, 1);
            AFechaFin = FinMes(lHoy);
        }

        public static void GetFechasAnioActual(ref DateTime AFechaIni, ref DateTime AFechaFin)
        {
            DateTime lHoy = TmspInfoServerBd.GetFechaHoraServer().Date;
            AFechaIni = new DateTime(lHoy.Year, 1, 1);
            AFechaFin = new DateTime(lHoy.Year, 12, 31);
        }
    }
}
