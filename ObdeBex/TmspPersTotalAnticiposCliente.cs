/*
 * Reads a customer's advance-payment balance from the database function CALC_SALDO_ANTICIPOS_CLI
 * and stores it, with the customer id, in the TmspTotalAnticiposCliente passed to the constructor.
 * The caller supplies the session. Recuperar runs the query inside a local transaction on that
 * session, commits on success, and on any failure rolls back and rethrows.
 */
using System;
using System.Data.Common;
using System.Text;
using BrilalinComun;

namespace ObdeBex
{
    public class TmspPersTotalAnticiposCliente : TmspPersistor
    {
        public TmspTotalAnticiposCliente TotalAnticipos { get; set; }

        /// <summary>
        /// Constructor de la clase TmspPersTotalAnticiposCliente.
        /// </summary>
        /// <param name="ATotalAnticipos">El objeto de negocios "TotalAnticipos" del cliente e importe actualizado con la subclase "TmspTotalAnticiposCliente".</param>
        public TmspPersTotalAnticiposCliente(TmspTotalAnticiposCliente ATotalAnticipos, TmspSesionBD ASesionBd)
        {
            FSesionBD = ASesionBd;
            this.TotalAnticipos = ATotalAnticipos;
        }

        /// <summary>
        /// Calcula el saldo de anticipos del cliente en la BD y lo asigna a la subclase "TmspTotalAnticiposCliente".
        /// </summary>
        public void Recuperar(int AClienteId, DateTime AFechaCorte, bool AIncluirXLib)
        {
            // A zero id is rejected before the transaction starts, so this case needs no rollback.
            if (AClienteId == 0)
                throw new ApplicationException("No se ha indicado el id del ciente del cual se va a recuperar el total de anticipos.");
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttLocal, false);
                FSesionBD.StartTransaction(this);

                var lSql = new StringBuilder();

                lSql.AppendLine("SELECT SALDO_ANTICIPOS ");
                lSql.AppendLine("FROM CALC_SALDO_ANTICIPOS_CLI(@CLIENTE_ID, @FECHA_CORTE, @INCLUIR_X_LIB)");

                FSesionBD.SetQuery(lSql.ToString());
                FSesionBD.SetQueryParam("CLIENTE_ID", AClienteId);
                FSesionBD.SetQueryParam("FECHA_CORTE", AFechaCorte);
                
                // The function receives the flag as the text 'S' or 'N', not as a boolean.
                if (AIncluirXLib)
                {
                    FSesionBD.SetQueryParam("INCLUIR_X_LIB", "S");
                }
                else
                {
                    FSesionBD.SetQueryParam("INCLUIR_X_LIB", "N");
                }
                
                DbDataReader drAnticipos = FSesionBD.EjecutarQuery();

                // If several rows come back, the last row's value is the one kept. If none come
                // back, SaldoAnticipos keeps whatever value it already had.
                while(drAnticipos.Read())
                {
                    TotalAnticipos.SaldoAnticipos = drAnticipos.GetDecimal(0);
                }
                drAnticipos.Close();
                FSesionBD.CommitTransaction(this);
                // IdCliente is set only after the commit, so a failed read leaves the previous id
                // on the object.
                TotalAnticipos.IdCliente = AClienteId;
            }
            catch
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

    }
}
