/*
 * Gets the current year's sales per month, six months per query, and can also fetch the same
 * figures for the previous year. The reference date is FechaFinalPeriodoActual. Up to
 * August–December, the year is split into two ranges: 1 Jan–30 Jun, and 1 Jul to the reference
 * date. Otherwise a single range runs from 1 Jan to the reference date. One SQL text is built once
 * and run up to four times with different date parameters. The results go into four public
 * DataTable properties that the caller reads after EjecutarConsulta returns.
 */
using System;
using System.Text;
using BrilalinComun;
using System.Data;

namespace LanraDor
{
    /// <summary>
    /// Clase que ejecuta la estrategia para la consulta de ventas por anio
    /// </summary>
    public class TmspStrtgyConsVentasAnioTodas : ImspStrtgyConsVentasAnio
    {
        #region Propiedades Inplementacion
        /// <summary>
        /// Propiedad que devuelve la llave del registry en donde se guardaran los datos de la
        /// clase que implemente esta interface cuando se necesite
        /// </summary>
        public string LlaveRegistry
        {
            get
            {
                // The settings path uses the global system and user name and ends in
                // "\Consultas\VentasDelAnio".
                return "\\" + TmspStrgyVarGlobales.GetInstancia().Sistema + "\\" +
                  TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre +
                  "\\Consultas\\VentasDelAnio";
            }
        }
        /// <summary>
        /// Propiedad con la tabla que almacena el detalle de las ventas del semestre en curso (1|2)
        /// </summary>
        public DataTable TblDetalleActualSemestre1 { get; set; }
        /// <summary>
        /// Propiedad con la tabla que almacena el detalle de las ventas del semestre en curso (1|2)
        /// </summary>
        public DataTable TblDetalleActualSemestre2 { get; set; }
        /// <summary>
        /// Propiedad con la tabla que almacena el detalle de las ventas del semestre anterior (1|2)
        /// </summary>
        public DataTable TblDetalleAnteriorSemestre1 { get; set; }
        /// <summary>
        /// Propiedad con la tabla que almacena el detalle de las ventas del semestre anterior (1|2)
        /// </summary>
        public DataTable TblDetalleAnteriorSemestre2 { get; set; }

        #endregion
        /// <summary>
        /// Metodo que ejecuta la logica de presentacion de la consulta de ventas por anio
        /// </summary>
        ///<param name="AConsulta">Objeto que contiene los parametros necesarios que determinan la
        ///consulta que se va ejecutar</param>
        /// <param name="ASesionBD">Referencia a la sesion de base de datos con la que se van a mandar
        /// ejecutar los querys</param>
        public void EjecutarConsulta(TmspConsVentasAnio AConsulta, TmspSesionBD ASesionBD)
        {
            // Only the tpcnsltTodos kind is accepted. Others throw before any date is computed or
            // any query runs.
            if (AConsulta.TipoConsulta !=
              TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltTodos)
            {
                throw new ApplicationException(
                  "El tipo de consulta no es el adecuado paraeste persistor.");
            }

            // The reference date comes from the query object, not the server clock. Its month
            // decides how many queries run.
            DateTime FechaActual = AConsulta.FechaFinalPeriodoActual;
            // In each declaration, the = new DateTime() applies only to the last variable. Those
            // variables are assigned only in the month > 6 branch, so they need a value to satisfy
            // definite assignment.
            DateTime FechaInicialSemestre1, FechaInicialSemestre2 = new DateTime();
            DateTime FechaFinalAnterior = new DateTime(), FechaInicialAnterior, FechaFinalAnteriorSemestre1,
              FechaFinalAnteriorSemestre2 = new DateTime();
            DateTime FechaFinalSemestre1, FechaFinalSemestre2 = new DateTime();
            // A reference in September (month 9) gives semester 1 = 1 Jan–30 Jun and semester 2 =
            // 1 Jul–reference. A reference in June (month 6) falls to the else branch, giving the
            // single range 1 Jan–reference.
            if (FechaActual.Month > 6)
            {
                FechaInicialSemestre1 = new DateTime(FechaActual.Year, 1, 1);
                FechaFinalSemestre1   = new DateTime(FechaActual.Year, 6, 30);
                // The previous-year bounds come from GetFechaAnterior applied to the current-year
                // bounds.
                FechaInicialAnterior  = TmspPeriodoDeFechas.GetFechaAnterior(FechaInicialSemestre1);
                FechaFinalAnteriorSemestre1 = TmspPeriodoDeFechas.GetFechaAnterior(FechaFinalSemestre1);
                FechaInicialSemestre2 = new DateTime(FechaActual.Year, 7, 1);
                FechaFinalSemestre2   = FechaActual;
                // This value is derived from the second semester's start, and it is later bound as
                // the start date (V_FECHA_INI) of the second previous-year query.
                FechaFinalAnteriorSemestre2 = TmspPeriodoDeFechas.GetFechaAnterior(FechaInicialSemestre2);
                FechaFinalAnterior    = TmspPeriodoDeFechas.GetFechaAnterior(FechaFinalSemestre2);
            }
            else
            {
                FechaInicialSemestre1 = new DateTime(FechaActual.Year, 1, 1);
                FechaFinalSemestre1      = FechaActual;
                FechaInicialAnterior  = TmspPeriodoDeFechas.GetFechaAnterior(FechaInicialSemestre1);
                FechaFinalAnteriorSemestre1 = TmspPeriodoDeFechas.GetFechaAnterior(FechaFinalSemestre1);
            }

            string TipoVenta = string.Empty;
            switch (AConsulta.TipoVenta)
            {
                case TmspConsVentasAnio.TmspTipoVenta.tpvntNeta:
                    TipoVenta = "N";
                    break;
                case TmspConsVentasAnio.TmspTipoVenta.tpvntBruta:
                    TipoVenta = "B";
                    break;
                // An unmatched sale type leaves TipoVenta empty.
                default:
                    break;
            }
            string TipoDesglose    = string.Empty;
            // When filtering, the breakdown code follows the filter kind: TipoDeCliente and
            // ZonaDeCliente both give "C", and an unmatched kind leaves an empty string. Without a
            // filter, the code is "C".
            if (AConsulta.FiltrarConsulta)
            {
                 switch (AConsulta.TipoFiltro)
                 {
                     case TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltGrupoDeLineas:
                         TipoDesglose = "G";
                         break;
                     case TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltLineaDeArticulos:
                         TipoDesglose = "L";
                         break;
                     case TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltTipoDeCliente:
                         TipoDesglose = "C";
                         break;
                     case TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltZonaDeCliente:
                         TipoDesglose = "C";
                         break;
                     case TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltAlmacen:
                         TipoDesglose = "a";
                         break;
                     default:
                         break;
                 } 
            }
            else
                TipoDesglose = "C";
            
            string DatosPdV;
            // The point-of-sale inclusion is passed as the "S"/"N" flag.
            if (AConsulta.IncluirDatosPdV)
                DatosPdV = "S";
            else
                DatosPdV = "N";

            // The query starts from CLIENTES and LEFT JOINs the monthly breakdown function for
            // each client. It returns one row with six summed columns, VENTA_1 to VENTA_6. Because
            // there are only six month columns, each run covers at most half a year, which is why
            // the year is split.
            StringBuilder Sqls = new StringBuilder();
            Sqls.AppendLine("SELECT ");
            Sqls.AppendLine("SUM(B.VENTA_IMPORTE_MES1) AS VENTA_1,");
            Sqls.AppendLine("SUM(B.VENTA_IMPORTE_MES2) AS VENTA_2,");
            Sqls.AppendLine("SUM(B.VENTA_IMPORTE_MES3) AS VENTA_3,");
            Sqls.AppendLine("SUM(B.VENTA_IMPORTE_MES4) AS VENTA_4,");
            Sqls.AppendLine("SUM(B.VENTA_IMPORTE_MES5) AS VENTA_5,");
            Sqls.AppendLine("SUM(B.VENTA_IMPORTE_MES6) AS VENTA_6");
            Sqls.AppendLine("FROM CLIENTES A");
            Sqls.AppendLine("LEFT JOIN");
            Sqls.AppendLine("VENTA_CLI_DESGL_MESES(A.CLIENTE_ID, @V_ALMACEN_ID, @V_FECHA_INI, @V_FECHA_FIN,");
            Sqls.AppendLine("@V_TIPO_VENTA, @V_TIPO_DESGLOSE, @V_INCL_PV) B");
            Sqls.AppendLine("ON A.CLIENTE_ID = B.CLIENTE_ID");
            // Tipo and zona filters compare against columns of the CLIENTES table. Every other
            // filter compares B.ELEM_ID. All of them use the single parameter @V_ELEMENTO.
            if (AConsulta.FiltrarConsulta)
            {
                if (AConsulta.TipoFiltro != TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltTipoDeCliente &&
                    AConsulta.TipoFiltro != TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltZonaDeCliente)
                     Sqls.AppendLine("WHERE B.ELEM_ID = @V_ELEMENTO");
                else
                {
                    if (AConsulta.TipoFiltro == TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltTipoDeCliente)
                        Sqls.AppendLine("WHERE A.TIPO_CLIENTE_ID = @V_ELEMENTO");
                    else
                        Sqls.AppendLine("WHERE A.ZONA_CLIENTE_ID = @V_ELEMENTO");
                   
                }
                 
            }

            // V_ELEMENTO is bound only when FiltrarConsulta is true, matching the only case where
            // the WHERE clause was added.
            ASesionBD.SetQuery(Sqls.ToString());
            ASesionBD.SetQueryParam("V_FECHA_INI", FechaInicialSemestre1);
            ASesionBD.SetQueryParam("V_FECHA_FIN", FechaFinalSemestre1);
            ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
            ASesionBD.SetQueryParam("V_TIPO_VENTA", TipoVenta);
            ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", TipoDesglose);
            ASesionBD.SetQueryParam("V_INCL_PV", DatosPdV);
            if (AConsulta.FiltrarConsulta)
                ASesionBD.SetQueryParam("V_ELEMENTO", AConsulta.IdFiltro);

            // The first-semester table is filled on every successful call.
            TblDetalleActualSemestre1 = ASesionBD.EjecutarQueryVista();

            // The second semester runs only when the reference month is after June. Otherwise this
            // call does not assign TblDetalleActualSemestre2, so it keeps whatever value it
            // already had.
            if (FechaActual.Month > 6)
            {
                // The same SQL text is set again, so every parameter must be rebound. Only the
                // date pair differs from the first run.
                ASesionBD.SetQuery(Sqls.ToString());
                ASesionBD.SetQueryParam("V_FECHA_INI", FechaInicialSemestre2);
                ASesionBD.SetQueryParam("V_FECHA_FIN", FechaFinalSemestre2);
                ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
                ASesionBD.SetQueryParam("V_TIPO_VENTA", TipoVenta);
                ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", TipoDesglose);
                ASesionBD.SetQueryParam("V_INCL_PV", DatosPdV);
                if (AConsulta.FiltrarConsulta)
                    ASesionBD.SetQueryParam("V_ELEMENTO", AConsulta.IdFiltro);

                TblDetalleActualSemestre2 = ASesionBD.EjecutarQueryVista();

            }
            // The previous-year queries run only when CompararAnioAnterior is set. Otherwise both
            // Anterior tables are left as they were.
            if (AConsulta.CompararAnioAnterior)
            {
                ASesionBD.SetQuery(Sqls.ToString());
                ASesionBD.SetQueryParam("V_FECHA_INI", FechaInicialAnterior);
                ASesionBD.SetQueryParam("V_FECHA_FIN", FechaFinalAnteriorSemestre1);
                ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
                ASesionBD.SetQueryParam("V_TIPO_VENTA", TipoVenta);
                ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", TipoDesglose);
                ASesionBD.SetQueryParam("V_INCL_PV", DatosPdV);
                if (AConsulta.FiltrarConsulta)
                    ASesionBD.SetQueryParam("V_ELEMENTO", AConsulta.IdFiltro);

                // The previous-year first semester uses FechaInicialAnterior through
                // FechaFinalAnteriorSemestre1.
                TblDetalleAnteriorSemestre1 = ASesionBD.EjecutarQueryVista();

                // The second previous-year range follows the same month > 6 rule as the current
                // year.
                if (FechaActual.Month > 6)
                {
                    ASesionBD.SetQuery(Sqls.ToString());
                    // The start date bound here is FechaFinalAnteriorSemestre2, and the end date
                    // is FechaFinalAnterior.
                    ASesionBD.SetQueryParam("V_FECHA_INI", FechaFinalAnteriorSemestre2);
                    ASesionBD.SetQueryParam("V_FECHA_FIN", FechaFinalAnterior);
                    ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
                    ASesionBD.SetQueryParam("V_TIPO_VENTA", TipoVenta);
                    ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", TipoDesglose);
                    ASesionBD.SetQueryParam("V_INCL_PV", DatosPdV);
                    if (AConsulta.FiltrarConsulta)
                        ASesionBD.SetQueryParam("V_ELEMENTO", AConsulta.IdFiltro);

                    TblDetalleAnteriorSemestre2 = ASesionBD.EjecutarQueryVista();
                }
            }
        }
    }
}
