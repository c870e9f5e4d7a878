using System;
using System.Data.Common;
using System.Text;
using BrilalinComun;

namespace DorreRel
{
	/// <summary>
	/// Reads one article's purchase total for a date range into a TmspArticuloCompras. It requires
	/// an assigned object with a nonzero article id. It maps the purchase type to a flag, calls a
	/// purchases procedure inside a snapshot transaction on the "Empresa" session and writes
	/// COMPRA_IMPORTE back. Reading by id, saving and deleting all throw.
	/// </summary>
	public class TmspPersArticuloCompras : TmspPersistor
	{
		public TmspArticuloCompras ArticuloCompras { get; set; }

		public TmspPersArticuloCompras(TmspArticuloCompras AArticuloCompras)
        {
            // Every instance uses the global session named "Empresa".
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            ArticuloCompras = AArticuloCompras;
        }

		public override void Recuperar()
		{
			// These checks throw before any transaction starts.
			if(ArticuloCompras == null)
			{
				throw new ApplicationException("El objeto de compras del artículo no ha sido asignado. No es posible recuperarlo.");
			}
			if(ArticuloCompras.ArticuloId == 0)
			{
                throw new ApplicationException("El objeto de compras del artículo no tiene un ID de artículo asignado. No es posible recuperarlo.");
			}
			
            string TipoCompra;
            // Only gross purchases send "B"; all other types send "N".
            if (ArticuloCompras.TipoCompra == TmspTiposComunesInventarios.TmspTipoCompra.tpcmprBruta)
				TipoCompra = "B";
			else
				TipoCompra = "N";

            //iniciar transaccion
			try
			{
                // A snapshot transaction keeps the procedure's reads consistent.
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttFirebirdSnapShotTable,false);
                FSesionBD.StartTransaction(this);

                StringBuilder Query = new StringBuilder();
              
                // The procedure takes the article id, both dates and the type flag, plus a fixed
                // "N" argument. SELECT * returns every column, and only COMPRA_IMPORTE is used.
                Query.Append("SELECT * FROM ORSP_CM_COMPRAS_ART(@V_ID_ARTICULO, @V_FECHA_INICIAL, ");
                Query.Append("@V_FECHA_FINAL, @V_TIPO_COMPRA, 'N')");

                FSesionBD.SetQuery(Query.ToString());
                FSesionBD.SetQueryParam("V_ID_ARTICULO", ArticuloCompras.ArticuloId);
                FSesionBD.SetQueryParam("V_FECHA_INICIAL", ArticuloCompras.FechaInicial);
                FSesionBD.SetQueryParam("V_FECHA_FINAL", ArticuloCompras.FechaFinal);
                FSesionBD.SetQueryParam("V_TIPO_COMPRA", TipoCompra);
                
                DbDataReader dbReader = FSesionBD.EjecutarQuery();

                if (!dbReader.Read())
                {
                    // With no row, Inicializar sets the amount to zero. It also resets the dates
                    // and TipoCompra to their defaults, replacing the caller's values.
                    ArticuloCompras.Inicializar();
                }
                else
                {
                    // Only the first row is read; any further rows are ignored.
                    ArticuloCompras.ImporteCompras = TmspOpcion.OpcStrToDecimal(dbReader["COMPRA_IMPORTE"].ToString());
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
			// Always throws; loading goes through the assigned TmspArticuloCompras.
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
