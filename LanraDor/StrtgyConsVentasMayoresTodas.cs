/*
 * Runs the top-sales query across all sales, with no single article or client. It validates the
 * query kind, resolves the period and turns the options into codes, then runs two queries on the
 * shared session. Before each query, GetReporteId runs a stored procedure to get a report id,
 * which is passed as V_PROCESO_ID. The first query fills TblTotales with the overall sum. The
 * second fills TblDesglose with the NumMaximoElementos largest rows of the chosen breakdown. The
 * warehouse and minimum-sale parameters are fixed at 0 in both queries.
 */
using System;
using System.Text;
using BrilalinComun;

namespace LanraDor
{
    /// <summary>
    /// Clase que ejecuta la estrategia para la consulta de las ventas mayores
    /// </summary>
    public class TmspStrtgyConsVentasMayoresTodas : ImspStrtgyConsVentasMayores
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
                // The settings path is built from the global system and user name and ends in
                // "\Consultas\VentasMayores".
                return "\\" + TmspStrgyVarGlobales.GetInstancia().Sistema + "\\" +
                  TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre +
                  "\\Consultas\\VentasMayores";
            }
        }
        #endregion

        /// <summary>
        /// Metodo que ejecuta la logica de presentacion de la consulta de ventas mayores
        /// </summary>
        ///<param name="AConsulta">Objeto que contiene los parametros necesarios que determinan la
        ///consulta que se va ejecutar</param>
        /// <param name="ASesionBD">Referencia a la sesion de base de datos con la que se van a mandar
        /// ejecutar los querys</param>
        public void EjecutarConsulta(TmspConsVentasMayores AConsulta, TmspSesionBD ASesionBD)
        {
            // Only the tpcnsltTodos kind is accepted. Any other kind throws before any database
            // call.
            if (AConsulta.TipoConsulta !=
              TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltTodos)
            {
                throw new ApplicationException(
                  "El tipo de consulta no es el adecuado paraeste persistor.");
            }
            // The result tables are reset at the start, so an exception in a later step leaves
            // them null.
            AConsulta.TblDesglose = null;
            AConsulta.TblTotales = null;
            // The server time is the reference date. Día keeps it for both ends, and an unmatched
            // period value behaves the same way.
            DateTime FechaActual = TmspInfoServerBd.GetFechaHoraServer();
            DateTime FechaInicial = FechaActual;
            DateTime FechaFinal = FechaActual;


            // Semana, Mes and Año take both ends from the ref helpers. Otro copies the caller's
            // dates.
            switch (AConsulta.TipoFiltroPeriodo)
            {              
                case TmspConsVentasMayores.TmspPeriodoConsulta.prdcnsltDia:
                    FechaInicial = FechaActual;
                    FechaFinal = FechaActual;
                    break;
                case TmspConsVentasMayores.TmspPeriodoConsulta.prdcnsltSemana:
                    TmspPeriodoDeFechas.GetFechasSemanaActual(ref FechaInicial, ref FechaFinal);
                    break;
                case TmspConsVentasMayores.TmspPeriodoConsulta.prdcnsltMes:
                    TmspPeriodoDeFechas.GetFechasMesActual(ref FechaInicial, ref FechaFinal);
                    break;
                case TmspConsVentasMayores.TmspPeriodoConsulta.prdcnsltAnio:
                    TmspPeriodoDeFechas.GetFechasAnioActual(ref FechaInicial, ref FechaFinal);
                    break;
                case TmspConsVentasMayores.TmspPeriodoConsulta.prdcnsltOtro:
                    FechaInicial = AConsulta.FechaInicial;
                    FechaFinal = AConsulta.FechaFinal;
                    break;
            }
            // Whatever range was resolved is saved back on the query object, replacing the
            // caller's dates.
            AConsulta.FechaInicial = FechaInicial;
            AConsulta.FechaFinal = FechaFinal;
            // Neta and Bruta map to "N" and "B". An unmatched value goes to the database as an
            // empty string.
            string TipoVenta = string.Empty;
            switch (AConsulta.TipoVenta)
            {
                case TmspConsVentasMayores.TmspTipoVenta.tpvntNeta:
                    TipoVenta = "N";
                    break;
                case TmspConsVentasMayores.TmspTipoVenta.tpvntBruta:
                    TipoVenta = "B";
                    break;              
            }            
            // The breakdown code chosen here is used only by the ranked query. The totals query
            // binds "C" directly.
            string TipoDesglose = string.Empty;
            switch (AConsulta.TipoDesglose)
            {
                case TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltGrupoDeLineas:
                    TipoDesglose = "G";
                    break;
                case TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltLineaDeArticulos:
                    TipoDesglose = "L";
                    break;
                case TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltTipoDeCliente:
                    TipoDesglose = "T";
                    break;
                case TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltZonaDeCliente:
                    TipoDesglose = "Z";
                    break;
                case TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltAlmacen:
                    TipoDesglose = "a";
                    break;
                case TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltArticulo:
                    TipoDesglose = "A";
                    break;
                case TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltCliente:
                    TipoDesglose = "C";
                    break;
                case TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltVendedor:
                    TipoDesglose = "V";
                    break;
            }
            string DatosPdV;

            // The point-of-sale inclusion is sent as the "S"/"N" text flag.
            if (AConsulta.IncluirDatosPdV)
                DatosPdV = "S";
            else
                DatosPdV = "N";
           

            StringBuilder Sqls = new StringBuilder();
            StringBuilder SqlsTotales = new StringBuilder();

            // A report id is requested from the database before the totals query. A second request
            // is made before the ranked query, so the id is not reused between them.
            int ProcesoId = GetReporteId(ASesionBD);
           
            // COALESCE makes the total 0.0 instead of null when the function returns no rows. For
            // example, an empty period gives CANTIDAD_TOTAL = 0.0.
            SqlsTotales.AppendLine("SELECT COALESCE(SUM(VENTA_IMPORTE),0.0) AS CANTIDAD_TOTAL, 0.0 AS CANTIDAD_N_ELEMENTOS,");
            SqlsTotales.AppendLine("0.0 AS PERC ");
            SqlsTotales.AppendLine("FROM VENTA_DESGL_PER(@V_FECHA_INI,@V_FECHA_FIN,@V_ALMACEN_ID,@V_TIPO_VENTA,@V_VENTA_MIN,");
            SqlsTotales.AppendLine("@V_TIPO_DESGLOSE, @V_PROCESO_ID,@V_INCL_PV) A ");
                // Warehouse 0 and minimum sale 0 are bound as fixed values. The breakdown code is
                // "C" regardless of TipoDesglose.
                ASesionBD.SetQuery(SqlsTotales.ToString());
                ASesionBD.SetQueryParam("V_FECHA_INI",FechaInicial);
                ASesionBD.SetQueryParam("V_FECHA_FIN", FechaFinal);
                ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
                ASesionBD.SetQueryParam("V_TIPO_VENTA", TipoVenta);
                ASesionBD.SetQueryParam("V_VENTA_MIN", 0);
                ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", "C");
                ASesionBD.SetQueryParam("V_PROCESO_ID", ProcesoId);
                ASesionBD.SetQueryParam("V_INCL_PV", DatosPdV);
                // The totals are stored before the second report id is requested, so a failure in
                // the totals query stops the method before any further database work.
                AConsulta.TblTotales = ASesionBD.EjecutarQueryVista();
            ProcesoId = GetReporteId(ASesionBD);
            // The ranked query reads the same function but uses the caller's breakdown code.
            // COALESCE turns a null amount into 0.0.
            Sqls.AppendLine("SELECT FIRST @MAXIMO NOMBRE, COALESCE(VENTA_IMPORTE, 0.0) AS VENTA_CANTIDAD,");
            Sqls.AppendLine("0.0 AS PERC ");
            Sqls.AppendLine("FROM ");
            Sqls.AppendLine("VENTA_DESGL_PER(@V_FECHA_INI,@V_FECHA_FIN,@V_ALMACEN_ID,@V_TIPO_VENTA,@V_VENTA_MIN,");
            Sqls.AppendLine("@V_TIPO_DESGLOSE, @V_PROCESO_ID,@V_INCL_PV) A");
            // Descending order on VENTA_IMPORTE with FIRST @MAXIMO keeps the largest amounts. For
            // example, a maximum of 10 gives the top ten breakdown rows.
            Sqls.AppendLine("ORDER BY VENTA_IMPORTE DESC ");
            // Every parameter is bound again for the new statement, including the fresh ProcesoId.
            ASesionBD.SetQuery(Sqls.ToString());
            ASesionBD.SetQueryParam("MAXIMO", AConsulta.NumMaximoElementos);
            ASesionBD.SetQueryParam("V_FECHA_INI", FechaInicial);
            ASesionBD.SetQueryParam("V_FECHA_FIN", FechaFinal);
            ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
            ASesionBD.SetQueryParam("V_TIPO_VENTA", TipoVenta);
            ASesionBD.SetQueryParam("V_VENTA_MIN", 0);
            ASesionBD.SetQueryParam("V_TIPO_DESGLOSE", TipoDesglose);
            ASesionBD.SetQueryParam("V_PROCESO_ID", ProcesoId);
            ASesionBD.SetQueryParam("V_INCL_PV", DatosPdV);
            // TblDesglose is filled last. Both tables and the resolved dates are the method's only
            // output.
            AConsulta.TblDesglose = ASesionBD.EjecutarQueryVista();

        }

        /// <summary>
        /// Runs the stored procedure GET_REPORTE_ID and reads its REPORTE_ID output parameter. It
        /// turns that output into an int by calling ToString and then OpcStrToInt. The output
        /// parameter must be registered with SetQueryParamReturn before EjecutarQueryProcedure
        /// runs, or it cannot be read afterwards.
        /// </summary>
        private int GetReporteId(TmspSesionBD ASesionBD)
        {
            StringBuilder Sql = new StringBuilder();
            Sql.AppendLine("EXECUTE PROCEDURE GET_REPORTE_ID ");
            ASesionBD.SetQuery(Sql.ToString());
            ASesionBD.SetQueryParamReturn("REPORTE_ID");
            ASesionBD.EjecutarQueryProcedure();
            return TmspOpcion.OpcStrToInt(ASesionBD.GetQueryParamReturn("REPORTE_ID").ToString());
        }
    }
}
