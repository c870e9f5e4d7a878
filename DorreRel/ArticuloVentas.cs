/*
 * Holds one article's sales total for a date range and sale type. TmspPersArticuloVentas reads
 * ArticuloId, the dates and TipoVenta from it and writes ImporteVentas back.
 */
using System;
namespace DorreRel
{
	public class TmspArticuloVentas
	{
		public decimal ImporteVentas { get; set; }
		public int ArticuloId { get; set; }
		public DateTime FechaInicial { get; set; }
		public DateTime FechaFinal { get; set; }
		public TmspTiposComunesInventarios.TmspTipoVenta TipoVenta { get; set; }

		public TmspArticuloVentas()
		{
			Inicializar();
		}

		public TmspArticuloVentas(int AArticuloId)
		{
			Inicializar();
			ArticuloId = AArticuloId;
		}

		public void Inicializar()
		{
			ImporteVentas = 0;
            TipoVenta = TmspTiposComunesInventarios.TmspTipoVenta.tpvntNeta;
            FechaInicial = new DateTime(1900,1,1);
            // The end of the range is read from the server clock each time Inicializar runs.
            // Calling it again therefore moves FechaFinal forward and also resets FechaInicial and
            // TipoVenta.
            FechaFinal = BrilalinComun.TmspInfoServerBd.GetFechaHoraServer();
        }
	}
}
