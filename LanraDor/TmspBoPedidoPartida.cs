using System;
using System.Linq;
using System.Text;
using BrilalinComun;
using DorreRel;

namespace LanraDor
{
  /// <summary>
  /// Manejo de las partidas del pedido.
  /// </summary>
  public class TmspBoPedidoPartida : TmspObjetoDeNegocio, ImspPartidaVe
  {
    #region Propiedades y Variables Privadas

    /// <summary>
    /// Guarda el estado de la partida
    /// </summary>
    private TmspBoPedidoPartida FEstadoPartida;
    /// <summary>
    /// Objeto de negocio de artículo.
    /// </summary>
    private TmspBoArticulo FArticulo;
    /// <summary>
    /// Clave del artículo.
    /// </summary>
    private string FClaveArticulo;
    /// <summary>
    /// Precio del artículo.
    /// </summary>
    private decimal FPrecioUnitario;
    /// <summary>
    /// Cantidad de artículos requeridos.
    /// </summary>
    private decimal FUnidades;
    /// <summary>
    /// Cantidad de artículos surtidos.
    /// </summary>
    private decimal FUnidadesSurtidas;
    /// <summary>
    /// Porcentaje de descuento de la partida.
    /// </summary>
    private decimal FPctjeDscto;
    /// <summary>
    /// Porcentaje de descuento de la partida por condiciones del cliente.
    /// </summary>
    private decimal FPctjeDsctoCli;
    /// <summary>
    /// Porcentaje de descuento de la partida por condición de volumen del artículo a través de una promoción.
    /// </summary>
    private decimal FPctjeDsctoVol;
    /// <summary>
    /// Porcentaje de descuento de la partida por condiciones de volumen del artículo o promociones.
    /// </summary>
    private decimal FPctjeDsctoPromo;
    /// <summary>
    /// Notas adicionales sobre el artículo o requerimiento.
    /// </summary>
    private string FNotas;
    /// <summary>
    /// Posición de la partida dentro del pedido.
    /// </summary>
    private int FPosicion;
    /// <summary>
    /// Manejo del Pedido.
    /// </summary>
    private readonly TmspBoPedido FPedido;

    #endregion

    #region Propiedades

    /// <summary>
    /// Obtiene o establece la propiedad artículo del pedido estableciendo que el documento se modificó y que el documento padre se ha modificado.
    /// </summary>
    public TmspBoArticulo Articulo
    {
      get { return this.FArticulo; }
      set
      {
        this.FArticulo = value;
        EsModificado = true;
        this.FPedido.EsModificado = true;
        this.FirePropertyChangedNotification("Articulo");
      }
    }

    /// <summary>
    /// Obtiene o establece la clave del artículo como propiedad del pedido y si esta cambiad comunica que el documento fúe modificado así como el padre.
    /// </summary>
    public string ClaveArticulo
    {
      get { return this.FClaveArticulo; }
      set
      {
        this.FClaveArticulo = value;
        EsModificado = true;
        this.FPedido.EsModificado = true;
        this.FirePropertyChangedNotification("ClaveArticulo");
      }
    }

    /// <summary>
    /// Obtiene o establece el nombre del artículo.
    /// </summary>
    public string NombreArticulo
    {
      get
      {
        // A partida whose article has Id 0 shows fixed text instead of the article's name. The
        // setter still writes the name into the article object.
        if (Articulo.Id == 0) 
        { 
          return "Artículo dado de baja"; 
        }
        return this.FArticulo.Nombre;
      }
      set
      {
        this.FArticulo.Nombre = value;
      }
    }

    /// <summary>
    /// Obtiene o establece la unidad de venta del artículo.
    /// </summary>
    public string UVenta
    {
      get
      {
        return this.FArticulo.UVenta;
      }
      set
      {
        this.FArticulo.UVenta = value;
      }
    }

    /// <summary>
    /// Obtiene o establece el precio del artículo como una propiedad en el modelo y establece que el documento y el padre se modificaron.
    /// </summary>
    public decimal PrecioUnitario
    {
      get { return this.FPrecioUnitario; }
      set
      {
        this.FPrecioUnitario = value;
        EsModificado = true;
        this.FPedido.EsModificado = true;
        // Amount setters also mark the order's totals as not calculated. Articulo, ClaveArticulo
        // and Notas do not, since they do not enter ImporteNeto.
        this.FPedido.TotalesCalculados = false;
        this.FirePropertyChangedNotification("PrecioUnitario");
      }
    }

    /// <summary>
    /// Obtiene o establece la unidades del artículo como una propiedad en el modelo y establece que el documento y el padre se modificaron.
    /// </summary>
    public decimal Unidades
    {
      get { return this.FUnidades; }
      set
      {
        // Passed through RoundMin with a 0.00001 step, matching the five decimals UnidadesStr can
        // print.
        this.FUnidades = TmspNumFuncs.RoundMin(value, 0.00001m);
        EsModificado = true;
        this.FPedido.EsModificado = true;
        this.FPedido.TotalesCalculados = false;
        this.FirePropertyChangedNotification("Unidades");
      }
    }

    /// <summary>
    /// Obtiene o establece el propiedad que describe la cantidad de unidades surtidas.
    /// </summary>
    public decimal UnidadesSurtidas
    {
      get { return this.FUnidadesSurtidas; }
      // Unlike Unidades, this setter neither marks anything modified nor fires a notification.
      set { this.FUnidadesSurtidas = TmspNumFuncs.RoundMin(value, 0.00001m); }
    }

    /// <summary>
    /// Obtiene las unidades solicitadas en forma de cadena, unidades sursidas.
    /// </summary>
    public string UnidadesStr
    {
      get
      {
        StringBuilder vntBuilder = new StringBuilder();
        // Shows requested over supplied, with up to five decimals and culture grouping. 1234.5 and
        // 0 give "1,234.5/0" under a culture with comma grouping and a dot decimal mark.
        vntBuilder.Append(this.FUnidades.ToString("#,##0.#####"));
        vntBuilder.Append("/");
        vntBuilder.Append(this.FUnidadesSurtidas.ToString("#,##0.#####"));
        return vntBuilder.ToString();
      }
    }

    /// <summary>
    /// Obtiene o establece la propiedad que describe el descuento del artículo.
    /// </summary>
    public decimal PctjeDscto
    {
      get { return this.FPctjeDscto; }
      set
      {
        this.FPctjeDscto = TmspNumFuncs.RoundMin(value, 0.000001m);
        EsModificado = true;
        this.FPedido.EsModificado = true;
        this.FPedido.TotalesCalculados = false;
        this.FirePropertyChangedNotification("PctjeDscto");
      }
    }

    /// <summary>
    /// Obtiene o establece la propiedad que describe el descuento del artículo por reglas comerciales del cliente.
    /// </summary>
    public decimal PctjeDsctoCli
    {
      get { return this.FPctjeDsctoCli; }
      set
      {
        this.FPctjeDsctoCli = TmspNumFuncs.RoundMin(value, 0.000001m);
        EsModificado = true;
        this.FPedido.EsModificado = true;
        this.FPedido.TotalesCalculados = false;
        this.FirePropertyChangedNotification("PctjeDsctoCli");
      }
    }

    /// <summary>
    /// Obtiene o establece la propiedad que describe el descuento del artículo por promoción (condiciones del volumen).
    /// </summary>
    public decimal PctjeDsctoVol
    {
      get { return this.FPctjeDsctoVol; }
      set
      {
        this.FPctjeDsctoVol = TmspNumFuncs.RoundMin(value, 0.000001m);
        EsModificado = true;
        this.FPedido.EsModificado = true;
        this.FPedido.TotalesCalculados = false;
        this.FirePropertyChangedNotification("PctjeDsctoVol");
      }
    }

    /// <summary>
    /// Obtiene o establece la propiedad que describe el descuento del artículo por promoción.
    /// </summary>
    public decimal PctjeDsctoPromo
    {
      get { return this.FPctjeDsctoPromo; }
      set
      {
        this.FPctjeDsctoPromo = TmspNumFuncs.RoundMin(value, 0.000001m);
        EsModificado = true;
        this.FPedido.EsModificado = true;
        this.FPedido.TotalesCalculados = false;
        this.FirePropertyChangedNotification("PctjeDsctoPromo");
      }
    }
    /// <summary>
    /// Obtiene el importe neto de la partida del pedido.
    /// </summary>
    public decimal ImporteNeto
    {
      get
      {
        // Computed the same way as each line in TmspCalcTotalesDoctoVe, so the sum over partidas
        // matches SubTotal minus TotalDescuentoArt. Example: 4 units at 12.50 is 50.00, and a 10%
        // discount takes 5.00, giving 45.00. DsctoExtra is not subtracted here.
        decimal vntImporteBruto = TmspNumFuncs.RoundMin(this.FUnidades * this.FPrecioUnitario, 0.01m);
        decimal vntPctjeDsctoBruto = this.FPctjeDscto / 100;
        decimal vntDsctoBruto = TmspNumFuncs.RoundMin(vntImporteBruto * vntPctjeDsctoBruto, 0.01m);
        return vntImporteBruto - vntDsctoBruto;
      }
    }

    /// <summary>
    /// Obtiene o establece el descuento extra aplicable a la partida (por redondeo contra el total del documento).
    /// </summary>
    public decimal DsctoExtra { get; set; }

    /// <summary>
    /// Obtiene o establece el precio total neto aplicable a la partida.
    /// </summary>
    public decimal PrecioTotalNeto { get; set; }

    /// <summary>
    /// Obtiene o establece las notas del pedido estableciendo que el propio pedido fue modificado y que lo fue tambien el padre.
    /// </summary>
    public string Notas
    {
      get { return this.FNotas; }
      set
      {
        this.FNotas = value;
        EsModificado = true;
        this.FPedido.EsModificado = true;
        this.FirePropertyChangedNotification("Notas");
      }
    }

    /// <summary>
    /// Obtiene o la posición de la partida en el pedido.
    /// </summary>
    public int Posicion
    {
      get { return this.FPosicion; }
      set
      {
        // Moving a partida marks only the partida as modified, not the order, and leaves the
        // order's totals alone.
        this.FPosicion = value;
        this.EsModificado = true;
        this.FirePropertyChangedNotification("Posicion");
      }
    }

    /// <summary>
    /// Obtiene el objeto de negocio pedido al cual pertenece la partida.
    /// </summary>
    public TmspBoPedido Pedido
    {
      get { return this.FPedido; }
    }
    #endregion

    #region Métodos

    /// <summary>
    /// Realiza la inicialización del objeto creado, de sus propiedades
    /// y variables necesarias.
    /// </summary>
    /// <param name="APedido">Referencia al objeto de negocio pedido al que pertenece la partida.</param>
    public TmspBoPedidoPartida(TmspBoPedido APedido)
      : base()
    {
      // The order is checked first and assigned before Inicializar, which reads and advances its
      // position counter. CrearObjetosEmbebidos must also run first because Inicializar resets the
      // article object.
      if (APedido == null)
      {
        throw new TmspException("No se indicó pedido.", 0, "");
      }
      this.FDescripcionSingular = "partida";
      this.FDescripcionPlural = "partidas";
      this.FGenero = TmspCommon.TmspNaturalezaType.tntFemenino;
      CrearObjetosEmbebidos();
      this.FPedido = APedido;
      Inicializar();
      // Inicializar clears this partida's flags without touching the order, so the order is marked
      // modified here once the new partida exists.
      this.FPedido.EsModificado = true;
    }

    /// <summary>
    /// Realiza la inicialización del objeto creado y de sus propiedades.
    /// </summary>
    public override void Inicializar()
    {
      base.Inicializar();
      this.FArticulo.Inicializar();
      this.FClaveArticulo = "";
      this.FPrecioUnitario = 0;
      this.FPctjeDscto = 0;
      this.FPctjeDsctoCli = 0;
      this.FPctjeDsctoVol = 0;
      this.FPctjeDsctoPromo = 0;
      this.FUnidades = 0;
      this.FUnidadesSurtidas = 0;
      this.FNotas = "";
      this.DsctoExtra = 0;
      // Post-increment: this partida takes the current counter value and the order's counter
      // advances. Every call uses up a position, including a re-initialisation or the snapshot
      // built in GuardarEstado.
      this.FPosicion = this.FPedido.FPosicionPartida++;
      this.PrecioTotalNeto = 0m;
      // Fields are reset directly rather than through the setters. No notifications fire, and the
      // order's flags and TotalesCalculados stay as they were.
      this.EsNuevo = false;
      this.EsModificado = false;
    }

    /// <summary>
    /// Crea los objetos que se encapsulan dentro del objeto del modelo.
    /// </summary>
    public override void CrearObjetosEmbebidos()
    {
      this.FArticulo = new TmspBoArticulo();
    }

    /// <summary>
    /// Realiza una restauración de los objetos encapsulados dentro del objeto del modelo.
    /// </summary>
    public override void RecuperarObjetosEmbebidos()
    {
      this.FArticulo.Recuperar(false);
    }

  /// <summary>
    /// Realiza la validación de los datos que se le pasan al objeto en el
    /// método, en caso de algún error dentro del proceso de validación
    /// del lado del negocio, se captura y se redacta el error.
    /// </summary>
    public override void ValidarDatos()
    {
      try
      {
        int vntSucursalID = TmspStrgyVarGlobales.GetInstancia().SucursalId;
        if (this.FPedido == null)
        {
          throw new TmspExceptionReglaNegocio(200, "Partida.Pedido");
        }
        if (this.FArticulo.Id == 0)
        {
          throw new TmspExceptionReglaNegocio(204, "Pedido.Articulo");
        }
        // Units must be positive and at most 9999999999999. A price of zero is accepted, and the
        // discount must lie between 0 and 100 inclusive.
        if (((this.FUnidades <= 0) || (this.FUnidades > 9999999999999)))
        {
          throw new TmspExceptionReglaNegocio(201, "Pedido.UnidadesSolicitadas");
        }
        if (((this.FPrecioUnitario < 0) || (this.FPrecioUnitario > 9999999999999)))
        {
          throw new TmspExceptionReglaNegocio(202, "Pedido.PrecioUnitario");
        }
        if (((this.FPctjeDscto < 0) || (this.FPctjeDscto > 100)))
        {
          throw new TmspExceptionReglaNegocio(203, "Pedido.PctjeDscto");
        }
        // Positions come from the order's counter in Inicializar, so a counter starting at 0 would
        // give a first partida that fails here with code 205.
        if (this.FPosicion <= 0)
        {
          throw new TmspExceptionReglaNegocio(205, "Pedido.Posicion");
        }
        // Articles with Seguimiento "S" handle series and need whole units: 3 passes, while 2.5
        // fails with code 206.
        if (this.FArticulo.Seguimiento == "S" && (this.FUnidades - Decimal.Truncate(this.FUnidades)) > 0m)
        {
          throw new TmspExceptionReglaNegocio(206, "Pedido.UnidadesSolicitadas");
        }
        if (this.FArticulo.GetImpuestosIds().Count == 0)
        {
          throw new TmspExceptionReglaNegocio(207, "Pedido.Impuestos");
        }

        //Verificar que el precio no sea menor al mínimo establecido
        TmspBoPrecio vntPrecio = new TmspBoPrecio();
        vntPrecio.Articulo = this.Articulo;
        vntPrecio.PrecioEmpresa = new TmspBoPrecioEmp();
        // The minimum is the company price with internal ID "M", converted to the order's currency
        // as of the order date before comparing.
        vntPrecio.PrecioEmpresa.RecuperarPorIDInterno("M", false);
        vntPrecio.Recuperar(false);
        decimal vntPrecioMinimo = vntPrecio.ConvertirPrecio(this.FPedido.Moneda, this.FPedido.Fecha);
        // Only PctjeDscto is applied here, not the client, volume or promotion percentages.
        // Example: a price of 100.00 with 15% gives 85.00, which fails with code 208 against a
        // minimum of 90.00. A minimum of zero means none is set and skips the check.
        if ((vntPrecioMinimo != 0.0m) && (TmspNumFuncs.RoundMin(FPrecioUnitario - FPrecioUnitario * (FPctjeDscto / 100.0m), 0.000001m) < vntPrecioMinimo))
        {
          throw new TmspExceptionReglaNegocio(208, "Pedido.Precio");
        }

        //Verificar que no se excedan los porcentajes de descuentos máximos establecidos por artículo
        decimal vntDsctoMaximoArt = new TmspPersistorMisc().GetDsctoMaxArt(this.Articulo.Id, this.FPedido.Fecha, vntSucursalID);
        // The ceiling depends on the article, the order date and the branch read at the start. The
        // message shows the limit with two to six decimals, so 12.5 prints as 12.50.
        if (this.FPctjeDscto > vntDsctoMaximoArt)
        {
          System.Text.StringBuilder vntDescMensaje = new System.Text.StringBuilder();
          vntDescMensaje.Append("El descuento excede al máximo establecido (");
          vntDescMensaje.Append(vntDsctoMaximoArt.ToString("##0.00####"));
          vntDescMensaje.Append("%)");
          throw new TmspExceptionReglaNegocio(vntDescMensaje.ToString(), 209, "Pedido.DescuentoMaximo");
        }

        //Verificar que las unidades estén acorde al factor de venta establecido
        decimal vntFactorVenta;
        string vntTipo;
        // The returned type says where the sales factor was defined: "G" for the line group, "L"
        // for the line, anything else for the article itself. The factor text is appended straight
        // after the sentence with no space.
        if (!FPedido.ValidaFactorVenta(this.Articulo.Id, this.FUnidades, out vntFactorVenta, out vntTipo))
        {
          System.Text.StringBuilder vntDescMensaje = new System.Text.StringBuilder();
          if (vntTipo == "G")
          {
            vntDescMensaje.Append(@"Las unidades no corresponden a un múltiplo del factor de venta definido para el grupo de líneas del artículo.");
          }
          else if (vntTipo == "L")
          {
            vntDescMensaje.Append(@"Las unidades no corresponden a un múltiplo del factor de venta definido para la línea del artículo.");
          }
          else
          {
            vntDescMensaje.Append(@"Las unidades no corresponden a un múltiplo del factor de venta definido para el artículo.");
          }
          vntDescMensaje.Append(string.Format(@"Factor: {0:0.####}", vntFactorVenta));
          throw new TmspExceptionReglaNegocio(vntDescMensaje.ToString(), 209, "Pedido.UnidadesSolicitadas");
        }
      }
      catch (TmspExceptionReglaNegocio vntBrilalinExcepcReglaNegoc)
      {
        // Only business-rule exceptions get a user message, and they are rethrown with their
        // original stack. Any other exception passes through unchanged.
        this.RedactarError(vntBrilalinExcepcReglaNegoc, "Validar");
        throw;
      }
    }

    /// <summary>
    /// Realiza la validación de los datos que se le pasan al objeto en el
    /// método, y que son necesarios para la eliminación del mismo, en caso
    /// de algún error dentro del proceso de validación del lado del negocio,
    /// se captura y se redacta el error.
    /// </summary>
    public override void ValidarEliminacion()
    {
      // Only an order with Estatus "E" blocks deletion. Code 1200 becomes the sent-order message
      // in RedactarError.
      if (this.FPedido.Estatus == "E")
      {
        throw new TmspExceptionReglaNegocio(1200, "ValidarEliminacion, pedido con estatus enviado");
      }
    }

    /// <summary>
    /// Se le envía la excepción que se capturó con todos los detalles y 
    /// mensajes de error, y la acción de la cual se realizó la llamada
    /// al método para proporcionarle al usuario en la interfaz un mensaje
    /// detallado.
    /// </summary>
    /// <param name="AException">Se le envía la excepción con todos los detalles y mensajes de error.</param>
    /// <param name="AAccion">La acción de la cual se realizó la llamada al método para proporcionarle al usuario en la interfaz un mensaje detallado.</param>
    protected override void RedactarError(TmspException AException, string AAccion)
    {
      // The type tests use exact GetType equality, so a subclass of these exceptions matches none
      // of the branches.
      if (AException.GetType() == typeof(TmspExceptionBaseDatos))
      {
        TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
      }

      StringBuilder vntMensaje;
      if (AException.GetType() == typeof(TmspException))
      {
        vntMensaje = new StringBuilder();
        vntMensaje.Append("No es posible ");
        vntMensaje.Append(AAccion);
        vntMensaje.Append(" la partida.");
        vntMensaje.AppendLine();
        vntMensaje.Append(AException.Message);
        AException.MessageBrilalin = vntMensaje.ToString();
      }

      if (AException.GetType() == typeof(TmspExceptionReglaNegocio)) 
      { 
        switch (AException.CodigoError) 
        {
          case 200: 
            vntMensaje = new StringBuilder();
            vntMensaje.Append("La información del pedido en la partida no está registrada.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;
 

          case 201: 
            vntMensaje = new StringBuilder();
            vntMensaje.Append("Las unidades de la partida están incorrectas.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;

          case 202: 
            vntMensaje = new StringBuilder();
            vntMensaje.Append("El precio unitario de la partida está incorrecto.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;

          case 203: 
            vntMensaje = new StringBuilder();
            vntMensaje.Append("El descuento de la partida está incorrecto.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;

          case 204: 
            vntMensaje = new StringBuilder();
            vntMensaje.Append("El artículo no ha sido indicado.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;

          case 205: 
            vntMensaje = new StringBuilder();
            vntMensaje.Append("La posición asignada a la partida está incorrecta.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;

          case 206:
            vntMensaje = new StringBuilder();
            vntMensaje.Append("Las unidades de la partida cuyo artículo maneja series deben ser enteras.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;

          case 207:
            vntMensaje = new StringBuilder();
            vntMensaje.Append("El artículo de la partida debe tener registrado por lo menos 1 impuesto.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;
          
          case 208:
            vntMensaje = new StringBuilder();
            vntMensaje.Append("El precio del artículo de la partida es menor al mínimo permitido.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;

          case 209:
             // Code 209 is raised in ValidarDatos with its own message, so it is left as raised.
             break;

          case 1200: 
            vntMensaje = new StringBuilder();
            vntMensaje.Append("Los pedidos enviados no pueden ser modificados.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;

          case 1201:
            vntMensaje = new StringBuilder();
            vntMensaje.Append("Los pedidos por surtir no pueden ser modificados.");
            AException.MessageBrilalin = vntMensaje.ToString();
            break;
        }
      }
    }

    /// <summary>
    /// Recalcula el porcentaje de descuento de la partida a partir del precio mínimo del artículo.
    /// </summary>
    /// <param name="APrecioMinimo">Precio mínimo del artículo.</param>
    private void AjustaPorcentajeDsctoPrecioMinimo(decimal APrecioMinimo)
    {
      decimal vntPctjeDscto = 0;
      if (this.FPrecioUnitario != 0)
      {
        // Sets the discount so the net unit price equals the minimum: a price of 100.00 with a
        // minimum of 85.00 gives (1 - 0.85) × 100 = 15%. A zero price gives 0% instead of dividing
        // by zero. The other three percentages are cleared, and since fields are written directly,
        // no flags or notifications change.
        vntPctjeDscto = (1 - (APrecioMinimo / this.FPrecioUnitario)) * 100;
      }
      this.FPctjeDscto = TmspNumFuncs.RoundMin(vntPctjeDscto, 0.000001m);
      this.FPctjeDsctoVol = 0;
      this.FPctjeDsctoCli = 0;
      this.FPctjeDsctoPromo = 0;
    }

    /// <summary>
    /// Método que fuerza a no implementar el funcionamiento del método Guardar para la partida del pedido
    /// </summary>
    public override void Guardar()
    {
      // A partida is never saved or loaded on its own; Guardar and both Recuperar overloads always
      // throw.
      throw new TmspException("No hay implementacion del Guardar para las partidas del pedido.", 0, "BoPedidoPartida");
    }

    /// <summary>
    /// Método que fuerza a no implementar el funcionamiento del método Recuperar sin ID para la partida del pedido
    /// </summary>
    public override void Recuperar(bool ALazyMode)
    {
      throw new TmspException("No hay implementacion del Recuperar para las partidas del pedido.", 0, "BoPedidoPartida");
    }

    /// <summary>
    /// Método que fuerza a no implementar el funcionamiento del método Recuperar por ID para la partida del pedido
    /// </summary>
    public override void Recuperar(int AId, bool ALazyMode)
    {
      throw new TmspException("No hay implementacion del Recuperar por id para las partidas del pedido.", 0, "BoPedidoPartida");
    }


    /// <summary>
    /// Guarda un estado
    /// </summary>
    public override void GuardarEstado()
    {
      // The snapshot is built through the constructor, so taking it uses up the next value of the
      // order's FPosicionPartida counter and marks the order as modified. The setters below also
      // mark the order modified and its totals as not calculated.
      FEstadoPartida = new TmspBoPedidoPartida(this.FPedido);
      this.FEstadoPartida.Unidades = Unidades;
      this.FEstadoPartida.PctjeDscto = PctjeDscto;
      this.FEstadoPartida.PrecioUnitario = PrecioUnitario;
      this.FEstadoPartida.PctjeDsctoCli = PctjeDsctoCli;
      this.FEstadoPartida.PctjeDsctoPromo = PctjeDsctoPromo;
      this.FEstadoPartida.PctjeDsctoVol = PctjeDsctoVol;
      this.FEstadoPartida.Articulo = Articulo;
      this.FEstadoPartida.ClaveArticulo = ClaveArticulo;
      this.FEstadoPartida.DsctoExtra = DsctoExtra;
      this.FEstadoPartida.EsModificado = EsModificado;
      this.FEstadoPartida.EsNuevo = EsNuevo;
      this.FEstadoPartida.Id = Id;
      // Articulo is assigned before NombreArticulo and UVenta because those two setters write into
      // the snapshot's article object. With an article Id of 0, the name read here is the fixed
      // "Artículo dado de baja" text.
      this.FEstadoPartida.NombreArticulo = NombreArticulo;
      this.FEstadoPartida.Notas = Notas;
      this.FEstadoPartida.Persistor = Persistor;
      this.FEstadoPartida.Posicion = Posicion;
      this.FEstadoPartida.PrecioTotalNeto = PrecioTotalNeto;
      this.FEstadoPartida.UnidadesSurtidas = UnidadesSurtidas;
      this.FEstadoPartida.UVenta = UVenta;
    }

    /// <summary>
    /// Recupera un estado.
    /// </summary>
    public override void RecuperarEstado()
    {
      // Without a prior GuardarEstado, or after InicializarEstado, there is nothing to restore and
      // the partida is left as it is.
      if (this.FEstadoPartida == null)
      {
        return;
      }

      // Restoring goes through the public setters. Every value fires its change notification and
      // marks this partida and the order as modified, and the amount setters mark the order's
      // totals as not calculated.
      Unidades = FEstadoPartida.Unidades;
      PctjeDscto = FEstadoPartida.PctjeDscto;
      PrecioUnitario = FEstadoPartida.PrecioUnitario;
      PctjeDsctoCli = FEstadoPartida.PctjeDsctoCli;
      PctjeDsctoPromo = FEstadoPartida.PctjeDsctoPromo;
      PctjeDsctoVol = FEstadoPartida.PctjeDsctoVol;
      Articulo = FEstadoPartida.Articulo;
      ClaveArticulo = FEstadoPartida.ClaveArticulo;
      DsctoExtra = FEstadoPartida.DsctoExtra;
      EsModificado = FEstadoPartida.EsModificado;
      EsNuevo = FEstadoPartida.EsNuevo;
      Id = FEstadoPartida.Id;
      NombreArticulo = FEstadoPartida.NombreArticulo;
      Notas = FEstadoPartida.Notas;
      Persistor = FEstadoPartida.Persistor;
      Posicion = FEstadoPartida.Posicion;
      PrecioTotalNeto = FEstadoPartida.PrecioTotalNeto;
      UnidadesSurtidas = FEstadoPartida.UnidadesSurtidas;
      UVenta = FEstadoPartida.UVenta;
    }

    /// <summary>
    /// Inicializa el estado
    /// </summary>
    public override void InicializarEstado()
    {
      // Drops the snapshot, so a later RecuperarEstado does nothing.
      FEstadoPartida = null;
    }
    #endregion
  }
}
