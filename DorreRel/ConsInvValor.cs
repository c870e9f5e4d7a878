/*
 * Serializable settings for an inventory-value query, such as cutoff date, grouping, valuation and
 * the favorite name, plus the two result tables. XML serialization keeps only the settings, so a
 * saved favorite holds parameters, not results.
 */
using System;
using System.Xml.Serialization;
using System.Data;

namespace DorreRel
{
	[Serializable()]
    public class TmspConsInvValor : BrilalinComun.ImspConsulta, ImspConsultaInvArt
	{	
		public Guid Id {get;set;}
		public DateTime FechaFinal{get;set;}
		public TmspDesgloseConsulta TipoDesglose {get;set;}
		public TmspValuacionConsulta TipoValuacion {get;set;}
		public string NombreConsultaFavorita {get;set;}
		public bool DesglosarResultados {get;set;}
		public TmspTiposComunesInventarios.TmspTipoConsultaInventarios TipoConsulta{get;set;}
		public TmspTiposComunesInventarios.TmspTipoDatosConsulta TipoDatosConsulta{get;set;}
		public int ArticuloId { get; set; }
		/// <summary>
		/// Result tables are left out of XML, so they stay null after deserialization until the
		/// query runs again.
		/// </summary>
		[XmlIgnore]
		public DataTable TblTotales {get;set;}
		[XmlIgnore]
		public DataTable TblDesglose {get;set;}
		public enum  TmspDesgloseConsulta
		{
			dsglscnsltLineaDeArticulos, 
            dsglscnsltGrupoDeLineas, 
            dsglscnsltAlmacen
        }
		public enum  TmspValuacionConsulta
		{ 
            vlcncnsltUEPS, 
            vlcncnsltPEPS, 
            vlcncnsltPromedio, 
            vlcncnsltUtimoCosto
        }

		public TmspConsInvValor()
		{ 
            Inicializar();
		}

		public void Inicializar()
		{
            // new Guid() gives Guid.Empty, not a fresh unique id. Any distinct id has to be
            // assigned by the caller.
            Id = new Guid();
			// MinValue marks a cutoff date that has not been chosen yet.
			FechaFinal = DateTime.MinValue;
			NombreConsultaFavorita = String.Empty;
			// Defaults are grouping by article line, no breakdown, last-cost valuation, all items
			// and value data.
			TipoDesglose = TmspDesgloseConsulta.dsglscnsltLineaDeArticulos;
			DesglosarResultados = false;
			TipoValuacion = TmspValuacionConsulta.vlcncnsltUtimoCosto;
            TipoConsulta = TmspTiposComunesInventarios.TmspTipoConsultaInventarios.tpcnsltTodos;
            TipoDatosConsulta = TmspTiposComunesInventarios.TmspTipoDatosConsulta.tpdtscnsltValor;
		}
	}
}
