using System;
using System.Text;
using BrilalinComun;
namespace DorreRel
{
	/// <summary>
	/// Reads one article's sales total for a date range into a TmspArticuloVentas. It requires an
	/// assigned object with a nonzero article id. It maps the sale type to a flag, runs a
	/// stored-procedure query inside a snapshot transaction on the "Empresa" session and writes the
	/// amount back. Reading by id, saving and deleting all throw.
	/// </summary>
	public class TmspPersArticuloVentas : TmspPersistor
	{
		public TmspArticuloVentas ArticuloVentas { get; set; }

		public TmspPersArticuloVentas(TmspArticuloVentas AArticuloVentas)
        {
            // Every instance uses the global session named "Empresa".
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
			ArticuloVentas = AArticuloVentas;
		}

		public override void Recuperar()
		{
			// Both checks fail before any transaction is opened.
			if(ArticuloVentas == null)
			{
				throw new ApplicationException("El objeto de ventas del artículo no ha sido asignado. No es posible recuperarlo.");
			}
			if(ArticuloVentas.ArticuloId == 0)
			{
                throw new ApplicationException("El objeto de ventas del artículo no tiene un ID de artículo asignado. No es posible recuperarlo.");
			}
			
            string TipoVenta;
            // Only gross sales send "B"; net and any other type send "N".
            if (ArticuloVentas.TipoVenta == TmspTiposComunesInventarios.TmspTipoVenta.tpvntBruta)
				TipoVenta = "B";
			else
				TipoVenta = "N";

            //iniciar transaccion
			try
			{
                // Snapshot isolation keeps the figures consistent while the procedure runs.
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttFirebirdSnapShotTable, false);
                FSesionBD.StartTransaction(this);

                StringBuilder Query = new StringBuilder();
              
                Query.Append("SELECT ");
                // Only the first-period amount is read, limited by FechaInicial and FechaFinal.
                // The other procedure arguments are fixed literals.
                Query.Append("A.VENTA_IMPORTE_PER1 AS VENTAS_NETAS ");
                Query.Append("FROM VENTA_ARTS_2PER(@V_FECHA_INICIAL, @V_FECHA_FINAL, '01-01-1000', ");
                Query.Append("NULL, @V_TIPO_VENTA, 'S') A ");
                Query.Append("WHERE ");
                // Filtering by article happens on the procedure's output, so an article with no
                // sales produces no row.
                Query.Append("A.ARTICULO_ID = @V_ARTICULO_ID");

                FSesionBD.SetQuery(Query.ToString());
                FSesionBD.SetQueryParam("V_FECHA_INICIAL", ArticuloVentas.FechaInicial);
                FSesionBD.SetQueryParam("V_FECHA_FINAL", ArticuloVentas.FechaFinal);
                FSesionBD.SetQueryParam("V_TIPO_VENTA", TipoVenta);
                FSesionBD.SetQueryParam("V_ARTICULO_ID", ArticuloVentas.ArticuloId);
                
                System.Data.Common.DbDataReader dbReader = FSesionBD.EjecutarQuery();

                if (!dbReader.Read())
                {
                    // With no row, Inicializar sets the amount to zero. It also resets
                    // FechaInicial, FechaFinal and TipoVenta to their defaults, replacing whatever
                    // the caller had set.
                    ArticuloVentas.Inicializar();
                }
                else
                {
                    // Only the first row is used; any further rows for the article are ignored.
                    ArticuloVentas.ImporteVentas = TmspOpcion.OpcStrToDecimal(dbReader["VENTAS_NETAS"].ToString());
                }

                dbReader.Close();

                //commit de la transaccion
                FSesionBD.CommitTransaction(this);
			}
			catch (ApplicationException)
			{
				FSesionBD.RollbackTransaction(this);
				throw;
			}
		}

		public override void Recuperar(int AElementoId) 
		{
			// Always throws; loading goes through the assigned TmspArticuloVentas.
			throw new ApplicationException("La recuperación con ID no está implementada para este persistor.");
		}

		public override void Guardar()
		{
			throw new ApplicationException("El guardado no está implementado para este  persistor.");
		}

		public override void Eliminar()
		{
			throw new ApplicationException("La eliminación no está implementada para este persistor.");
		}
	}
	

}
