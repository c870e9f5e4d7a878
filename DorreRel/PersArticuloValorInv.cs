/*
 * Reads one article's total inventory value into a TmspArticuloValorInv. It requires an assigned
 * object with a nonzero article id. It maps the valuation to a flag, runs a summing query inside a
 * snapshot transaction on the "Empresa" session and writes the result back. Reading by id, saving
 * and deleting all throw.
 */
using System;
using System.Text;
using BrilalinComun;
namespace DorreRel
{
	public class TmspPersArticuloValorInv : TmspPersistor
	{
		public TmspArticuloValorInv ArticuloValorInv { get; set; }

		public TmspPersArticuloValorInv(TmspArticuloValorInv AArticuloValorInv)
        {
            
            // Every instance uses the global session named "Empresa"; the caller cannot choose
            // another.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
			ArticuloValorInv = AArticuloValorInv;
		}

		public override void Recuperar()
		{
			// Both checks throw before any transaction starts, so nothing needs rolling back.
			if(ArticuloValorInv == null)
			{
				throw new ApplicationException("El objeto de valor del inventario no ha sido asignado. No es posible recuperarlo.");
			}
			if(ArticuloValorInv.ArticuloId == 0)
			{
                throw new ApplicationException("El objeto de valor del inventario no tiene un ID de artículo asignado. No es posible recuperarlo.");
			}
			
            string EsUltimoCosto;
            // Only last-cost valuation sends "S"; every other valuation sends "N".
            if (ArticuloValorInv.TipoValuacion == TmspTiposComunesInventarios.TmspTipoValuacion.tpvlcnUtimoCosto)
				EsUltimoCosto = "S";
			else
				EsUltimoCosto = "N";

            //iniciar transaccion
			try
			{
                // A snapshot transaction gives the query one consistent view of the data. The
                // false argument is passed through as the session expects.
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttFirebirdSnapShotTable,false);
                FSesionBD.StartTransaction(this);

                StringBuilder Query = new StringBuilder();
              
                Query.Append("SELECT ");
                // COALESCE turns an empty sum into 0.0, so an article with no stock rows still
                // yields one row with value zero.
                Query.Append("COALESCE(SUM(A.VALOR_TOTAL),0.0) AS VALOR_TOTAL_INVENTARIO ");
                Query.Append("FROM  ");
                // The value is taken at CURRENT_TIMESTAMP, the database's time when the query
                // runs.
                Query.Append("EXIVAL_ART(@V_ARTICULO_ID, 0, CURRENT_TIMESTAMP,  ");
                Query.Append("@V_ES_ULTIMO_COSTO, 0) A ");

                FSesionBD.SetQuery(Query.ToString());
                FSesionBD.SetQueryParam("V_ARTICULO_ID", ArticuloValorInv.ArticuloId);
                FSesionBD.SetQueryParam("V_ES_ULTIMO_COSTO", EsUltimoCosto);
                
                System.Data.Common.DbDataReader dbReader = FSesionBD.EjecutarQuery();

                if (!dbReader.Read())
                {
                    // If no row comes back, Inicializar resets the value to zero and also sets the
                    // valuation back to last cost.
                    ArticuloValorInv.Inicializar();
                }
                else
                {
                    // The value is read through its string form and converted by the shared option
                    // helper.
                    ArticuloValorInv.ValorInventario = TmspOpcion.OpcStrToDecimal(dbReader["VALOR_TOTAL_INVENTARIO"].ToString());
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
			// Always throws; this persistor only works through the assigned object.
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
