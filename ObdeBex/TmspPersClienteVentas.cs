/*
 * Reads one customer's gross or net sales amount for a date range from VENTA_CLIS_2PER into
 * ClienteVentas.ImporteVentas. The read runs inside a local transaction on the "Empresa" session.
 * Recuperar by id, Guardar and Eliminar always throw.
 */
using System;
using System.Data.Common;
using System.Text;
using BrilalinComun;
using ApiBrilalinDotNetExt;
using BrilalinComun.TmspCommon;

namespace ObdeBex
{
	public class
		TmspPersClienteVentas : TmspPersistor
	{
        #region Propiedades

        /// <summary>
        /// Object whose ClienteId, dates and TipoVenta drive the query, and which receives the
        /// amount.
        /// </summary>
        public TmspClienteVentas
            ClienteVentas { get; set; }

        #endregion

		public
			TmspPersClienteVentas(
            TmspClienteVentas AClienteVentas)
            : base()
		{
			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            ClienteVentas = AClienteVentas;
		}

        public override void
            Recuperar()
        {
            // Both checks run before any transaction starts, so a missing object or a ClienteId of
            // 0 throws without touching the session.
            if (ClienteVentas == null)
            {
                throw new ApplicationException("El objeto de ventas al " +
                                               "cliente no ha sido " +
                                               "asignado. No es posible " +
                                               "recuperarlo.");
            }

            if (ClienteVentas.ClienteId == 0)
            {
                throw new ApplicationException("El objeto de ventas al " +
                                               "cliente no tiene un ID de " +
                                               "cliente asignado. No es " +
                                               "posible recuperarlo.");
            }

            string vTipoVenta;
            // tpvntBruta maps to "B"; any other TipoVenta value maps to "N".
            if (ClienteVentas.TipoVenta == TmspClienteVentas.TmspTipoVenta.tpvntBruta)
            {
                vTipoVenta = "B";
            }
            else
            {
                vTipoVenta = "N";
            }

            try
            {
                FSesionBD.SetTransactionType
                    (TmspTransactionType.ttpTransaccionLocal, false);
                FSesionBD.StartTransaction(this);

                StringBuilder vSqlStr = new StringBuilder();
                // Buscamos los datos del cliente proporcionado
                vSqlStr.Append("SELECT ");
                vSqlStr.Append("A.VENTA_IMPORTE_PER1 AS VENTAS ");
                // Only the VENTA_IMPORTE_PER1 column is read from VENTA_CLIS_2PER, filtered to the
                // one customer; the constant arguments are passed as written.
                vSqlStr.Append("FROM VENTA_CLIS_2PER(@FECHA_INICIAL, @FECHA_FINAL, '01-01-1000', ");
                vSqlStr.Append("NULL, @TIPO_VENTA, 'S') A ");
                vSqlStr.Append("WHERE ");
                vSqlStr.Append("A.CLIENTE_ID = @CLIENTE_ID");

                FSesionBD.SetQuery(vSqlStr.ToString());

                FSesionBD.SetQueryParam("FECHA_INICIAL", ClienteVentas.FechaInicial);
                FSesionBD.SetQueryParam("FECHA_FINAL", ClienteVentas.FechaFinal);
                FSesionBD.SetQueryParam("TIPO_VENTA", vTipoVenta);
                // The customer id is bound through SetQueryParamAsId, while the other three
                // parameters use SetQueryParam.
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", ClienteVentas.ClienteId);

                DbDataReader vDr = FSesionBD.EjecutarQuery();

                // Only the first row is read. With no row, Inicializar is called instead;
                // otherwise the amount text is parsed by TmspOpcion.OpcStrToDecimal. The reader is
                // closed before the commit.
                if (!vDr.Read())
                {
                    ClienteVentas.Inicializar();
                }
                else
                {
                    ClienteVentas.ImporteVentas = TmspOpcion.OpcStrToDecimal(vDr["VENTAS"].ToString());
                }

                vDr.Close();

                FSesionBD.CommitTransaction(this);
            }
            catch (Exception)
            {

                // Any exception rolls back the transaction and is rethrown.
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        /// <summary>
        /// Lookup by id, saving and deletion are not supported here, and each of these three always
        /// throws ApplicationException.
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
            throw new ApplicationException("El guardado no está implementado para " +
                                           "este  persistor.");
		}

        public override void
			Eliminar()
		{
            throw new ApplicationException("La eliminación no está implementada para este persistor.");
		}
	}

} // namespace ObdeBex
