using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrilalinComun;
using ObdeBex;

namespace LanraDor
{
  /// <summary>
  /// Maneja los impuestos de una partida de un documento de venta.
  /// </summary>
  public class TmspCalcImpuestosPartida : ImspCalcImpuestos
  {
    #region Variables privadas

    /// <summary>
    /// Maneja la persistencia del objeto TmspCalcImpuestos.
    /// </summary>
    private TmspPersistorCalcImpuestosPartida FPersistor;
    /// <summary>
    /// En esta lista se almacenan los Impuestos de la empresa, como objetos de negocio.
    /// </summary>
    public SortedList FListaImpuestos;
    private TmspBoImpuesto FImpuestoSustituido;
    private TmspBoImpuesto FImpuestoSustituto;
    private ImspPartidaVe FPartida;
    public TmspBoCliente FCliente;
    #endregion

    #region Propiedades

    /// <summary>
    /// Contiene los impuestos que paga el artículo de la 
    /// partida, se construye a partir de FListaImpuestos
    /// de acuerdo a los impuestos del artículo.
    /// </summary>
    public SortedList ListaImpuestosArticulo { get; set; }

    /// <summary>
    /// Obtiene o establece el total de los impuestos por partida
    /// del objeto TmspCalcImpuestos. 
    /// </summary>
    public decimal TotalImpuestosPartida { get; set; }

    /// <summary>
    /// Obtiene o establece el total de las retenciones por partida
    /// del objeto TmspCalcImpuestos. 
    /// </summary>
    public decimal TotalRetencionesPartida { get; set; }
    #endregion

    #region Métodos

    /// <summary>
    /// Realiza la inicialización del objeto creado, de sus propiedades
    /// y variables necesarias. 
    /// </summary>
    public TmspCalcImpuestosPartida()
    {
      // The parameterless constructor looks up the session named "Empresa".
      InicializarConstructor("Empresa");
    }

    /// <summary>
    /// Utilizado para cuando este objeto deba compartir la misma sesión
    /// de base de datos (para propósitos de transacciones o estados temporales
    /// (o Limbo).
    /// </summary>
    public TmspCalcImpuestosPartida(string ANombreSesion)
    {
      InicializarConstructor(ANombreSesion);
    }

    /// <summary>
    /// Constructor utilizado por otros objetos para compartir sesiones de BD.
    /// </summary>
    public TmspCalcImpuestosPartida(TmspSesionBD ASesion)
    {
      InicializarConstructor(ASesion);
    }

    /// <summary>
    /// Inicializa el constructor a partir del nombre de sesión.
    /// </summary>
    private void InicializarConstructor(string ANombreSesion)
    {
      this.ListaImpuestosArticulo = new SortedList();
      this.FPersistor = new TmspPersistorCalcImpuestosPartida();
      this.FPersistor.SesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ANombreSesion);
      FListaImpuestos = new SortedList();
      CrearImpuestos(ANombreSesion);
    }

    /// <summary>
    /// Inicializa el constructor a partir de una sesión.
    /// </summary>
    private void InicializarConstructor(TmspSesionBD ASesion)
    {
      this.ListaImpuestosArticulo = new SortedList();
      this.FPersistor = new TmspPersistorCalcImpuestosPartida(ASesion);
      this.FPersistor.SesionBD = ASesion;
      FListaImpuestos = new SortedList();
      CrearImpuestos(ASesion);
    }

    /// <summary>
    /// Crea la lista de impuestos de la empresa, utilizando para ello
    /// el persistor.
    /// </summary>
    private void CrearImpuestos(string ANombreSesion)
    {
      TmspBoImpuesto vntBoImpuesto;

      //Itera sobre los impuestos y carga cada uno en la lista de
      //FListaImpuestos.
      foreach (int vntIdImpuesto in FPersistor.GetImpuestosEmpresa())
      {
        vntBoImpuesto = new TmspBoImpuesto(ANombreSesion);
        vntBoImpuesto.Recuperar(vntIdImpuesto, false);
        // SortedList.Add throws if GetImpuestosEmpresa returns the same id twice.
        FListaImpuestos.Add(vntIdImpuesto, vntBoImpuesto);
      }
    }

    /// <summary>
    /// Crea la lista de impuestos de la empresa utilizando la sesión indicada.
    /// </summary>
    private void CrearImpuestos(TmspSesionBD ASesion)
    {
      TmspBoImpuesto vntBoImpuesto;
      // itera sobre ids y carga cada uno en Impuestos
      foreach (int vntIdImpuesto in FPersistor.GetImpuestosEmpresa())
      {
        vntBoImpuesto = new TmspBoImpuesto(ASesion);
        vntBoImpuesto.Recuperar(vntIdImpuesto, false);
        FListaImpuestos.Add(vntIdImpuesto, vntBoImpuesto);
      }
    }

    /// <summary>
    /// Llena ListaImpuestos con los impuestos que aplican en la Partida del Doctoa
    /// </summary>
    private void LlenarLista()
    {
      List<int> vntLinpuesArtiProy = this.FPartida.Articulo.GetImpuestosIds();
      // An article without taxes leaves ListaImpuestosArticulo empty, so both totals stay at zero.
      if (vntLinpuesArtiProy.Count == 0)
      {
        return;
      }
      TmspImpuestoArticulo vntLimpArt;
      foreach (int vntId in vntLinpuesArtiProy)
      {
        vntLimpArt = new TmspImpuestoArticulo();
        // The taxable base is the net amount minus the extra discount, rounded with RoundMin to
        // 0.01 before any tax is applied.
        vntLimpArt.CantidadVenta = TmspNumFuncs.RoundMin(FPartida.ImporteNeto - FPartida.DsctoExtra, 0.01m);
        int vntImpId = vntId;
        //Si se está de acuerdo en sustituir alguno de los impuestos del artículo en el listado de impuestos, se realiza la sustitución del impuesto.
        if (FImpuestoSustituido != null && FImpuestoSustituto != null && vntId == FImpuestoSustituido.Id)
        {
          vntImpId = FImpuestoSustituto.Id;
        }
        // Article taxes that are not among the company taxes are skipped silently.
        int vntPosImp = FListaImpuestos.IndexOfKey(vntImpId);
        if (vntPosImp != -1)
        {
          vntLimpArt.Impuesto = (TmspBoImpuesto)FListaImpuestos.GetByIndex(vntPosImp);
        }
        else
        {
          continue;
        }
        // si tipo de impuesto es edo. cuenta y se cobran impuestos
        // o si es de retenciones y se retienen impuestos
        // se agregan a la lista
        if ((vntLimpArt.Impuesto.TipoImpuesto.Naturaleza == TmspCommon.TmspNaturalezaImpuestoType.tninOtros && FCliente.CobrarImpuestos) ||
              ((vntLimpArt.Impuesto.TipoImpuesto.Naturaleza == TmspCommon.TmspNaturalezaImpuestoType.tninRetenido) && FCliente.RetieneImpuestos))
        {
          //Si el impuesto ya se de sustituyó y éste ya se encuentra en la lista (previamente sustituido) entonces no se agrega.
          if (ListaImpuestosArticulo.IndexOfKey(vntImpId) == -1)
          {
            // The key is the id after substitution. If the article carries both the replaced and
            // the replacing tax, only the first one met is kept, because SortedList.Add would
            // throw on the second.
            ListaImpuestosArticulo.Add(vntImpId, vntLimpArt);
          }
        }
      }
    }

    /// <summary>
    /// Inicializa el objeto en su totalidad, inclusive la lista de impuestos de la empresa.
    /// </summary>
    private void Inicializar()
    {
      this.ListaImpuestosArticulo.Clear();
      this.FPartida = null;
      this.TotalImpuestosPartida = 0;
      this.TotalRetencionesPartida = 0;
      this.FImpuestoSustituido = null;
      this.FImpuestoSustituto = null;
    }

    /// <summary>
    /// Realiza el procesamiento del impuesto ALImpuestoArticulo
    /// </summary>
    /// <param name="ALImpArt"></param>
    /// <returns>bool</returns>
    private bool ProcesarImpuesto(TmspImpuestoArticulo ALImpArt)
    {
      // Taxes already resolved return true, so CalcularImpuestos recomputes them on later passes
      // with unchanged inputs and gets the same result.
      if (ALImpArt.Listo)
      {
        return true;
      }

      // Si el tipo de impuesto no grava a otros impuestos, entonces la cantidad de 
      // otros impuestos=0
      if (ALImpArt.Impuesto.TipoImpuesto.TiposGravados.Count == 0)
      {
        ALImpArt.CantidadOtrosImpuestos = 0;
        return true;
      }

      // itera ListaImpuestos evaluando si gravan impuesto
      int vntIdImpuesto = ALImpArt.Impuesto.Id;
      // Reset on every attempt, because a tax retried in a later pass would otherwise add the
      // dependencies it already summed a second time.
      ALImpArt.CantidadOtrosImpuestos = 0;
      for (int vntIndex = 0; vntIndex < ListaImpuestosArticulo.Count; vntIndex++)
      {
        TmspImpuestoArticulo vntImpListaArt = (TmspImpuestoArticulo)ListaImpuestosArticulo.GetByIndex(vntIndex);        
        // The tax itself is excluded by id, so a type that lists its own type among TiposGravados
        // does not wait on itself.
        if (vntImpListaArt.Impuesto.Id != vntIdImpuesto && 
            ALImpArt.Impuesto.TipoImpuesto.TiposGravados.Contains(vntImpListaArt.Impuesto.TipoImpuesto.Id))
        {
          //Si el impuesto gravado está procesado, agregarlo a impuesto virtual
          if (vntImpListaArt.Listo)
          {
            ALImpArt.CantidadOtrosImpuestos += vntImpListaArt.TotalImpuestos;
          }
          else
          {
            // One unresolved dependency postpones this tax to the next pass. The partial sum is
            // discarded by the reset above.
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Este método calcula los impuestos de la Partida del Documento Venta. 
    /// </summary>
    public void CalcularImpuestos(ImspPartidaVe APartida, TmspBoImpuesto AImpuestoSustituido, TmspBoImpuesto AImpuestoSustituto, TmspBoCliente ACliente)
    {
      bool vntContinua = true;
      int vntIteraciones = 0;

      // Runs before validation, so a call that throws leaves no data from a previous line.
      Inicializar();
      if (APartida == null)
      {
        throw new TmspException("No se indicó partida.", 0, "");
      }
      this.FPartida = APartida;

      if (AImpuestoSustituido != null || AImpuestoSustituto != null)
      {
        if (AImpuestoSustituto == null)
        {
          throw new TmspException("No se indicó impuesto sustituto.", 0, "");
        }
        if (AImpuestoSustituido == null)
        {
          throw new TmspException("No se indicó impuesto sustituido.", 0, "");
        }
        // Equal ids are rejected only when at least one of them is nonzero.
        if (AImpuestoSustituido.Id != 0 || AImpuestoSustituto.Id != 0)
        {
          if (AImpuestoSustituido.Id == AImpuestoSustituto.Id)
          {
            throw new TmspException("Los impuestos sustituido y sustituto deben ser distintos.", 0, "");
          }
        }
        this.FImpuestoSustituido = AImpuestoSustituido;
        this.FImpuestoSustituto = AImpuestoSustituto;
      }

      if (ACliente == null)
      {
        throw new TmspException("No se indicó cliente.", 0, "");
      }
      // FCliente must be assigned before LlenarLista, which reads CobrarImpuestos and
      // RetieneImpuestos from it.
      this.FCliente = ACliente;
      LlenarLista();

      TmspImpuestoArticulo vntImpArt;
      // At most six passes (0 to 5). Each pass resolves, in key order, the taxes whose taxed
      // dependencies are already finished. A chain deeper than that, or a cycle between taxes,
      // leaves the rest never marked Listo.
      while (vntContinua && vntIteraciones <= 5)
      {
        vntContinua = false;
        for (int vntIndex = 0; vntIndex < this.ListaImpuestosArticulo.Count; vntIndex++)
        {
          vntImpArt = ((TmspImpuestoArticulo)this.ListaImpuestosArticulo.GetByIndex(vntIndex));
          if (!ProcesarImpuesto(vntImpArt))
          {
            vntContinua = true;
          }
          else
          {
            // Tax on tax: with CantidadVenta 100, CantidadOtrosImpuestos 8 and PctjeImpuesto 16,
            // TotalImpuestos is (100 + 8) * 0.16 = 17.28. The amount is not rounded here.
            vntImpArt.TotalImpuestos = (vntImpArt.CantidadVenta + vntImpArt.CantidadOtrosImpuestos) * (vntImpArt.Impuesto.PctjeImpuesto / 100.00m);
            vntImpArt.Listo = true;
          }
        }
        vntIteraciones++;
      }

      // Each tax is rounded to 0.01 before being added, so the totals are sums of rounded amounts
      // rather than a rounded sum.
      for (int vntI = 0; vntI < this.ListaImpuestosArticulo.Count; vntI++)
      {
        vntImpArt = ((TmspImpuestoArticulo)this.ListaImpuestosArticulo.GetByIndex(vntI));
        if (vntImpArt.Impuesto.TipoImpuesto.Naturaleza == TmspCommon.TmspNaturalezaImpuestoType.tninOtros)
        {
          this.TotalImpuestosPartida += TmspNumFuncs.RoundMin(vntImpArt.TotalImpuestos, 0.01m);
        }
        if (vntImpArt.Impuesto.TipoImpuesto.Naturaleza == TmspCommon.TmspNaturalezaImpuestoType.tninRetenido)
        {
          this.TotalRetencionesPartida += TmspNumFuncs.RoundMin(vntImpArt.TotalImpuestos, 0.01m);
        }
      }
    }
    #endregion
  }
}
