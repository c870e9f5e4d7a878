/*
 * Reads one client's pending-to-credit balance into Monto. It runs a single query through a
 * TmspSesionBD inside a transaction. The session is either passed in or taken from the global
 * "Empresa" session. ClienteId must be set before ObtenerDatos is called. Monto holds the result
 * afterwards.
 */
using System;
using System.Text;
using BrilalinComun;
using System.Data.Common;

namespace ObdeBex
{
    public class TmspClienteSaldoPorAcreditar
    {
        protected TmspSesionBD FSesionBD;

        /// <summary>
        /// Starts at zero and changes only when ObtenerDatos reads a row, so it keeps its previous
        /// value if the query returns nothing.
        /// </summary>
        private decimal FMonto;


        public TmspSesionBD SesionBD
        {
            get
            {
                return FSesionBD;
            }
            set
            {
                FSesionBD = value;
            }
        }

        public int ClienteId { get; set; }

        public decimal Monto
        {
            get
            {
                return FMonto;
            }
        }

        public TmspClienteSaldoPorAcreditar()
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }

        public TmspClienteSaldoPorAcreditar(TmspSesionBD ASesion)
        {
            FSesionBD = ASesion;
        }

        public void ObtenerDatos()
        {
          
          try

           {
            // The transaction is configured and started before the query is built, and it is
            // committed only after the reader is closed.
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttWithCommit, false);
            FSesionBD.StartTransaction(this);
            StringBuilder lStr = new StringBuilder();
            lStr.Append("SELECT DISTINCT B.SALDO_FIN_XACR AS SALDO_XACR ");
            lStr.Append("FROM CLIENTES A ");
            // Passes the client id to the auxiliary routine with a date range from 01/01/1990 up
            // to the database server's current date, formatted as MM/dd/yyyy.
            lStr.Append("LEFT JOIN ORSP_CL_AUX_CLI_EX(A.CLIENTE_ID, '01/01/1990', '" + TmspInfoServerBd.GetFechaHoraServer().ToString("MM/dd/yyyy") + "', 'N','N','S') B ");
            lStr.Append(" ON A.CLIENTE_ID = B.CLIENTE_ID ");
            lStr.Append("WHERE A.CLIENTE_ID = @CLIENTE_ID ");
            FSesionBD.SetQuery(lStr.ToString());
            FSesionBD.SetQueryParamAsId("CLIENTE_ID", ClienteId);

            DbDataReader lReader = FSesionBD.EjecutarQuery();
            // Only the first row is read, and DISTINCT keeps repeated balances from producing
            // extra rows.
            if (lReader.Read())
            {
                FMonto = TmspOpcion.OpcStrToDecimal(lReader["SALDO_XACR"].ToString());
            }
            lReader.Close();
            FSesionBD.CommitTransaction(this);
           }
       catch (ApplicationException)
           {
            // Only ApplicationException rolls the transaction back, and it is then rethrown to the
            // caller.
            FSesionBD.RollbackTransaction(this);
                throw;
           }
        }
    }
}
