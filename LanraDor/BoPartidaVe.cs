namespace LanraDor
{
	using ObdeBex;
	using BrilalinComun;
	using System;
	using System.Text;
	using DorreRel;

  /// <summary>
  /// Business object for one sale line. Setters that affect the amount set EsModificado and clear
  /// TotalesCalculados. UnidadesSurtidas and Posicion change neither flag, so recording supplied
  /// units or renumbering lines does not mark the line as modified.
  /// </summary>
  public class TmspBoPartidaVe : ImspObjetoDeNegocio, ImspPartidaVe
	{
    #region Atributos
    private Boolean FEsModificado;
    private TmspBoArticulo FArticulo;
    private Decimal FPrecioUnitario;
    private Decimal FUnidades;
    private Decimal FUnidadesSurtidas;
    private Decimal FPctjeDscto;
    private Decimal FPctjeDsctoCli;
    private Decimal FPctjeDsctoVol;
    private Decimal FPctjeDsctoPromo;
    private String FNotas;
    private int FPosicion;
    #endregion

    #region Propiedades
    public bool EsModificado
    {
      get
      {
        return FEsModificado;
      }
      set
      {
        FEsModificado = value;
      }
    }
    public String DescripcionSingular
    {
      get;
      set;
    }
    public String DescripcionPlural
    {
      get;
      set;
    }
    public TmspCommon.TmspNaturalezaType Genero
    {
      get;
      set;
    }
    public bool EsNuevo
    {
      get;
      set;
    }

    public int Id
		{
			get;
			set;
		}
    public bool TotalesCalculados
    {
      get;
      set;
    }
    /// <summary>
    /// Proporciona el objeto figura, para manejar los datos del articulo en proceso.
    /// </summary>
    public TmspBoArticulo Articulo
    {
      get
      {
        return FArticulo;
      }
      set
      {
        FArticulo = value;
        EsModificado = true;
      }
    }
    /// <summary>
    /// Precio sobre el que se cobrara.
    /// </summary>
    public decimal PrecioUnitario
    {
      get
      {
        return FPrecioUnitario;
      }
      set
      {
        FPrecioUnitario = value;
        EsModificado = true;
        TotalesCalculados = false;
      }
    }
    /// <summary>
    /// Cantidad de unidades a vender.
    /// </summary>
    public decimal Unidades
    {
      get
      {
        return FUnidades;
      }
      set
      {
        // Passed through RoundMin with a step of 0.00001, the same five decimals that UnidadesStr
        // prints.
        FUnidades = TmspNumFuncs.RoundMin(value, 0.00001M);
        EsModificado = true;
        TotalesCalculados = false;
      }
    }
    /// <summary>
    /// Cantidad de unidades que fueron surtidas.
    /// </summary>
    public decimal UnidadesSurtidas
    {
      get
      {
        return FUnidadesSurtidas;
      }
      set
      {
        FUnidadesSurtidas = TmspNumFuncs.RoundMin(value, 0.00001M);
      }
    }

    /// <summary>
    /// Compuesto de la cantidad y unidades.
    /// </summary>
    public String UnidadesStr
    {
      get
      {
        StringBuilder lSt = new StringBuilder();
        // Formatting uses the current culture. Under en-US, 1234.5 ordered and 1000 supplied show
        // as "1,234.5/1,000".
        lSt.Append(FUnidades.ToString("#,##0.#####"));
        lSt.Append("/");
        lSt.Append(FUnidadesSurtidas.ToString("#,##0.#####"));
        return lSt.ToString();
      }
    }
    /// <summary>
    /// Procentaje de descuento que se le da a esta partida.
    /// </summary>
    public decimal PctjeDscto
    {
      get
      {
        return FPctjeDscto;
      }
      set
      {
        // Percentages use a step of 0.000001, one decimal more than quantities.
        FPctjeDscto = TmspNumFuncs.RoundMin(value, 0.000001M);
        EsModificado = true;
        TotalesCalculados = false;
      }
    }
    /// <summary>
    /// Procentaje de descuento que se le da a esta partida por parte del cliente.
    /// </summary>
    public decimal PctjeDsctoCli
    {
      get
      {
        return FPctjeDsctoCli;
      }
      set
      {
        FPctjeDsctoCli = TmspNumFuncs.RoundMin(value, 0.000001M);
        EsModificado = true;
        TotalesCalculados = false;
      }
    }
    /// <summary>
    /// Procentaje de descuento que se le da a esta partida por parte del volumen.
    /// </summary>
    public decimal PctjeDsctoVol
    {
      get
      {
        return FPctjeDsctoVol;
      }
      set
      {
        FPctjeDsctoVol = TmspNumFuncs.RoundMin(value, 0.000001M);
        EsModificado = true;
        TotalesCalculados = false;
      }
    }
    /// <summary>
    /// Procentaje de descuento que se le da a esta partida por parte de la promocion.
    /// </summary>
    public decimal PctjeDsctoPromo
    {
      get
      {
        return FPctjeDsctoPromo;
      }
      set
      {
        FPctjeDsctoPromo = TmspNumFuncs.RoundMin(value, 0.000001M);
        EsModificado = true;
        TotalesCalculados = false;
      }
    }
    /// <summary>
    /// Importe neto.
    /// </summary>
    public decimal ImporteNeto
    {
      get
      {
        // Recomputed on every read, without consulting TotalesCalculados. Only PctjeDscto is
        // applied; the client, volume and promotion percentages are not. Example: 4 units at 25.00
        // give 100.00, a 15% discount of 15.00 and a net of 85.00.
        decimal lImporteBruto = TmspNumFuncs.RoundMin(FUnidades * FPrecioUnitario, 0.01M);
        decimal lImporteDscto = TmspNumFuncs.RoundMin((FPctjeDscto / 100) * lImporteBruto, 0.01M);
        return lImporteBruto - lImporteDscto;
      }
    }
    public decimal DsctoExtra{get;set;}

    public decimal PrecioTotalNeto { get; set; }

    /// <summary>
    /// Notas o Descripcion de la partida.
    /// </summary>
    public String Notas
    {
      get
      {
        return FNotas;
      }
      set
      {
        FNotas = value;
        EsModificado = true;
      }
    }
    /// <summary>
    /// Posición en la que esta capturada la partida.
    /// </summary>
    public int Posicion
    {
      get
      {
        return FPosicion;
      }
      set
      {
        FPosicion = value;
      }
    }
    /// <summary>
    ///Propiedad que devuelve la clave del artículo, para mostrar en la lista de captura de partidas.
    /// </summary>
    public String ClaveArticulo
    {
      get
      {
        // With no article, the article-derived properties read as "" and their setters discard the
        // value. Writing through them changes FArticulo but leaves EsModificado untouched.
        if (FArticulo != null)
          return FArticulo.Clave;
        else return "";  
      }
      set
      {
        if (FArticulo != null)
          FArticulo.Clave = value;
      }
    }
    /// <summary>
    /// Propiedad que devuelve la unidad de venta, para mostrar en la lista de captura de partidas.
    /// </summary>
    public String UVenta
    {
      get
      {
        if (FArticulo != null)
          return FArticulo.UVenta;
        else return "";
      }
      set
      {
        if (FArticulo != null)
          FArticulo.UVenta = value;
      }
    }
    public String NombreArticulo
    {
      get
      {
        if (FArticulo != null)
          return FArticulo.Nombre;
        else return "";
      }
      set
      {
        if (FArticulo != null)
          FArticulo.Nombre = value;
      }
    }
    #endregion

    #region Constructores
			/// <summary>
			/// Inicializa el objeto.
			/// </summary>
			public TmspBoPartidaVe(string ANombreSesion)
		{
      DescripcionSingular = "partida";
      DescripcionPlural = "partidas";
      Genero = TmspCommon.TmspNaturalezaType.ntFemenino;
      // The article must exist before Inicializar runs, because Inicializar calls
      // FArticulo.Inicializar.
      CrearObjetosEmbebidos(ANombreSesion);
			Inicializar();
      // Inicializar leaves EsModificado false, so setting it here makes every newly built line
      // start as modified.
      EsModificado = true;
		}

    public TmspBoPartidaVe(TmspSesionBD ASesion)
    {
      DescripcionSingular = "partida";
      DescripcionPlural = "partidas";
      Genero = TmspCommon.TmspNaturalezaType.ntFemenino;
      CrearObjetosEmbebidos(ASesion);
      Inicializar();
      EsModificado = true;
    }

    #endregion

    #region Metodos

    public void Inicializar()
    {
      FArticulo.Inicializar();
			FPrecioUnitario = 0;
			// Starts at -1, unlike the other percentages. ImporteNeto applies it as it is, so
			// until PctjeDscto is assigned a gross of 100.00 reads as a net of 101.00.
			FPctjeDscto = -1;
      FPctjeDsctoCli = 0;
      FPctjeDsctoVol = 0;
			FPctjeDsctoPromo = 0;
			FUnidades = 0;
      FUnidadesSurtidas = 0;
			FNotas = "";
      DsctoExtra = 0;
      PrecioTotalNeto = 0;
      EsNuevo = false;
      EsModificado = false;
		}
    public void CrearObjetosEmbebidos(String ANombreSesion)
		{
      FArticulo = new TmspBoArticulo();
      // Unlike the other overload, this one attaches the session by name after the article is
      // built.
      FArticulo.Persistor.SetSesion(ANombreSesion);
		}

    public void CrearObjetosEmbebidos(TmspSesionBD ASesion)
    {
      FArticulo = new TmspBoArticulo(ASesion);
    }

    public void RecuperarObjetosEmbebidos()
		{
      FArticulo.Recuperar(false);
		}


    public void ValidarDatos()
    { }

    /// <summary>
    /// Ajusta el descuento de la partida conforme un precio minimo especificado.
    /// </summary>
    /// <param name="APrecioMinimo">Precio minimo que debe cobrarse de la partida.</param>
    private void AjustaPorcentajeDsctoPrecioMinimo(decimal APrecioMinimo)
    {
      decimal lPctjeDscto;
      lPctjeDscto = 0;
      
      // Example: a price of 200 and a minimum of 150 give (1 - 0.75) × 100 = 25%. A minimum above
      // the price yields a negative percentage, and a zero price leaves 0.
      if (FPrecioUnitario != 0) //Está valor nunca debería ser Cero.
        lPctjeDscto = (1 - (APrecioMinimo / FPrecioUnitario)) * (100);

      // The fields are written directly, so EsModificado and TotalesCalculados keep their current
      // values.
      FPctjeDscto = TmspNumFuncs.RoundMin(lPctjeDscto, 0.000001M);

      //Siempre que se aplica un forzamiento a la partida se eliminan los descuentos acumulados de
      //cliente, volumen y promoción.
      FPctjeDsctoVol = 0;
      FPctjeDsctoCli = 0;
      FPctjeDsctoPromo = 0;
    }
    #endregion

  }
}
