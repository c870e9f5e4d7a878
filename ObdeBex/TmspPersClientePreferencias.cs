/*
 * Loads and saves a customer's preferred payment form for system key 'cc' in
 * FORMAS_COBRO_CLIENTES, using the "Empresa" session. Recuperar reads either the row flagged as
 * last used or the row for a requested form. It copies account number, form id and bank into
 * ClientePreferencias, or calls Inicializar when nothing matches. Guardar clears the last-used
 * flag, deletes any row for the same form, generates a new id and inserts a fresh row flagged as
 * last used, all in one transaction. Recuperar by id and Eliminar always throw.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using BrilalinComun;
using ApiBrilalinDotNetExt;
using BrilalinComun.TmspCommon;

namespace ObdeBex
{
	public class
		TmspPersClientePreferencias : TmspPersistor
    {
        #region Propiedades

        /// <summary>
        /// Object read and written by this persistor; Recuperar and Guardar both require it to be
        /// set with a nonzero IdCliente.
        /// </summary>
        public TmspClientePreferencias
            ClientePreferencias { get; set; }

        #endregion

		public
			TmspPersClientePreferencias(
            TmspClientePreferencias AClientePreferencias) : base()
		{
			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            ClientePreferencias = AClientePreferencias;
		}

        public override void
            Recuperar()
        {
            if (ClientePreferencias == null)
            {
                throw new ApplicationException("El objeto de preferencias " +
                                               "de cliente no ha sido " +
                                               "asignado. No es posible " +
                                               "recuperarlo.");
            }

            if (ClientePreferencias.IdCliente == 0)
            {
                throw new ApplicationException("El objeto de preferencias " +
                                               "de cliente no tiene un ID de " +
                                               "cliente asignado. No es " +
                                               "posible recuperarlo.");
            }

            // When FSesionBD.TranUnica() returns true, this method neither starts, commits nor
            // rolls back a transaction and runs its query in the session as it stands.
            bool vUsuarioUsaTransaccion = (!(FSesionBD.TranUnica()));
            try
            {
                if (vUsuarioUsaTransaccion)
                {
                    FSesionBD.SetTransactionType
                        (TmspTransactionType.ttpTransaccionLocal, false);
                    FSesionBD.StartTransaction(this);
                }

                // An IdFormaCobroAConsultar of 0 selects the row flagged ULT_UTILIZADA = 'S'; any
                // other value selects the row for that form whatever its flag. FIRST 1 limits
                // either query to one row.
                StringBuilder vSqlStr = new StringBuilder();
                // Buscamos las preferencias del cliente
                if (ClientePreferencias.IdFormaCobroAConsultar == 0)
                {
                    // Como no se asignó ID de forma de cobro, buscamos la última utilizada
                    vSqlStr.AppendLine("SELECT FIRST 1 * FROM FORMAS_COBRO_CLIENTES A ");
                    vSqlStr.AppendLine("WHERE A.CLIENTE_ID = @V_CLIENTE ");
                    vSqlStr.AppendLine("AND A.ULT_UTILIZADA = 'S' ");
                    vSqlStr.AppendLine("AND A.CLAVE_SISTEMA = 'cc'");

                    FSesionBD.SetQuery(vSqlStr.ToString());

                    FSesionBD.SetQueryParam("V_CLIENTE", ClientePreferencias.IdCliente);
                }
                else
                {
                    vSqlStr.AppendLine("SELECT FIRST 1 * FROM FORMAS_COBRO_CLIENTES A ");
                    vSqlStr.AppendLine("WHERE A.CLIENTE_ID = @V_CLIENTE ");
                    vSqlStr.AppendLine("AND A.CLAVE_SISTEMA = 'cc' ");
                    vSqlStr.AppendLine("AND A.FORMA_COBRO_ID = @V_FORMA_COBRO_ID");

                    FSesionBD.SetQuery(vSqlStr.ToString());

                    FSesionBD.SetQueryParam("V_CLIENTE", ClientePreferencias.IdCliente);
                    FSesionBD.SetQueryParam("V_FORMA_COBRO_ID", ClientePreferencias.IdFormaCobroAConsultar);
                }

                DataTable vDt = FSesionBD.EjecutarQueryVista();

                // A null table or no matching row calls ClientePreferencias.Inicializar instead of
                // copying columns.
                if (vDt == null || vDt.Rows.Count < 1)
                {
                    ClientePreferencias.Inicializar();
                }
                else
                {
                    // A NULL NUM_CTA_PAGO becomes an empty string through DBNull's ToString, and a
                    // NULL BANCO_ID becomes 0; these are the same values Guardar writes back as
                    // NULL. FORMA_COBRO_ID is parsed with TmspOpcion.OpcStrToInt.
                    ClientePreferencias.NumCuentaPago = vDt.Rows[0]["NUM_CTA_PAGO"].ToString();
                    ClientePreferencias.IdFormaCobroPreferencia = TmspOpcion.OpcStrToInt(vDt.Rows[0]["FORMA_COBRO_ID"].ToString());
                    ClientePreferencias.BancoOrigId = vDt.Rows[0]["BANCO_ID"] == DBNull.Value ? 0 : Convert.ToInt32(vDt.Rows[0]["BANCO_ID"]);
                }

                if (vUsuarioUsaTransaccion)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                // Only ApplicationException leads to a rollback, and only when this method started
                // the transaction; the exception is rethrown either way.
                if (vUsuarioUsaTransaccion)
                {
                    FSesionBD.RollbackTransaction(this);
                }
                throw;
            }
        }

        /// <summary>
        /// Lookup by id is not supported, and every call throws ApplicationException.
        /// </summary>
        public override void
            Recuperar(
            int AElementoId)
        {
            throw new ApplicationException("La recuperación con ID no está " +
                                           "implementada para este persistor.");
        }

        public override void
            Guardar()
        {
            if (ClientePreferencias == null)
            {
                throw new ApplicationException("El objeto de preferencias " +
                                               "de cliente no ha sido " +
                                               "asignado. No es posible " +
                                               "recuperarlo.");
            }

            if (ClientePreferencias.IdCliente == 0)
            {
                throw new ApplicationException("El objeto de preferencias " +
                                               "de cliente no tiene un ID de " +
                                               "cliente asignado. No es " +
                                               "posible recuperarlo.");
            }

            try
            {
                // One unique transaction covers the update, delete, id generation and insert, so
                // they are committed together at the end.
                FSesionBD.SetTransactionType
                    (TmspTransactionType.ttpTransaccionUnica, false);
                FSesionBD.StartTransaction(this);

                // Removemos la bandera de ultima utilizada en las formas de cobro previamente seteadas
                StringBuilder vSqlStr = new StringBuilder();
                // Clearing the flag on every 'cc' row of the customer first leaves the row
                // inserted below as the only one marked 'S'. That is the row Recuperar finds when
                // no form id is given.
                vSqlStr.AppendLine("UPDATE FORMAS_COBRO_CLIENTES SET ULT_UTILIZADA = 'N' ");
                vSqlStr.AppendLine("WHERE CLIENTE_ID = @V_CLIENTE AND CLAVE_SISTEMA = 'cc'");

                FSesionBD.SetQuery(vSqlStr.ToString());
                FSesionBD.SetQueryParam("V_CLIENTE", ClientePreferencias.IdCliente);

                FSesionBD.EjecutarQueryUpdate();

                // Removemos la forma de pago si ya está en la tabla, para mover la referencia
                // a la tabla del FOREIGN KEY
                vSqlStr = new StringBuilder();
                // With the old row for this customer and form removed, the insert below leaves
                // exactly one such 'cc' row.
                vSqlStr.AppendLine("DELETE FROM FORMAS_COBRO_CLIENTES WHERE ");
                vSqlStr.AppendLine("CLIENTE_ID = @V_CLIENTE_ID AND FORMA_COBRO_ID = ");
                vSqlStr.AppendLine("@V_FORMA_COBRO_ID AND CLAVE_SISTEMA = 'cc'");

                FSesionBD.SetQuery(vSqlStr.ToString());
                FSesionBD.SetQueryParam("V_CLIENTE_ID", ClientePreferencias.IdCliente);
                FSesionBD.SetQueryParam("V_FORMA_COBRO_ID", ClientePreferencias.IdFormaCobroPreferencia);

                FSesionBD.EjecutarQueryUpdate();

                // Generamos el folio de la tabla padre
                vSqlStr = new StringBuilder();
                // GEN_DOCTO_ID returns DOCTO_ID through the output parameter, and that value
                // becomes FORMA_COBRO_CLI_ID of the new row.
                vSqlStr.AppendLine("EXECUTE PROCEDURE GEN_DOCTO_ID ");
                FSesionBD.SetQuery(vSqlStr.ToString());
                FSesionBD.SetQueryParamReturn("DOCTO_ID");
                FSesionBD.EjecutarQueryProcedure();

                int vDoctoId = TmspOpcion.OpcStrToInt(
                    FSesionBD.GetQueryParamReturn("DOCTO_ID").ToString()
                    );

                // Insertamos el nuevo registro para la forma de cobro preferida del cliente
                vSqlStr = new StringBuilder();
                // Example: customer 15 saving form 4 with an empty account, bank 0 and a generated
                // id of 901 inserts (15, 4, 'cc', NULL, 'S', 901, NULL). A later Recuperar with
                // form id 0 then returns form 4, account "" and bank 0.
                vSqlStr.AppendLine("INSERT INTO FORMAS_COBRO_CLIENTES (CLIENTE_ID, FORMA_COBRO_ID, ");
                vSqlStr.AppendLine("CLAVE_SISTEMA, NUM_CTA_PAGO, ULT_UTILIZADA, FORMA_COBRO_CLI_ID, BANCO_ID) ");
                vSqlStr.AppendLine("VALUES (@V_CLIENTE_ID, @V_FORMA_COBRO_ID, 'cc', @V_NUM_CTA_PAGO, ");
                vSqlStr.AppendLine("'S', @V_DOCTO_ID, @V_BANCO_ID)");

                FSesionBD.SetQuery(vSqlStr.ToString());
                FSesionBD.SetQueryParam("V_CLIENTE_ID", ClientePreferencias.IdCliente);
                FSesionBD.SetQueryParam("V_FORMA_COBRO_ID", ClientePreferencias.IdFormaCobroPreferencia);
                // An empty account number is stored as NULL. A null NumCuentaPago does not equal
                // "" and is passed to SetQueryParam as it is. A BancoOrigId of 0 is likewise
                // stored as NULL.
                if (ClientePreferencias.NumCuentaPago == "")
                    FSesionBD.SetQueryParamToNull("V_NUM_CTA_PAGO");
                else
                    FSesionBD.SetQueryParam("V_NUM_CTA_PAGO", ClientePreferencias.NumCuentaPago);
                FSesionBD.SetQueryParam("V_DOCTO_ID", vDoctoId);
                if (ClientePreferencias.BancoOrigId == 0)
                    FSesionBD.SetQueryParamToNull("V_BANCO_ID");
                else
                    FSesionBD.SetQueryParam("V_BANCO_ID", ClientePreferencias.BancoOrigId);

                FSesionBD.EjecutarQueryUpdate();

                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {

                // Rolls back on ApplicationException and rethrows; here the rollback is
                // unconditional because this method always starts its own transaction.
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        /// <summary>
        /// Deletion is not supported, and every call throws ApplicationException.
        /// </summary>
        public override void
            Eliminar()
        {
            throw new ApplicationException("La eliminación no está implementada para este persistor.");
        }
    }

} // namespace ObdeBex
