/*
 * Serializable settings for a yearly inventory-value query: year, valuation, optional filter by
 * line group, line or warehouse, a year-over-year flag and a favorite name. The result tables are
 * excluded from XML. The effective end of the period is computed on demand from the year and the
 * server clock.
 */
using System;
using BrilalinComun;
using System.Xml.Serialization;
using System.Data;
namespace DorreRel
{
	[Serializable()]
	public class TmspConsInvValorAnio : BrilalinComun.ImspConsulta, ImspConsultaInvArt
	{
		public Guid Id { get; set; }
		public DateTime FechaFinal { get; set; }
		public int Anio { get; set; }

        /// <summary>
        /// Computed on each read and never stored, and each read queries the server time.
        /// </summary>
        public DateTime FechaFinalPeriodoActual
        {
            get
            {
                DateTime FechaFinalPeriodo;
                DateTime FechaHoraServidor = TmspInfoServerBd.GetFechaHoraServer();
                // If Anio equals the server's current year, the period ends at the server's
                // current moment. Any other year, past or future, ends on December 31 of that year
                // at midnight. An Anio outside 1 through 9999, such as 0, makes the DateTime
                // constructor throw.
                if (Anio == FechaHoraServidor.Year)
                {
                    FechaFinalPeriodo = FechaHoraServidor;
                }
                else
                {
                    FechaFinalPeriodo = new DateTime(Anio, 12, 31);
                }
                return FechaFinalPeriodo;
            }
        }

		public TmspValuacionConsulta TipoValuacion { get; set; }
		public TmspFiltroConsulta TipoFiltro { get; set; }
		/// <summary>
		/// The filter id and name only apply when FiltrarConsulta is true. By default it is false,
		/// with id 0 and an empty name.
		/// </summary>
		public bool FiltrarConsulta { get; set; }
		public string NombreFiltro { get; set; }
		public int IdFiltro { get; set; }
		public bool CompararAnioAnterior { get; set; }
		public string NombreConsultaFavorita { get; set; }
        public TmspTiposComunesInventarios.TmspTipoConsultaInventarios TipoConsulta{get;set;}
		public TmspTiposComunesInventarios.TmspTipoDatosConsulta TipoDatosConsulta{get;set;}
		public int ArticuloId { get; set; }

		/// <summary>
		/// Result tables are kept out of XML, so a deserialized query has no results until it runs
		/// again.
		/// </summary>
		[XmlIgnore]
		public DataTable TblTotales { get; set; }
		[XmlIgnore]
		public DataTable TblDesglose { get; set; }

		public enum TmspFiltroConsulta
		{ 
            fltrcnsltGrupoDeLineas, 
            fltrcnsltLineaDeArticulos, 
            fltrcnsltAlmacen
        }
		public enum TmspValuacionConsulta
		{ 
            vlcncnsltUEPS, 
            vlcncnsltPEPS, 
            vlcncnsltPromedio, 
            vlcncnsltUtimoCosto
        }

		public TmspConsInvValorAnio()
		{
			Inicializar();
		}

		public void Inicializar()
		{
            // new Guid() gives Guid.Empty, not a new unique id.
            Id = new Guid();
			FechaFinal = DateTime.MinValue;
			NombreConsultaFavorita = String.Empty;
			TipoFiltro = TmspFiltroConsulta.fltrcnsltLineaDeArticulos;
			FiltrarConsulta = false;
			CompararAnioAnterior = false;
			TipoValuacion = TmspValuacionConsulta.vlcncnsltUtimoCosto;
			IdFiltro = 0;
			NombreFiltro = String.Empty;
            TipoConsulta = TmspTiposComunesInventarios.TmspTipoConsultaInventarios.tpcnsltTodos;
            TipoDatosConsulta = TmspTiposComunesInventarios.TmspTipoDatosConsulta.tpdtscnsltValor;
            // The default year is the server's current year, so FechaFinalPeriodoActual initially
            // returns the server's current time.
            Anio = BrilalinComun.TmspInfoServerBd.GetFechaHoraServer().Year;
		}
	}
}
