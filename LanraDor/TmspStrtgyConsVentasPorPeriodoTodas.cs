using System;
using System.Data;
using System.Text;
using BrilalinComun;

namespace LanraDor
{
    #region TmspStrtgyConsVentasPorPeriodoTodas

    /// <summary>
    /// Esta estrategia es la encargada de solucionar el requerimiento de consultar
    /// los datos correspondientes a las ventas de un periodo con base en los Pdvs
    /// y demás documentos de venta, consultando un periodo específico o por el periodo
    /// que el usuario desee
    /// </summary>
    public class TmspStrtgyConsVentasPorPeriodoTodas :
        ImspStrtgyConsVentasPorPeriodo
    {
        #region Propiedades

        /// <summary>
        /// Tabla a devolver al llamador que contiene el detalle de las ventas
        ///  correspondientes al periodo actual para comparación
        /// </summary>
        public DataTable TblDetalleActual { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el detalle de las ventas
        ///  correspondientes al periodo anterior para comparación
        /// </summary>
        public DataTable TblDetalleAnterior { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el total de las ventas
        ///  correspondientes al periodo actual para comparación
        /// </summary>
        public DataTable TblTotalActual { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el total de las ventas
        ///  correspondientes al periodo anterior para comparación
        /// </summary>
        public DataTable TblTotalAnterior { get; set; }

        /// <summary>
        /// Almacena la ruta en donde se guardarán los datos de la consulta
        /// en el registry de Windows
        /// </summary>
        public string LlaveRegistry
        {
            get
            {
                string lstrLlaveReg;

                // Built on every read from the global instance, so a change of system or user
                // changes the key. With Sistema "S" and user name "U" it gives
                // \S\U\Consultas\VentasDeUnPeriodo.
                lstrLlaveReg = "\\" + BrilalinComun.TmspStrgyVarGlobales.GetInstancia().Sistema
                               + "\\" + BrilalinComun.TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre
                               + "\\" + @"Consultas\VentasDeUnPeriodo";

                return lstrLlaveReg;
            }
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Ejecuta la rutina que resolverá el requerimiento
        /// </summary>
        /// <param name="AConsulta">Consulta con la que se realizará dicho calculo
        /// además de que los datos resultantes se almacenarán en dicho objeto al
        /// salir del método</param>
        /// <param name="ASesionBD">Objeto de sesion mediante el cual se puede
        /// realizar la comunicación con la base de datos y poder realizar la consulta</param>
        public void EjecutarConsulta(TmspConsVentasPorPeriodo AConsulta, BrilalinComun.TmspSesionBD ASesionBD)
        {
            // Si el tipo de consulta es distinto a todos, entonces
            // no es el tipo de consulta correcto para esta estrategia
            if (AConsulta.TipoConsulta != TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltTodos)
            {
                // Any query type other than tpcnsltTodos is rejected before AConsulta or the
                // session is touched.
                throw new ApplicationException("El tipo de consulta no es el adecuado para" +
                                               "este persistor.");
            }

            // Limpiar propiedades
            AConsulta.TblDesglose = null;
            // Only these two AConsulta tables are cleared. This strategy writes its results to its
            // own Tbl properties instead. On a reused instance, a step that is skipped leaves the
            // table from an earlier run in place.
            AConsulta.TblTotales = null;

            #region Consulta con base en periodo

            // La siguiente consulta hace referencia a la selección de un PERIODO
            // Se considera adecuado hacer primero las referencias a las fechas correspondiente
            // de la consulta

            // Declaraciones de fechas
            DateTime ldtFecha = TmspInfoServerBd.GetFechaHoraServer();
            // Both ends start at the server's date and time, not the local clock. For prdrprtDia
            // they stay equal, time of day included. A TipoFiltroPeriodo that matches no case
            // keeps this one-instant range.
            DateTime ldtFechaIni = ldtFecha, ldtFechaFin = ldtFecha;
            DateTime ldtFechaIniAnt, ldtFechaFinAnt;

            // El asunto de las fechas corresponde a determinar lo siguiente:
            // 1. Tengo un periodo entre fechaIni y fechaFin para el que deseo saber:
            //    El total calculado desde la fecha anterior a FechaIni hasta la fecha anterior a la FechaFin
            //    Ejemplo: Si deseo saber las ventas del año 2016 en su totalidad,
            //    Tendría que consultar totales y detalles 
            //              FechaCons[FechaIni ...   FechaFin] = (2016)
            //              FechaCons[FechaIni-1...  FechaFin-1] = (2015)

            switch (AConsulta.TipoFiltroPeriodo)
            {
                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtDia:
                    {
                        ldtFechaIni = ldtFecha;
                        ldtFechaFin = ldtFecha;
                    }
                    break;
                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtSemana:
                    {
                        // The helper receives both dates by ref and sets the range.
                        TmspPeriodoDeFechas.GetFechasSemanaActual(ref ldtFechaIni, ref ldtFechaFin);
                    }
                    break;
                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtMes:
                    {
                        TmspPeriodoDeFechas.GetFechasMesActual(ref ldtFechaIni, ref ldtFechaFin);
                    }
                    break;
                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtAnio:
                    {
                        TmspPeriodoDeFechas.GetFechasAnioActual(ref ldtFechaIni, ref ldtFechaFin);
                    }
                    break;
                case TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtOtro:
                    {
                        // Only this case uses the dates the caller entered.
                        ldtFechaIni = AConsulta.FechaInicial;
                        ldtFechaFin = AConsulta.FechaFinal;
                    }
                    break;
            }

            // Each end is shifted separately, giving the comparison range that is only used when
            // CompararAnioAnterior is set. For a 2016 range the comment above expects 2015.
            ldtFechaIniAnt = TmspPeriodoDeFechas.GetFechaAnterior(ldtFechaIni);
            ldtFechaFinAnt = TmspPeriodoDeFechas.GetFechaAnterior(ldtFechaFin);

            // The resolved range is written back, so for preset periods the caller's FechaInicial
            // and FechaFinal are replaced by the computed dates.
            AConsulta.FechaInicial = ldtFechaIni;
            AConsulta.FechaFinal = ldtFechaFin;

            // Ahora aquí las referencias para:
            // el tipo de venta: Neta, Bruta o de ambos
            string lstrTipoVenta = string.Empty;
            switch (AConsulta.TipoVenta)
            {
                case TmspConsVentasPorPeriodo.TmspTipoVenta.tpvntNeta:
                    lstrTipoVenta = "N";
                    break;
                case TmspConsVentasPorPeriodo.TmspTipoVenta.tpvntBruta:
                    lstrTipoVenta = "B";
                    break;
                // Any other TipoVenta keeps an empty string, which is still sent as V_TIPO_VENTA.
                default:
                    break;
            }

            // Indica si se incluyen los datos de los puntos de venta
            string lstrInclPdV;
            // Sent to the database as "S" or "N".
            if (AConsulta.IncluirDatosPdV)
                lstrInclPdV = "S";
            else
                lstrInclPdV = "N";

            StringBuilder lsbQuery;

            #endregion

            #region Consulta por Desglose

            // Stays empty if TipoDesglose matches no case, and is only used by the two breakdown
            // queries.
            string lstrTipoDesglose = "";
            int lintReporteId;

            // Aquí hacemos referencia al hecho de consultar el desglose
            if (AConsulta.DesglosarResultados == true)
            {
                // Establece el tipo de desglose
                switch (AConsulta.TipoDesglose)
                {
                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.dsglsrprtGrupoDeLineas:
                        lstrTipoDesglose = "G";
                        break;
                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.dsglsrprtLineaDeArticulos:
                        lstrTipoDesglose = "L";
                        break;
                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.dsglsrprtTipoDeCliente:
                        lstrTipoDesglose = "T";
                        break;
                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.dsglsrprtZonaDeCliente:
                        lstrTipoDesglose = "Z";
                        break;
                    case TmspConsVentasPorPeriodo.TmspDesgloseReporte.dsglsrprtAlmacen:
                        // Lowercase, unlike the other codes, and passed unchanged to the database
                        // function.
                        lstrTipoDesglose = "a";
                        break;
                    default:
                        break;
                }

                // Se crea el consecutivo para identificar a todos los registros
                // haciendo referencia a que fueron generados en un mismo momento
                lintReporteId = GetReporteId(ASesionBD);

                // Construir consulta SQL detalle
                lsbQuery = new StringBuilder();

                lsbQuery.AppendLine("SELECT A.NOMBRE AS NOMBRE,");
                lsbQuery.AppendLine("A.VENTA_IMPORTE AS VENTA_CANTIDAD_ACTUAL,");
                // Current breakdown rows carry 0.00 as the previous amount and 100.00 as PERC,
                // while the total queries return NULL in those columns.
                lsbQuery.AppendLine("0.00 AS VENTA_CANTIDAD_ANTERIOR, 100.00 AS PERC ");
                lsbQuery.AppendLine("FROM ");
                // Warehouse is fixed to 0 through V_ALMACEN_ID, and the fifth argument is a
                // literal 0.
                lsbQuery.AppendLine("VENTA_DESGL_PER(@V_FECHA_INI,@V_FECHA_FIN,@V_ALMACEN_ID,@V_TIPO_VENTA,0,");
                lsbQuery.AppendLine("@V_TIPO_DESGLOSE, @V_PROCESO_ID,@V_INCL_PV) A");
                lsbQuery.AppendLine("ORDER BY A.NOMBRE ");

                // Every query here is set before its parameters, and parameters are matched by
                // name to the @ placeholders.
                ASesionBD.SetQuery(lsbQuery.ToString());

                // Inyección de parámetros
                ASesionBD.SetQueryParam("V_FECHA_INI", ldtFechaIni);
                ASesionBD.SetQueryParam("V_FECHA_FIN", ldtFechaFin);
                ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
                ASesionBD.SetQueryParam("V_TIPO_VENTA", lstrTipoVenta);
                ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", lstrTipoDesglose);
                // Each query gets a fresh id from GetReporteId, so one run can draw up to four
                // ids.
                ASesionBD.SetQueryParam("V_PROCESO_ID", lintReporteId);
                ASesionBD.SetQueryParam("V_INCL_PV", lstrInclPdV);

                // Activar registros
                this.TblDetalleActual = ASesionBD.EjecutarQueryVista();
            }

            #endregion

            #region Consulta sin desglose

            // Obtiene el consecutivo del reporte
            lintReporteId = GetReporteId(ASesionBD);

            // El nuevo string builder
            lsbQuery = new StringBuilder();

            // Construir consulta SQL sin desglose
            lsbQuery.AppendLine("SELECT SUM(A.VENTA_IMPORTE) AS VENTA_CANTIDAD_ACTUAL,");
            // With no GROUP BY this returns a single row. If the period has no sales, SUM yields
            // NULL rather than 0.
            lsbQuery.AppendLine("NULL AS VENTA_CANTIDAD_ANTERIOR, NULL AS PERC ");
            lsbQuery.AppendLine("FROM VENTA_DESGL_PER(@V_FECHA_INI,@V_FECHA_FIN,@V_ALMACEN_ID,@V_TIPO_VENTA,0,");
            lsbQuery.AppendLine("@V_TIPO_DESGLOSE, @V_PROCESO_ID,@V_INCL_PV) A ");

            ASesionBD.SetQuery(lsbQuery.ToString());

            // Inyección de parámetros
            ASesionBD.SetQueryParam("V_FECHA_INI", ldtFechaIni);
            ASesionBD.SetQueryParam("V_FECHA_FIN", ldtFechaFin);
            ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
            ASesionBD.SetQueryParam("V_TIPO_VENTA", lstrTipoVenta);
            // "C" replaces the breakdown code for the totals queries, whether or not results are
            // broken down.
            ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", "C");
            ASesionBD.SetQueryParam("V_PROCESO_ID", lintReporteId);
            ASesionBD.SetQueryParam("V_INCL_PV", lstrInclPdV);

            // Activar registros
            this.TblTotalActual = ASesionBD.EjecutarQueryVista();

            #endregion

            #region Comparación de años

            // Construye hacia atrás la consulta de resultados para el año anterior utilizando
            // las mismas referencias en base a lo que el usuario haya pedido
            // La consulta tendrá diferencias para el caso en que el usuario lo desee o no.
            if (AConsulta.CompararAnioAnterior == true)
            {
                // Realiza el llenado del detalle del periodo anterior
                if (AConsulta.DesglosarResultados == true)
                {
                    // The previous-period queries repeat the current ones with the shifted dates
                    // and the same sale type, breakdown and PdV flags.
                    lintReporteId = GetReporteId(ASesionBD);

                    // Construir consulta SQL por desglose
                    lsbQuery = new StringBuilder();

                    lsbQuery.AppendLine("SELECT A.NOMBRE AS NOMBRE,");
                    // Columns are swapped compared with the current query: the amount goes to
                    // VENTA_CANTIDAD_ANTERIOR and the current column is NULL. Both detail tables
                    // are ordered by NOMBRE.
                    lsbQuery.AppendLine("A.VENTA_IMPORTE AS VENTA_CANTIDAD_ANTERIOR,");
                    lsbQuery.AppendLine("NULL  AS VENTA_CANTIDAD_ACTUAL, NULL AS PERC ");
                    lsbQuery.AppendLine("FROM ");
                    lsbQuery.AppendLine("VENTA_DESGL_PER(@V_FECHA_INI,@V_FECHA_FIN,@V_ALMACEN_ID,@V_TIPO_VENTA,0,");
                    lsbQuery.AppendLine("@V_TIPO_DESGLOSE, @V_PROCESO_ID,@V_INCL_PV) A");
                    lsbQuery.AppendLine("ORDER BY A.NOMBRE ");

                    ASesionBD.SetQuery(lsbQuery.ToString());

                    // Inyección de parámetros
                    ASesionBD.SetQueryParam("V_FECHA_INI", ldtFechaIniAnt);
                    ASesionBD.SetQueryParam("V_FECHA_FIN", ldtFechaFinAnt);
                    ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
                    ASesionBD.SetQueryParam("V_TIPO_VENTA", lstrTipoVenta);
                    ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", lstrTipoDesglose);
                    ASesionBD.SetQueryParam("V_PROCESO_ID", lintReporteId);
                    ASesionBD.SetQueryParam("V_INCL_PV", lstrInclPdV);

                    // Activar registros
                    this.TblDetalleAnterior = ASesionBD.EjecutarQueryVista();
                }

                // Obtiene el consecutivo del reporte
                lintReporteId = GetReporteId(ASesionBD);

                // El nuevo string builder
                lsbQuery = new StringBuilder();

                // Construir consulta SQL sin desglose
                lsbQuery.AppendLine("SELECT SUM(A.VENTA_IMPORTE) AS VENTA_CANTIDAD_ANTERIOR,");
                // Same swap as the detail query, so the sum lands in VENTA_CANTIDAD_ANTERIOR.
                lsbQuery.AppendLine("NULL AS VENTA_CANTIDAD_ACTUAL, NULL AS PERC ");
                lsbQuery.AppendLine("FROM VENTA_DESGL_PER(@V_FECHA_INI,@V_FECHA_FIN,@V_ALMACEN_ID,@V_TIPO_VENTA,0,");
                lsbQuery.AppendLine("@V_TIPO_DESGLOSE, @V_PROCESO_ID,@V_INCL_PV) A ");

                ASesionBD.SetQuery(lsbQuery.ToString());

                // Inyección de parámetros
                ASesionBD.SetQueryParam("V_FECHA_INI", ldtFechaIniAnt);
                ASesionBD.SetQueryParam("V_FECHA_FIN", ldtFechaFinAnt);
                ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
                ASesionBD.SetQueryParam("V_TIPO_VENTA", lstrTipoVenta);
                ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", "C");
                ASesionBD.SetQueryParam("V_PROCESO_ID", lintReporteId);
                ASesionBD.SetQueryParam("V_INCL_PV", lstrInclPdV);

                // Activar registros
                this.TblTotalAnterior = ASesionBD.EjecutarQueryVista();
            }

            #endregion
        }

        /// <summary>
        /// Crea el consecutivo del cual se tomarán los registros pertenecientes
        /// a esa consulta
        /// </summary>
        /// <returns></returns>
        private int GetReporteId(BrilalinComun.TmspSesionBD ASesionBD)
        {
            StringBuilder lsbQuery;

            // Construir consulta SQL
            lsbQuery = new StringBuilder();

            lsbQuery.AppendLine("EXECUTE PROCEDURE GET_REPORTE_ID ");

            ASesionBD.SetQuery(lsbQuery.ToString());

            // The return parameter is declared before execution so that the output of
            // GET_REPORTE_ID can be read afterwards.
            ASesionBD.SetQueryParamReturn("REPORTE_ID");

            // Ejecutar el query.
            ASesionBD.EjecutarQueryProcedure();

            // The output is read back as a string and converted with OpcStrToInt.
            return BrilalinComun.TmspOpcion.OpcStrToInt(ASesionBD.GetQueryParamReturn("REPORTE_ID").ToString());
        }

        #endregion
    }

    #endregion
}
