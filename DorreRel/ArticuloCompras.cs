/*
 * Holds one article's purchase total for a date range and purchase type. TmspPersArticuloCompras
 * reads ArticuloId, the dates and TipoCompra from it and writes ImporteCompras back.
 */
using System;
namespace DorreRel
{
	public class TmspArticuloCompras
	{
		public decimal ImporteCompras { get; set; }
		public int ArticuloId { get; set; }
		public DateTime FechaInicial { get; set; }
		public DateTime FechaFinal { get; set; }
		public TmspTiposComunesInventarios.TmspTipoCompra TipoCompra { get; set; }

		public TmspArticuloCompras()
		{
			Inicializar();
		}

		public TmspArticuloCompras(int AArticuloId)
		{
			Inicializar();
			ArticuloId = AArticuloId;
		}

		public void Inicializar()
		{
			ImporteCompras = 0;
            TipoCompra = TmspTiposComunesInventarios.TmspTipoCompra.tpcmprNeta;
            FechaInicial = new DateTime(1900,1,1);
            // The default range starts at a fixed early date and ends at the server's current date
            // and time, so an untouched object covers every purchase up to now.
            FechaFinal = BrilalinComun.TmspInfoServerBd.GetFechaHoraServer();
		}
	}
}
