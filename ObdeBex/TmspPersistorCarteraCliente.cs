/*
 * Reads one customer's receivables data through the "Empresa" session. GetPeriodosSaldos returns
 * six aging buckets, with a second database call when the overdue and upcoming period lengths
 * differ. GetCargosDelCliente returns the customer's charges as of the server's date, ordered by
 * delay. Each method configures and starts its own transaction and commits it on success. On any
 * exception it rolls back and rethrows a TmspExceptionBaseDatos that carries the original message.
 */
using System;
using System.Text;

using BrilalinComun;
using System.Data;
using System.Data.Common;

namespace ObdeBex
{
    class TmspPersistorCarteraCliente : TmspPersistor
    {
        public TmspPersistorCarteraCliente()
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }

        /// <summary>
        /// The array holds overdue periods 1 to 3 at indexes 0 to 2 and upcoming periods 1 to 3 at
        /// indexes 3 to 5. The end date comes from the database server's clock, not the local one.
        /// </summary>
        public decimal[] GetPeriodosSaldos(TmspCarteraCliente ACarteraCliente)
        {
            decimal[] lArrayResultado = new decimal[6];
            try
            {
                ConfigTransaction();
                FSesionBD.StartTransaction(this);
                StringBuilder lStrSQL = new StringBuilder();
                lStrSQL.AppendLine("SELECT * ");
                lStrSQL.AppendLine("FROM ORSP_CL_ANTSAL_CLI_EX (@V_CLIENTE_ID, '01/01/1900', ");
                lStrSQL.AppendLine("@V_FECHA_FIN, ");
                lStrSQL.AppendLine("@V_DIAS_PERIODO, 'N', 'S') ");

                FSesionBD.SetQuery(lStrSQL.ToString());
                FSesionBD.SetQueryParamAsId("V_CLIENTE_ID", ACarteraCliente.Cliente.Id);
                FSesionBD.SetQueryParam("V_FECHA_FIN", TmspInfoServerBd.GetFechaHoraServer().Date);
                FSesionBD.SetQueryParam("V_DIAS_PERIODO", ACarteraCliente.DiasPeriodoVencido);

                DbDataReader lTabla = FSesionBD.EjecutarQuery();
                // Only the first row of the reader is used. Each value is converted through its
                // string form with decimal.Parse.
                lTabla.Read();
                lArrayResultado[0] = decimal.Parse(lTabla["SALDO_VENCIDO_PER1"].ToString());
                lArrayResultado[1] = decimal.Parse(lTabla["SALDO_VENCIDO_PER2"].ToString());
                lArrayResultado[2] = decimal.Parse(lTabla["SALDO_VENCIDO_PER3"].ToString());
                lArrayResultado[3] = decimal.Parse(lTabla["SALDO_X_VENCER_PER1"].ToString());
                lArrayResultado[4] = decimal.Parse(lTabla["SALDO_X_VENCER_PER2"].ToString());
                lArrayResultado[5] = decimal.Parse(lTabla["SALDO_X_VENCER_PER3"].ToString());
                lTabla.Close();

                if (ACarteraCliente.DiasPeriodoVencido == ACarteraCliente.DiasPeriodoxVencer)
                {     // Si los días de periodo vencido y por vencer son iguales, no hacemos otra llamada al SP
                    FSesionBD.CommitTransaction(this);
                    return lArrayResultado;
                }

                // The second call reuses the query text and the other parameters, changes only the
                // period length, and overwrites only indexes 3 to 5. For example, with 30 overdue
                // days and 15 upcoming days, indexes 0 to 2 come from the 30-day run and indexes 3
                // to 5 come from the 15-day run.
                FSesionBD.SetQueryParam("V_DIAS_PERIODO", ACarteraCliente.DiasPeriodoxVencer);
                lTabla = FSesionBD.EjecutarQuery();
                lTabla.Read();

                lArrayResultado[3] = decimal.Parse(lTabla["SALDO_X_VENCER_PER1"].ToString());
                lArrayResultado[4] = decimal.Parse(lTabla["SALDO_X_VENCER_PER2"].ToString());
                lArrayResultado[5] = decimal.Parse(lTabla["SALDO_X_VENCER_PER3"].ToString());
                lTabla.Close();
                FSesionBD.CommitTransaction(this);
                return lArrayResultado;
            }
            catch (Exception ex)
            {
                // Every exception type is rolled back and wrapped. Only its message is carried
                // into the new exception.
                FSesionBD.RollbackTransaction(this);
                throw new TmspExceptionBaseDatos("No fue posible obtener el desglose de saldos. " + ex.Message, 0, "TmspPersistorCarteraCliente.GetPeriodosSaldos");
            }
        }

        /// <summary>
        /// Charges come from CARGOS_CLIENTE for the server's current date. Negative delays are
        /// clamped to 0 in SQL, and each charge is joined to its document for the folio and the
        /// concept abbreviation. Rows are sorted by ATRASO, largest first.
        /// </summary>
        public DataTable GetCargosDelCliente(TmspCarteraCliente ACarteraCliente)
        {
            DataTable lDt;

            try
            {
                ConfigTransaction();
                FSesionBD.StartTransaction(this);

                StringBuilder lStrSQL = new StringBuilder();
                lStrSQL.AppendLine("SELECT A.DOCTO_CC_ID as CARGO_ID, A.FECHA_VENCIMIENTO,");
                lStrSQL.AppendLine("A.SALDO_CARGO, B.FOLIO, (CASE WHEN A.ATRASO < 0 THEN 0 ELSE A.ATRASO END) AS ATRASO, C.NOMBRE_ABREV as NOMBRE_CONCEPTO ");
                lStrSQL.AppendLine("FROM CARGOS_CLIENTE(@V_CLIENTE_ID,@V_FECHA_INI,");
                lStrSQL.AppendLine("@V_FECHA_FIN, 'N', 'S') A");
                lStrSQL.AppendLine("LEFT JOIN DOCTOS_CC B ON A.DOCTO_CC_ID = B.DOCTO_CC_ID");
                lStrSQL.AppendLine("LEFT JOIN CONCEPTOS_CC C ON B.CONCEPTO_CC_ID = C.CONCEPTO_CC_ID ");
                lStrSQL.AppendLine("ORDER BY ATRASO DESC");

                FSesionBD.SetQuery(lStrSQL.ToString());
                FSesionBD.SetQueryParamAsId("V_CLIENTE_ID", ACarteraCliente.Cliente.Id);
                // The start and end dates are both the server's date, so the window covers that
                // single day.
                FSesionBD.SetQueryParam("V_FECHA_INI", TmspInfoServerBd.GetFechaHoraServer().Date);
                FSesionBD.SetQueryParam("V_FECHA_FIN", TmspInfoServerBd.GetFechaHoraServer().Date);
                lDt = FSesionBD.EjecutarQueryVista();
                FSesionBD.CommitTransaction(this);
            }
            catch (Exception ex)
            {
                FSesionBD.RollbackTransaction(this);
                throw new TmspExceptionBaseDatos("No fue posible obtener la lista de cargos. " + ex.Message, 0, "TmspPersistorCarteraCliente.GetCargosDelCliente");
            }

            // This post-processing runs after the commit, on the in-memory table only. The added
            // column has no explicit type and holds each folio as formatted by FolioSinJustificar.
            lDt.Columns.Add("FOLIO_SIN_FORMATO");

            for (int i=0;i<lDt.Rows.Count;i++)
            {
                // A NULL delay from the SQL CASE is replaced by 0.
                if (lDt.Rows[i]["ATRASO"] == DBNull.Value)
                {
                    lDt.Rows[i]["ATRASO"] = 0;
                }

                lDt.Rows[i]["FOLIO_SIN_FORMATO"] = TmspFormatos.FolioSinJustificar(lDt.Rows[i]["FOLIO"].ToString());
            }

            return lDt;
        }
    }
}
