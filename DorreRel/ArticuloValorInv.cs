/*
 * Holds the inventory value of one article under a valuation type. TmspPersArticuloValorInv fills
 * ValorInventario, and Inicializar resets it to zero with last-cost valuation.
 */
using BrilalinComun;
namespace DorreRel
{
	public class TmspArticuloValorInv
	{
		public decimal ValorInventario { get; set; }
		public TmspTiposComunesInventarios.TmspTipoValuacion TipoValuacion { get; set; }
		public int ArticuloId { get; set; }

		public TmspArticuloValorInv()
		{
			Inicializar();
		}

		public TmspArticuloValorInv(int AArticuloId)
		{
			Inicializar();
			ArticuloId = AArticuloId;
		}
        
		public void Inicializar()
		{
            ValorInventario = 0;
			TipoValuacion = TmspTiposComunesInventarios.TmspTipoValuacion.tpvlcnUtimoCosto;
        }
	}
}
