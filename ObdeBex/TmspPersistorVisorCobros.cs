/*
 * Lists collection documents (receivable documents of nature 'R') for a TmspVisorCobros and totals
 * their amounts in local currency. The constructor resolves the local currency once. Recuperar
 * builds one WHERE clause from the viewer's filters and runs the list query. It then reuses the
 * same clause in an aggregate grouped by date and currency, converts each group to local currency
 * at its date, and adds it to TotalImporteCobros. AsignarParametrosCondiciones is called after
 * each SetQuery so both queries get the clause's parameters.
 */
using System;
using System.Data.Common;
using System.Text;
using BrilalinComun;

namespace ObdeBex
{
    public class TmspPersistorVisorCobros : TmspPersistorVisor
    {
        private readonly TmspVisorCobros FVisorCobros;
        /// <summary>
        /// Local currency resolved once in the constructor and used as the conversion target for
        /// every group.
        /// </summary>
        private readonly TmspBoMoneda FMonedaLocal ;

        public TmspPersistorVisorCobros(TmspVisorCobros AVisorCobros)
        {
            if (AVisorCobros == null)
                throw new TmspException("El visor de cobros es nulo");

            FVisorCobros = AVisorCobros;

            FMonedaLocal = new TmspBoMoneda();

            //Recupera la moneda local
            var persistorMisc = new TmspPersistorMisc();

            FMonedaLocal.Recuperar(persistorMisc.GetMonedaLocalId(), false);
        }

        public override void Recuperar()
        {
            var SqlPrincipal = new StringBuilder();
            var SqlCondiciones = new StringBuilder();
            var SqlOrden = new StringBuilder();
            StringBuilder sqlImporteCobros = new StringBuilder();
            TmspBoMoneda monedaCobro = new TmspBoMoneda();

            // Reset first so the total starts from zero on every refresh.
            FVisorCobros.TotalImporteCobros = 0;

            base.Recuperar();

            FVisorCobros.DataTableVisor = null;

            SqlPrincipal.AppendLine("SELECT A.DOCTO_CC_ID, A.FECHA, C.NOMBRE ");
            SqlPrincipal.AppendLine("FROM DOCTOS_CC A");
            SqlPrincipal.AppendLine("JOIN CLIENTES C ON (A.CLIENTE_ID = C.CLIENTE_ID)");

            SqlCondiciones.AppendLine("WHERE A.NATURALEZA_CONCEPTO ='R'");

            // Value '1' restricts the list to documents created by the active user, compared in
            // upper case on both sides.
            if (FVisorCobros.FiltroUsuarioActivo.ValorString == "1")
            {
                SqlCondiciones.AppendLine("AND ");
                SqlCondiciones.Append("UPPER(A.USUARIO_CREADOR) = @USUARIO_CREADOR");
                SqlCondiciones.AppendLine(" ");
            }

            // A customer filter above zero is appended as a literal number. The viewer's default
            // of '-1' leaves all customers.
            if (TmspOpcion.OpcStrToInt(FVisorCobros.FiltroCliente.ValorString) > 0)
            {
                SqlCondiciones.AppendLine("AND ");
                SqlCondiciones.Append("A.CLIENTE_ID = ");
                SqlCondiciones.AppendLine(TmspOpcion.OpcStrToInt(FVisorCobros.FiltroCliente.ValorString).ToString());
            }

            // Principal 'T' shows all documents and 'C' only canceled ones. Any other value
            // becomes the ESTATUS parameter and excludes canceled documents.
            if (FVisorCobros.FiltroPrincipal.ValorString != "T" && FVisorCobros.FiltroPrincipal.ValorString != "C")
            {
                SqlCondiciones.AppendLine("AND ");
                SqlCondiciones.AppendLine("A.ESTATUS = @ESTATUS ");
                SqlCondiciones.AppendLine("AND ");
                SqlCondiciones.AppendLine("A.CANCELADO = 'N' ");
            }

            if (FVisorCobros.FiltroPrincipal.ValorString == "C")
            {
                SqlCondiciones.AppendLine("AND ");
                SqlCondiciones.AppendLine("A.CANCELADO = 'S' ");
            }

            // Period type 0 means no date restriction. Otherwise the condition text comes from
            // GetCondicionPeriodo on column FECHA of alias A.
            if (FVisorCobros.FiltroPeriodo.TipoPeriodo != 0)
            {
                SqlCondiciones.AppendLine("AND ");
                SqlCondiciones.AppendLine(GetCondicionPeriodo(FVisorCobros.FiltroPeriodo, "FECHA", "DOCTOS_CC",
                                                              "A", FVisorCobros));
            }

            SqlOrden.AppendLine("ORDER BY A.FECHA, C.NOMBRE");

            FVisorCobros.DataTableVisor = null;

            FSesionBD.SetQuery(SqlPrincipal + SqlCondiciones.ToString() + SqlOrden);
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttLocal, false);
            FSesionBD.StartTransaction(this);
            AsignarParametrosCondiciones();

            FVisorCobros.DataTableVisor = FSesionBD.EjecutarQueryVista();

            #region Importe cobros

            sqlImporteCobros.AppendLine("SELECT A.FECHA, C.MONEDA_ID, ");
            sqlImporteCobros.AppendLine("SUM(B.IMPORTE + B.IMPUESTO) AS IMPORTE_COBRO ");
            sqlImporteCobros.AppendLine("FROM DOCTOS_CC A ");
            sqlImporteCobros.AppendLine("JOIN IMPORTES_DOCTOS_CC B ");
            sqlImporteCobros.AppendLine("ON (A.DOCTO_CC_ID = B.DOCTO_CC_ID) ");
            sqlImporteCobros.AppendLine("JOIN CLIENTES C ");
            sqlImporteCobros.AppendLine("ON (A.CLIENTE_ID = C.CLIENTE_ID) ");
            // Reuses the list's conditions so the total covers the same documents as the visible
            // rows.
            sqlImporteCobros.AppendLine(SqlCondiciones.ToString());
            sqlImporteCobros.AppendLine("GROUP BY A.FECHA, C.MONEDA_ID ");
            FSesionBD.SetQuery(sqlImporteCobros.ToString());
            // Bound again for the second query, with the same values as for the first.
            AsignarParametrosCondiciones();

            DbDataReader drCobros = FSesionBD.EjecutarQuery();

            //Suma el importe de los cobros
            while (drCobros.Read())
            {
                // One currency object is reloaded for each row, and each group is converted at its
                // own date. For example, 100 in a foreign currency on two different dates can add
                // two different local amounts.
                monedaCobro.Recuperar(((int)drCobros["MONEDA_ID"]), false);
                FVisorCobros.TotalImporteCobros +=
                    TmspConversionCantidadMoneda.ConvierteImporte(
                        TmspOpcion.OpcStrToDecimal(drCobros["IMPORTE_COBRO"].ToString()),
                        monedaCobro,
                        (DateTime)drCobros["FECHA"],
                        FMonedaLocal);
            }
            drCobros.Close();
            #endregion Importe cobros

            // Committed only after both the list and the total have been read.
            FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// Asigna los parámetros de las condiciones de filtrado a la consulta actual.
        /// </summary>
        private void AsignarParametrosCondiciones()
        {
            if (FVisorCobros.FiltroUsuarioActivo.ValorString == "1")
            {
                FSesionBD.SetQueryParam("USUARIO_CREADOR", FVisorCobros.FUsuarioActivo.ToUpper());
            }

            if (FVisorCobros.FiltroPrincipal.ValorString != "T" && FVisorCobros.FiltroPrincipal.ValorString != "C")
            {
                FSesionBD.SetQueryParam("ESTATUS", FVisorCobros.FiltroPrincipal.ValorString);
            }
        }
    }
}
