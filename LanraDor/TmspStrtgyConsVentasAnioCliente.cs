/*
 * Runs the yearly monthly-sales breakdown for one client, in half-years, through
 * VENTA_CLI_DESGL_MESES, and stores each run's six month columns in the four DataTable properties.
 * EjecutarConsulta checks the query type, turns the options into letter codes and builds one
 * statement. It executes that statement on the given session once for the current first half, once
 * more for the second half when the final date is after June, and again for the comparison year
 * when CompararAnioAnterior is set. Unlike TmspStrtgyConsVentasAnioArticulo, it always reads the
 * amount columns, so TipoDatosConsulta has no effect here.
 */
using System;
using System.Data;
using System.Text;
using BrilalinComun;

namespace LanraDor
{
    public class TmspStrtgyConsVentasAnioCliente : ImspStrtgyConsVentasAnio
    {
        #region Propiedades

        /// <summary>
        /// Current-year results from January to June, or up to the final date, written on each run
        /// that passes the type check.
        /// </summary>
        public DataTable TblDetalleActualSemestre1
        {
            get;
            set;
        }

        /// <summary>
        /// Current-year results from July to the final date, left unchanged when the final month is
        /// 6 or earlier.
        /// </summary>
        public DataTable TblDetalleActualSemestre2
        {
            get;
            set;
        }

        /// <summary>
        /// Comparison-year first half, written only when CompararAnioAnterior is true.
        /// </summary>
        public DataTable TblDetalleAnteriorSemestre1
        {
            get;
            set;
        }

        /// <summary>
        /// Comparison-year second half, written only when comparing and the final month is after
        /// June.
        /// </summary>
        public DataTable TblDetalleAnteriorSemestre2
        {
            get;
            set;
        }

        /// <summary>
        /// Key path of the form \Sistema\Nombre\Consultas\VentasDelAnioCliente, read from the
        /// global instance each time the property is read.
        /// </summary>
        public string LlaveRegistry
        {
            get
            {
                return @"\" + TmspStrgyVarGlobales.GetInstancia().Sistema + @"\" +
                    TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre +
                    @"\Consultas\VentasDelAnioCliente";
            }
        }

        #endregion

        #region Metodos publicos

        public void EjecutarConsulta(TmspConsVentasAnio AConsulta, TmspSesionBD ASesionBD)
        {
            // Only client-type queries are accepted; any other type throws before the session is
            // touched.
            if (AConsulta.TipoConsulta != TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltCliente)
            {
                throw new ApplicationException(@"El tipo de consulta no es el adecuado para" +
                    "este persistor.");
            }

            // Determina fechas de semestres
            DateTime fechaFin = AConsulta.FechaFinalPeriodoActual;
            DateTime fechaIniSem1Anio = new DateTime(fechaFin.Year, 1, 1);
            // Example: a final date in September gives a first half of January 1 to June 30 and a
            // second half of July 1 to the final date. A final date in March gives January 1 to
            // that day and no second half.
            DateTime fechaFinSem1Anio = fechaFin.Month > 6 ? new DateTime(fechaFin.Year, 6, 30) : fechaFin;
            DateTime fechaIniSem2Anio = new DateTime();
            DateTime fechaFinSem2Anio = new DateTime();
            // Comparison bounds are derived from the current bounds by GetFechaAnterior.
            DateTime fechaIniSem1AnioAnt = TmspPeriodoDeFechas.GetFechaAnterior(fechaIniSem1Anio);
            DateTime fechaFinSem1AnioAnt = TmspPeriodoDeFechas.GetFechaAnterior(fechaFinSem1Anio);
            DateTime fechaIniSem2AnioAnt = new DateTime();
            DateTime fechaFinSem2AnioAnt = new DateTime();
            // Second-half bounds keep the default DateTime value when this is false, and they are
            // not sent in that case.
            if (fechaFin.Month > 6)
            {
                fechaIniSem2Anio = new DateTime(fechaFin.Year, 7, 1);
                fechaFinSem2Anio = fechaFin;
                fechaIniSem2AnioAnt = TmspPeriodoDeFechas.GetFechaAnterior(fechaIniSem2Anio);
                fechaFinSem2AnioAnt = TmspPeriodoDeFechas.GetFechaAnterior(fechaFinSem2Anio);
            }

            // Empty when the sale type is neither net nor gross.
            String tipoVenta = String.Empty;
            switch (AConsulta.TipoVenta)
            {
                case TmspConsVentasAnio.TmspTipoVenta.tpvntNeta:
                    tipoVenta = "N";
                    break;
                case TmspConsVentasAnio.TmspTipoVenta.tpvntBruta:
                    tipoVenta = "B";
                    break;
            }

            //Se verifica si es consulta filtrada
            String tipoFiltro = String.Empty;
            // Filtering maps the filter type to G, L, T, Z or a, and no filter sends C. An
            // unmatched filter type sends an empty string.
            if (AConsulta.FiltrarConsulta)
            {
                if (AConsulta.TipoFiltro == TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltGrupoDeLineas)
                {
                    tipoFiltro = "G";
                }
                else if (AConsulta.TipoFiltro ==
                    TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltLineaDeArticulos)
                {
                    tipoFiltro = "L";
                }
                else if (AConsulta.TipoFiltro ==
                    TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltTipoDeCliente)
                {
                    tipoFiltro = "T";
                }
                else if (AConsulta.TipoFiltro ==
                    TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltZonaDeCliente)
                {
                    tipoFiltro = "Z";
                }
                else if (AConsulta.TipoFiltro ==
                    TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltAlmacen)
                {
                    tipoFiltro = "a";
                }
            }
            else
            {
                tipoFiltro = "C";
            }

            // Determina si desglose debe considerar PV
            String inclPV;
            // S or N, passed as V_INCL_PV.
            if (AConsulta.IncluirDatosPdV)
            {
                inclPV = "S";
            }
            else
            {
                inclPV = "N";
            }

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"SELECT ");
            // Amount columns only; the six months come back as VENTA_1 to VENTA_6.
            sbSql.AppendLine(@"A.VENTA_IMPORTE_MES1 AS VENTA_1, ");
            sbSql.AppendLine(@"A.VENTA_IMPORTE_MES2 AS VENTA_2, ");
            sbSql.AppendLine(@"A.VENTA_IMPORTE_MES3 AS VENTA_3, ");
            sbSql.AppendLine(@"A.VENTA_IMPORTE_MES4 AS VENTA_4, ");
            sbSql.AppendLine(@"A.VENTA_IMPORTE_MES5 AS VENTA_5, ");
            sbSql.AppendLine(@"A.VENTA_IMPORTE_MES6 AS VENTA_6 ");
            sbSql.AppendLine(@"FROM ");
            sbSql.AppendLine(@"VENTA_CLI_DESGL_MESES(@V_CLIENTE_ID, @V_ALMACEN_ID, @V_FECHA_INI, ");
            sbSql.AppendLine(@"@V_FECHA_FIN, @V_TIPO_VENTA, @V_TIPO_DESGLOSE, ");
            sbSql.AppendLine(@"@V_INCL_PV) A ");
            // The WHERE clause and V_ELEMENTO are both tied to FiltrarConsulta, so they are added
            // together.
            if (AConsulta.FiltrarConsulta) // Si es consulta filtrada
            {
                sbSql.AppendLine(@"WHERE A.ELEM_ID = @V_ELEMENTO");
            }

            // Ejecuta query para primer semestre de fechas seleccionadas
            ASesionBD.SetQuery(sbSql.ToString());
            ASesionBD.SetQueryParam("V_CLIENTE_ID", AConsulta.ClienteId);
            ASesionBD.SetQueryParam("V_FECHA_INI", fechaIniSem1Anio);
            ASesionBD.SetQueryParam("V_FECHA_FIN", fechaFinSem1Anio);
            // Warehouse id is fixed at 0.
            ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
            ASesionBD.SetQueryParam("V_TIPO_VENTA", tipoVenta);
            ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", tipoFiltro);
            ASesionBD.SetQueryParam("V_INCL_PV", inclPV);
            if (AConsulta.FiltrarConsulta)
            {
                ASesionBD.SetQueryParam("V_ELEMENTO", AConsulta.IdFiltro);
            }
            TblDetalleActualSemestre1 = ASesionBD.EjecutarQueryVista();

            // Determina si se debe hacer la consulta del 2do semestre
            if (fechaFin.Month > 6)
            {
                // Ejecuta query para segundo semestre de fechas seleccionadas
                ASesionBD.SetQuery(sbSql.ToString());
                // Only the dates are set for this run; the other parameters are not set again
                // after SetQuery.
                ASesionBD.SetQueryParam("V_FECHA_INI", fechaIniSem2Anio);
                ASesionBD.SetQueryParam("V_FECHA_FIN", fechaFinSem2Anio);
                TblDetalleActualSemestre2 = ASesionBD.EjecutarQueryVista();
            }

            // Determina si hay que ejecutar query para semestres del año anterior
            if (AConsulta.CompararAnioAnterior)
            {
                // Ejecuta query para primer semestre de fechas seleccionadas
                ASesionBD.SetQuery(sbSql.ToString());
                // Same statement for the comparison year, with only the date range changed.
                ASesionBD.SetQueryParam("V_FECHA_INI", fechaIniSem1AnioAnt);
                ASesionBD.SetQueryParam("V_FECHA_FIN", fechaFinSem1AnioAnt);
                TblDetalleAnteriorSemestre1 = ASesionBD.EjecutarQueryVista();

                // Determina si se debe hacer la consulta del 2do semestre
                if (fechaFin.Month > 6)
                {
                    // Ejecuta query para segundo semestre de fechas seleccionadas
                    ASesionBD.SetQuery(sbSql.ToString());
                    ASesionBD.SetQueryParam("V_FECHA_INI", fechaIniSem2AnioAnt);
                    ASesionBD.SetQueryParam("V_FECHA_FIN", fechaFinSem2AnioAnt);
                    TblDetalleAnteriorSemestre2 = ASesionBD.EjecutarQueryVista();
                }
            }
        }

        #endregion
    }
}
