namespace LanraDor
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using ObdeBex;
    using BrilalinComun;


    /// <summary>
    /// Clase que se encarga de implementar la funcionalidad requerida para
    /// la obtención de información de los documentos del visor de pedidos
    /// </summary>
    public class TmspPersistorVisorPedidos : TmspPersistorVisor
    {
        // Referencia al visor de pedidos
        private readonly TmspVisorPedidos FVisorPedidos;

        /// <summary>
        /// Local currency, loaded once at construction. Every total is converted into it.
        /// </summary>
        private readonly TmspBoMoneda FMonedaLocal;
        

        /// <summary>Constructor de la clase</summary>
        public TmspPersistorVisorPedidos(TmspVisorPedidos AVisorPedidos)
            : base()
        {
            if (AVisorPedidos == null)
            {
                throw new TmspException("El visor de pedidos es nulo", 0,
                    string.Empty);
            }
            FVisorPedidos = AVisorPedidos;

            FMonedaLocal = new TmspBoMoneda();
            TmspPersistorMisc vWorker = new TmspPersistorMisc();
            // Building the visor already queries the database to find the local currency.
            FMonedaLocal.Recuperar(vWorker.GetMonedaLocalId(), false);
        }

        /// <summary>Asigna valor a las propiedades del visor</summary>
        public override void Recuperar()
        {
            StringBuilder vSqlMain = new StringBuilder();
            StringBuilder vCount = new StringBuilder();
            StringBuilder vSqlConds = new StringBuilder();
            StringBuilder vSqlGroups = new StringBuilder();
            TmspBoMoneda vBoMoneda = new TmspBoMoneda();

            // Reset before querying so totals from a previous call do not accumulate.
            FVisorPedidos.TotalImportePedidos = 0;
            
            // Call base
            base.Recuperar();

            // Limpia la información del visor
            FVisorPedidos.DataTableVisor = null;

            // Arma SQL de consulta
            vSqlMain.AppendLine("SELECT A.DOCTO_VE_ID, A.FECHA, B.NOMBRE, ");
            vSqlMain.AppendLine("A.FOLIO, A.ORDEN_COMPRA, A.FECHA_VIGENCIA_ENTREGA ");
            vSqlMain.AppendLine("FROM DOCTOS_VE A");
            vSqlMain.AppendLine("JOIN CLIENTES B ON (A.CLIENTE_ID = B.CLIENTE_ID)");

            // Filtro de tipo de documento (pedidos)
            vSqlConds.AppendLine("WHERE A.TIPO_DOCTO = 'P' ");
            
            // Si filtro de usuario activo está marcado
            if (FVisorPedidos.FiltroUsuarioActivo.ValorString == "1")
            {
                // The user name is compared in upper case on both sides, and single quotes are
                // doubled because it is embedded as an SQL literal.
                vSqlConds.Append("AND UPPER(A.USUARIO_CREADOR) = '");
                vSqlConds.Append(FVisorPedidos.FUsuarioActivo.ToUpper().Replace("'", "''"));
                vSqlConds.AppendLine("' ");
            }
            // Filtro de cliente
            if (TmspOpcion.OpcStrToInt(FVisorPedidos.FiltroCliente.ValorString) > 0)
            {
                // A client filter is added only for ids greater than 0.
                vSqlConds.AppendLine("AND ");
                vSqlConds.Append("A.CLIENTE_ID = ");
                vSqlConds.Append(TmspOpcion.OpcStrToInt(FVisorPedidos.FiltroCliente.ValorString));
            }

            // Filtro de estatus
            if (FVisorPedidos.FiltroPrincipal.ValorString != "T")
            {
                vSqlConds.AppendLine("AND ");
                // A null status becomes an empty literal, and quotes are doubled.
                vSqlConds.AppendLine("A.ESTATUS = '" + (FVisorPedidos.FiltroPrincipal.ValorString ?? string.Empty).Replace("'", "''") + "' ");
            }

            // Filtro de período
            if (FVisorPedidos.FiltroPeriodo.TipoPeriodo != TmspPeriodosVisor.TmspTipoPeriodo.prdrprtNinguno)
            {
                vSqlConds.AppendLine("AND ");
                vSqlConds.AppendLine(GetCondicionPeriodo(
                    FVisorPedidos.FiltroPeriodo, "FECHA", "DOCTOS_VE", "A", FVisorPedidos));
            }

            // Ordenamiento
            vSqlGroups.AppendLine(" ORDER BY A.FECHA, B.NOMBRE, A.MONEDA_ID, A.DOCTO_VE_ID ");

            // Asigna query principal
            FSesionBD.SetQuery(vSqlMain + vSqlConds.ToString() + vSqlGroups);

            // One read transaction covers the grid query, the currency list and the per-currency
            // sums.
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Read);
            FSesionBD.StartTransaction(this); 

            // Recupera los registros del visor
            FVisorPedidos.DataTableVisor = FSesionBD.EjecutarQueryVista();

            
            // Identifica la moneda de los documentos filtrados
            vCount.AppendLine("SELECT DISTINCT(A.MONEDA_ID) ");
            vCount.AppendLine("FROM DOCTOS_VE A");
            // The same conditions are reused so that the currencies and totals cover exactly the
            // rows shown in the grid. They reference alias A, so every query that reuses them must
            // alias DOCTOS_VE as A.
            vCount.AppendLine(vSqlConds.ToString());
            vCount.AppendLine("ORDER BY MONEDA_ID ");

            // Ejecuta la consulta para determinar las monedas que se usaron
            FSesionBD.SetQuery(vCount.ToString());
            // This reader stays open while the per-currency sum queries run on the same session.
            DbDataReader vDrMoneda = FSesionBD.EjecutarQuery();

            while (vDrMoneda.Read())
            {
                // Arma la consulta para verificar el monto de los documentos filtrados
                vSqlMain = new StringBuilder();
                // Document total = net + taxes - retentions, for example 1000 + 160 - 10 = 1150.
                vSqlMain.AppendLine("SELECT SUM(IMPORTE_NETO + TOTAL_IMPUESTOS - ");
                vSqlMain.AppendLine("TOTAL_RETENCIONES) AS MONTO_PEDIDOS ");
                vSqlMain.AppendLine("FROM DOCTOS_VE A ");
                vSqlMain.AppendLine(vSqlConds.ToString());
                vSqlMain.AppendLine("AND MONEDA_ID = @MONEDA_ID");
                FSesionBD.SetQuery(vSqlMain.ToString());
                FSesionBD.SetQueryParamAsId("MONEDA_ID", Convert.ToInt32(vDrMoneda["MONEDA_ID"]));

                // Recupera los registros del visor
                DataTable vTableMonto = FSesionBD.EjecutarQueryVista();
                if (vTableMonto != null && vTableMonto.Rows.Count > 0)
                {
                    foreach (DataRow vRow in vTableMonto.Rows)
                    {
                        vBoMoneda.Recuperar(Convert.ToInt32(vDrMoneda["MONEDA_ID"]), false);

                        // Convierte el monto a moneda local
                        FVisorPedidos.TotalImportePedidos += TmspConversionCantidadMoneda.ConvierteImporte(
                            TmspOpcion.OpcStrToDecimal(vRow["MONTO_PEDIDOS"].ToString()), vBoMoneda,
                            TmspInfoServerBd.GetFechaHoraServer().Date, FMonedaLocal);
                    }
                }
                else
                {
                    FVisorPedidos.TotalImportePedidos = 0;
                }
            }
            // The currency reader is closed before the commit.
            vDrMoneda.Close();

            FSesionBD.CommitTransaction(this);
        }
    }

}
