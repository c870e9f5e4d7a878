/*
 * Runs the per-customer sales-by-period query on a given database session and stores the resulting
 * totals and breakdown tables in its own properties. EjecutarConsulta accepts only customer-type
 * queries. It resolves the current range from the server date or from the caller's dates, derives
 * the previous range through GetFechaAnterior, and writes the current range back onto the query
 * object. Sale type, breakdown and point-of-sale flag become short codes for VENTA_CLI_DESGL_2PER,
 * which is queried once for totals and once more for per-name detail when a breakdown is asked
 * for. Only the amount columns are read here.
 */
using System;
using System.Data;
using BrilalinComun;

namespace LanraDor
{
    /// <summary>
    /// Strategy for customer queries; results are read from the four table properties after
    /// EjecutarConsulta, which returns nothing.
    /// </summary>
    public class TmspStrtgyConsVentasPorPeriodoCliente : ImspStrtgyConsVentasPorPeriodo
    {
        // Propiedades ------------------------------------------------
        public DataTable TblDetalleActual { get; set; }

        /// <summary>
        /// Set only when comparing periods with a breakdown, and then it has the same rows as
        /// TblDetalleActual; otherwise it is left as an earlier call set it.
        /// </summary>
        public DataTable TblDetalleAnterior { get; set; }

        /// <summary>
        /// Assigned on every call that passes validation, either from the totals query or as a copy
        /// of TblTotalAnterior.
        /// </summary>
        public DataTable TblTotalActual { get; set; }

        /// <summary>
        /// Assigned only on the comparing path, as a single row with current and previous sums.
        /// </summary>
        public DataTable TblTotalAnterior { get; set; }

        /// <summary>
        /// Combines the global Sistema and the user's Nombre with this query's suffix; for example
        /// "S" and "U" give \S\U\Consultas\VentasDeUnPeriodoCliente.
        /// </summary>
        public string LlaveRegistry
        {
            get
            {
                return "\\" + TmspStrgyVarGlobales.GetInstancia().Sistema +
                    "\\" + TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre +
                    "\\Consultas\\VentasDeUnPeriodoCliente";
            }
        }

        // Metodos ----------------------------------------------------
        public void EjecutarConsulta(TmspConsVentasPorPeriodo AConsulta,
            TmspSesionBD ASesionBD)
        {
            // Se valida que se trate de un reporte de ventas por periodo
            if (AConsulta.TipoConsulta != 
                TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltCliente)
            {
                // A query of any other type is refused before the session or the query object is
                // touched.
                throw new ApplicationException
                    ("El tipo de consulta no es el adecuado para" +
                    "este persistor.");
            }

            // Results go to this object's properties, so the query's own tables are reset to null.
            AConsulta.TblDesglose = null;
            AConsulta.TblTotales = null;

            // Se obtienen los valores de las fechas con que se debera
            // filtrar la consultas
            DateTime vFechaActual = TmspInfoServerBd.GetFechaHoraServer();
            // The day filter, and any filter value the switch does not list, keep the server date
            // and time as both ends of the range.
            DateTime vFechaInicialPeriodoActual = vFechaActual;
            DateTime vFechaInicialPeriodoAnterior;
            DateTime vFechaFinalPeriodoActual = vFechaActual;
            DateTime vFechaFinalPeriodoAnterior;

            switch (AConsulta.TipoFiltroPeriodo)
            {
                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtDia:
                    
                    vFechaInicialPeriodoActual = vFechaActual;
                    vFechaFinalPeriodoActual = vFechaActual;
                    break;

                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtSemana:

                    // The period helpers rewrite both dates through ref parameters, starting from
                    // the server date held in them.
                    TmspPeriodoDeFechas.GetFechasSemanaActual(
                        ref vFechaInicialPeriodoActual,
                        ref vFechaFinalPeriodoActual);
                    break;

                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtMes:

                    TmspPeriodoDeFechas.GetFechasMesActual(
                        ref vFechaInicialPeriodoActual,
                        ref vFechaFinalPeriodoActual);
                    break;

                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtAnio:

                    TmspPeriodoDeFechas.GetFechasAnioActual(
                        ref vFechaInicialPeriodoActual,
                        ref vFechaFinalPeriodoActual);
                    break;

                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtOtro:

                    // The custom filter is the only case that uses dates supplied by the caller.
                    vFechaInicialPeriodoActual = AConsulta.FechaInicial;
                    vFechaFinalPeriodoActual = AConsulta.FechaFinal;
                    break;
            }

            // Each end of the previous range is derived from the matching end of the resolved
            // current range.
            vFechaInicialPeriodoAnterior = TmspPeriodoDeFechas.
                GetFechaAnterior(vFechaInicialPeriodoActual);
            vFechaFinalPeriodoAnterior = TmspPeriodoDeFechas.
                GetFechaAnterior(vFechaFinalPeriodoActual);
            // The caller gets back the range actually queried, whichever filter produced it.
            AConsulta.FechaInicial = vFechaInicialPeriodoActual;
            AConsulta.FechaFinal = vFechaFinalPeriodoActual;

            // Se almacenan el tipo de venta y el desglose en variables
            // para su uso mas adelante
            string vTipoVenta = string.Empty;

            // Sale types other than these two leave the code empty.
            switch (AConsulta.TipoVenta)
            {
                case TmspConsVentasPorPeriodo.TmspTipoVenta.tpvntNeta:
                    vTipoVenta = "N";
                    break;

                case TmspConsVentasPorPeriodo.TmspTipoVenta.tpvntBruta:
                    vTipoVenta = "B";
                    break;
            }

            string vTipoDesglose = string.Empty;

            // No breakdown means an empty code and no detail query; the warehouse breakdown uses a
            // lowercase "a".
            if (AConsulta.DesglosarResultados)
            {
                switch (AConsulta.TipoDesglose)
                {
                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.
                        dsglsrprtGrupoDeLineas:
                        vTipoDesglose = "G";
                        break;

                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.
                        dsglsrprtLineaDeArticulos:
                        vTipoDesglose = "L";
                        break;

                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.
                        dsglsrprtTipoDeCliente:
                        vTipoDesglose = "T";
                        break;

                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.
                        dsglsrprtZonaDeCliente:
                        vTipoDesglose = "Z";
                        break;

                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.
                        dsglsrprtAlmacen:
                        vTipoDesglose = "a";
                        break;
                }
            }

            string vIncluirDatosPdV;

            // The flag is sent as "S" or "N".
            if (AConsulta.IncluirDatosPdV)
                vIncluirDatosPdV = "S";
            else
                vIncluirDatosPdV = "N";

            System.Text.StringBuilder vTxtQuery = 
                new System.Text.StringBuilder();
            System.Text.StringBuilder vTxtWhere = 
                new System.Text.StringBuilder();

            // This strategy has no units option; every query reads the amount columns
            // VENTA_IMPORTE_PER1 and VENTA_IMPORTE_PER2.
            if (!AConsulta.CompararAnioAnterior)
            {
                vTxtWhere.AppendLine(
                    @"SELECT SUM(A.VENTA_IMPORTE_PER1) AS ");
                vTxtWhere.AppendLine(
                    @"VENTA_CANTIDAD_ACTUAL, ");
                vTxtWhere.AppendLine(
                    @"NULL AS VENTA_CANTIDAD_ANTERIOR, NULL AS PERC ");
                vTxtWhere.AppendLine(
                    @"FROM VENTA_CLI_DESGL_2PER(@V_CLIENTE_ID, ");
                vTxtWhere.AppendLine(
                    @"0, @V_FECHA_INI1, ");
                vTxtWhere.AppendLine(
                    @"@V_FECHA_FIN1, @V_FECHA_INI2, @V_FECHA_FIN2, ");
                // The totals call fixes the breakdown argument to the literal 'C', so
                // V_TIPO_DESGLOSE is not bound here.
                vTxtWhere.AppendLine(
                    @"@V_TIPO_VENTA, 'C', ");
                vTxtWhere.AppendLine(@"@V_INCL_PV) A ");

                ASesionBD.SetQuery(vTxtWhere.ToString());
                ASesionBD.SetQueryParam("V_CLIENTE_ID", 
                    AConsulta.ClienteId);
                ASesionBD.SetQueryParam("V_FECHA_INI1", vFechaInicialPeriodoActual);
                ASesionBD.SetQueryParam("V_FECHA_FIN1", vFechaFinalPeriodoActual);
                // With no comparison, the second range gets a fixed date string and a null end,
                // and the previous sum comes back as NULL.
                ASesionBD.SetQueryParam("V_FECHA_INI2", "01-01-1000");
                ASesionBD.SetQueryParam("V_FECHA_FIN2", DBNull.Value);
                ASesionBD.SetQueryParam("V_TIPO_VENTA", vTipoVenta);
                ASesionBD.SetQueryParam("V_INCL_PV", vIncluirDatosPdV);

                // The ungrouped SUM returns one row of totals for the customer over the current
                // range.
                TblTotalActual = ASesionBD.EjecutarQueryVista();

                if (AConsulta.DesglosarResultados)
                {
                    // Without comparison, each detail row shows a fixed 0.00 previous figure and
                    // 100.00 as PERC, sorted by NOMBRE.
                    vTxtQuery.AppendLine(@"SELECT A.NOMBRE AS NOMBRE, ");
                    vTxtQuery.AppendLine(
                        @"A.VENTA_IMPORTE_PER1 AS VENTA_CANTIDAD_ACTUAL, ");
                    vTxtQuery.AppendLine(@"0.00 AS VENTA_CANTIDAD_ANTERIOR, 100.00 AS PERC ");
                    vTxtQuery.AppendLine(@"FROM ");
                    vTxtQuery.AppendLine(
                        @"VENTA_CLI_DESGL_2PER(@V_CLIENTE_ID, 0, @V_FECHA_INI1, ");
                    vTxtQuery.AppendLine(
                        @"@V_FECHA_FIN1, @V_FECHA_INI2, @V_FECHA_FIN2,  ");
                    vTxtQuery.AppendLine(
                        @"@V_TIPO_VENTA, @V_TIPO_DESGLOSE, ");
                    vTxtQuery.AppendLine(@"@V_INCL_PV) A ORDER BY NOMBRE ");

                    // Query text is set before its parameters, and all of them, including
                    // V_TIPO_DESGLOSE, are bound again for this query.
                    ASesionBD.SetQuery(vTxtQuery.ToString());
                    ASesionBD.SetQueryParam("V_CLIENTE_ID", 
                        AConsulta.ClienteId);
                    ASesionBD.SetQueryParam("V_FECHA_INI1", 
                        vFechaInicialPeriodoActual);
                    ASesionBD.SetQueryParam("V_FECHA_FIN1", 
                        vFechaFinalPeriodoActual);
                    ASesionBD.SetQueryParam("V_FECHA_INI2", "01-01-1000");
                    ASesionBD.SetQueryParam("V_FECHA_FIN2", DBNull.Value);
                    ASesionBD.SetQueryParam("V_TIPO_VENTA", vTipoVenta);
                    ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", 
                        vTipoDesglose);
                    ASesionBD.SetQueryParam("V_INCL_PV", vIncluirDatosPdV);

                    TblDetalleActual = ASesionBD.EjecutarQueryVista();
                }
            }
            else
            {
                // The comparing query sums PER1 over the current range and PER2 over the previous
                // range in a single call; PERC is left NULL.
                vTxtWhere.AppendLine(@"SELECT SUM(A.VENTA_IMPORTE_PER1) AS ");
                vTxtWhere.AppendLine(
                    @"VENTA_CANTIDAD_ACTUAL, ");
                vTxtWhere.AppendLine(
                    @"SUM(A.VENTA_IMPORTE_PER2) AS VENTA_CANTIDAD_ANTERIOR, ");
                vTxtWhere.AppendLine(@"NULL AS PERC ");
                vTxtWhere.AppendLine(
                    @"FROM VENTA_CLI_DESGL_2PER(@V_CLIENTE_ID, ");
                vTxtWhere.AppendLine(
                    @"0, @V_FECHA_INI1, ");
                vTxtWhere.AppendLine(
                    @"@V_FECHA_FIN1, @V_FECHA_INI2, @V_FECHA_FIN2, ");
                vTxtWhere.AppendLine(
                    @"@V_TIPO_VENTA, 'C', ");
                vTxtWhere.AppendLine(@"@V_INCL_PV) A ");

                ASesionBD.SetQuery(vTxtWhere.ToString());
                ASesionBD.SetQueryParam("V_CLIENTE_ID", 
                    AConsulta.ClienteId);
                ASesionBD.SetQueryParam("V_FECHA_INI1", 
                    vFechaInicialPeriodoActual);
                ASesionBD.SetQueryParam("V_FECHA_FIN1", 
                    vFechaFinalPeriodoActual);
                // The previous range from GetFechaAnterior takes the place of the placeholders
                // used without comparison.
                ASesionBD.SetQueryParam("V_FECHA_INI2", 
                    vFechaInicialPeriodoAnterior);
                ASesionBD.SetQueryParam("V_FECHA_FIN2", 
                    vFechaFinalPeriodoAnterior);
                ASesionBD.SetQueryParam("V_TIPO_VENTA", vTipoVenta);
                ASesionBD.SetQueryParam("V_INCL_PV", vIncluirDatosPdV);

                TblTotalAnterior = ASesionBD.EjecutarQueryVista();
                // A single totals result fills both properties, with TblTotalActual an independent
                // DataTable.Copy of the same row.
                TblTotalActual = TblTotalAnterior.Copy();

                if (AConsulta.DesglosarResultados)
                {
                    // Detail rows carry both periods side by side per name, ordered by NOMBRE.
                    vTxtQuery.AppendLine(@"SELECT A.NOMBRE AS NOMBRE, ");
                    vTxtQuery.AppendLine(
                        @"A.VENTA_IMPORTE_PER1 AS VENTA_CANTIDAD_ACTUAL, ");
                    vTxtQuery.AppendLine(
                        @"A.VENTA_IMPORTE_PER2 AS VENTA_CANTIDAD_ANTERIOR,  ");
                    vTxtQuery.AppendLine(@"NULL AS PERC ");
                    vTxtQuery.AppendLine(@"FROM ");
                    vTxtQuery.AppendLine(
                        @"VENTA_CLI_DESGL_2PER(@V_CLIENTE_ID, 0,  ");
                    vTxtQuery.AppendLine(
                        @"@V_FECHA_INI1, ");
                    vTxtQuery.AppendLine(
                        @"@V_FECHA_FIN1, @V_FECHA_INI2, @V_FECHA_FIN2,  ");
                    vTxtQuery.AppendLine(
                        @"@V_TIPO_VENTA, @V_TIPO_DESGLOSE, ");
                    vTxtQuery.AppendLine(@"@V_INCL_PV) A ORDER BY NOMBRE ");

                    ASesionBD.SetQuery(vTxtQuery.ToString());
                    ASesionBD.SetQueryParam("V_CLIENTE_ID", 
                        AConsulta.ClienteId);
                    ASesionBD.SetQueryParam("V_FECHA_INI1", 
                        vFechaInicialPeriodoActual);
                    ASesionBD.SetQueryParam("V_FECHA_FIN1", 
                        vFechaFinalPeriodoActual);
                    ASesionBD.SetQueryParam("V_FECHA_INI2", 
                        vFechaInicialPeriodoAnterior);
                    ASesionBD.SetQueryParam("V_FECHA_FIN2", 
                        vFechaFinalPeriodoAnterior);
                    ASesionBD.SetQueryParam("V_TIPO_VENTA", vTipoVenta);
                    ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", 
                        vTipoDesglose);
                    ASesionBD.SetQueryParam("V_INCL_PV", vIncluirDatosPdV);

                    TblDetalleAnterior = ASesionBD.EjecutarQueryVista();
                    // The detail result is likewise shared: TblDetalleActual is a separate copy of
                    // TblDetalleAnterior's rows.
                    TblDetalleActual = TblDetalleAnterior.Copy();
                }
            }
        }
    }
}
