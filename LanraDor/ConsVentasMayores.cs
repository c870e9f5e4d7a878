/*
 * Holds the parameters of a sales ranking query (period, breakdown, sale type, item limit and
 * query kind) together with the result tables that the persistor fills. Because the class is
 * serializable and its DataTables are marked XmlIgnore, only the parameters are meant to be stored
 * and reloaded. The constructor calls Inicializar, so every new instance starts from the same
 * defaults.
 */
namespace LanraDor
{
  using BrilalinComun;
  using ObdeBex;
  using System;
  using System.Data;
  using System.Xml.Serialization;

  [Serializable]
  public class TmspConsVentasMayores : ImspConsulta, ImspConsultaVentasArtCli
  {
    public enum TmspTipoVenta
    {
      tpvntNeta,
      tpvntBruta
    }
    public enum TmspPeriodoConsulta
    {
      prdcnsltDia,
      prdcnsltSemana,
      prdcnsltMes,
      prdcnsltAnio,
      prdcnsltOtro
    }
    public enum TmspDesgloseConsulta
    {
      dsglscnsltArticulo,
      dsglscnsltLineaDeArticulos,
      dsglscnsltGrupoDeLineas,
      dsglscnsltAlmacen,
      dsglscnsltCliente,
      dsglscnsltTipoDeCliente,
      dsglscnsltZonaDeCliente,
      dsglscnsltVendedor
    }
 
    #region propiedades
    public TmspTiposComunesVentas.TmspTipoConsultaVentas TipoConsulta { get; set; }
    public TmspTiposComunesVentas.TmspTipoDatosConsulta TipoDatosConsulta { get; set; }
    public int ArticuloId { get; set; }
    public int ClienteId { get; set; }
    public Guid Id { get; set; }
    public DateTime FechaInicial { get; set; }
    public DateTime FechaFinal { get; set; }
    public TmspPeriodoConsulta TipoFiltroPeriodo { get; set; }
    public int NumMaximoElementos { get; set; }
    public TmspDesgloseConsulta TipoDesglose { get; set; }
    public TmspTipoVenta TipoVenta { get; set; }
    public string NombreConsultaFavorita { get; set; }
    public bool IncluirDatosPdV { get; set; }
    #endregion

    #region Propiedades/Metodos referentes a DataTables
    /// <summary>
    /// XmlIgnore keeps both result tables out of XmlSerializer output, so a saved query carries
    /// only its parameters and its tables must be filled again after loading.
    /// </summary>
    [XmlIgnore]
    public DataTable TblTotales { get; set; }
    [XmlIgnore]
    public DataTable TblDesglose { get; set; }
    #endregion

    #region METODOS PUBLICOS
    /// <summary>
    /// Constructor por defecto
    /// </summary>
    public TmspConsVentasMayores()
    {
      Inicializar();
    }

    /// <summary>
    /// Carga valores iniciales a las propiedades de la consulta.
    /// </summary>
    public void Inicializar()
    {
      FechaFinal = DateTime.MinValue; //Esto es un valor constante no TmspCommon.GetFechaMaxima()
      FechaFinal = DateTime.MinValue; //Esto es un valor constante no TmspCommon.GetFechaMinima()
      IncluirDatosPdV = true;
      NombreConsultaFavorita = string.Empty;
      // With these defaults a fresh query asks for the top 10 items, broken down by article, for a
      // daily period, using net sales.
      NumMaximoElementos = 10;
      TipoDesglose = TmspDesgloseConsulta.dsglscnsltArticulo;
      TipoFiltroPeriodo = TmspPeriodoConsulta.prdcnsltDia;
      TipoVenta = TmspTipoVenta.tpvntNeta;

      // Propiedades
      Id = new Guid();
      // The query kind and data kind default to all sales measured by amount. Both come from the
      // shared sales types and not from this class's own enums.
      TipoConsulta = TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltTodos;
      TipoDatosConsulta = TmspTiposComunesVentas.TmspTipoDatosConsulta.tpdtscnsltImporte;
    }

    #endregion

  }
}
