/*
 * Computes a sales document's totals in place. One pass over the lines sums each line's gross
 * amount and line discount into SubTotal and TotalDescuentoArt. Unless the call is read-only, it
 * then derives the document discount, spreads it over the lines as DsctoExtra, and runs the tax
 * calculator on each line to accumulate taxes and withholdings. The calculator instance is reused
 * for every line, so its per-line totals are read right after each CalcularImpuestos call.
 */
using System.Globalization;
using ObdeBex;
using BrilalinComun;

namespace LanraDor
{
  /// <summary>
  /// Calcula el total de un documento de venta.
  /// </summary>
  public class TmspCalcTotalesDoctoVe : ImspCalcTotalesDoctoVe
  {
    #region Propiedades
    /// <summary>
    /// Obtiene o establece el valor de la variable que representa a los impuestos a considerar en el documento 
    /// venta para los cálculos.
    /// </summary>
    public ImspCalcImpuestos CalcImpuestos { get; set; }
    #endregion

    #region Métodos

    /// <summary>
    /// Constructor de la clase.
    /// </summary>
    public TmspCalcTotalesDoctoVe()
    {
      // The default calculator loads the company's taxes through the "Empresa" session when it is
      // built; callers can replace it through CalcImpuestos.
      this.CalcImpuestos = new TmspCalcImpuestosPartida();
    }

    /// <summary>
    /// Obtiene los totales del documento de venta.
    /// </summary>
    /// <param name="ADoctoVe">Documento de venta.</param>
    /// <param name="ASoloLectura">Indica si los resultados son sólo para lectura.</param>
    public void CalculaTotales(ImspDoctoVe ADoctoVe, bool ASoloLectura)
    {
      decimal vntPctjeDscto;
      // Index of the last line whose amount after its own discount is positive; that line absorbs
      // the remainder of the document discount.
      int vntIndexParImpNeto2 = 0;

      if (ADoctoVe == null)
      {
        throw new TmspException("No se indicó el documento.", 0, " CalculaTotales ");
      }

      if (ADoctoVe.Cliente == null)
      {
        throw new TmspException("No se indicó el cliente.", 0, " CalculaTotales ");
      }

      if (ADoctoVe.Cliente.Id == 0)
      {
        throw new TmspException("No se indicó el cliente.", 0, " CalculaTotales ");
      }

      if (string.IsNullOrEmpty(ADoctoVe.Fecha.ToString(CultureInfo.CurrentCulture)))
      {
        throw new TmspException("No se indicó la fecha.", 0, " CalculaTotales ");
      }
      ADoctoVe.SubTotal = 0.00m;
      ADoctoVe.TotalDescuentoArt = 0.00m;
      // In read-only mode, taxes, withholdings, the document discount and each line's DsctoExtra
      // and PrecioTotalNeto are left as they were.
      if (ASoloLectura == false)
      {
        vntIndexParImpNeto2 = 0;
        ADoctoVe.TotalImpuestos = 0.00m;
        ADoctoVe.TotalRetenciones = 0.00m;
      }

      for (int vntIndice = 0; vntIndice < ADoctoVe.ListaPartidas.Count; vntIndice++)
      {
        // Each line is rounded to cents before summing, e.g. 2 units at 10.00 with 15% discount
        // add 20.00 to SubTotal and 3.00 to TotalDescuentoArt.
        decimal vntImporte = TmspNumFuncs.RoundMin(ADoctoVe.ListaPartidas[vntIndice].Unidades * ADoctoVe.ListaPartidas[vntIndice].PrecioUnitario, 0.01m);
        ADoctoVe.SubTotal += vntImporte;
        vntPctjeDscto = ADoctoVe.ListaPartidas[vntIndice].PctjeDscto / 100;
        decimal vntDescuento = TmspNumFuncs.RoundMin(vntImporte * vntPctjeDscto, 0.01m);
        ADoctoVe.TotalDescuentoArt += vntDescuento;
        if (vntImporte - vntDescuento > 0)
        {
          vntIndexParImpNeto2 = vntIndice;
        }
      }
            
      if (ASoloLectura == false)
      {        
        decimal vntBaseImponible = TmspNumFuncs.RoundMin(ADoctoVe.SubTotal - ADoctoVe.TotalDescuentoArt, 0.01m);
        // With "P" the percent drives the amount; otherwise the amount is given and the percent is
        // derived, e.g. 50.00 over a base of 200.00 gives 25%.
        if (ADoctoVe.TipoDscto == "P")
        {
          vntPctjeDscto = ADoctoVe.DsctoPctje / 100;
          ADoctoVe.DsctoImporte = TmspNumFuncs.RoundMin(vntBaseImponible * vntPctjeDscto, 0.01m);
        }
        else
        {
          if (vntBaseImponible > 0 && ADoctoVe.DsctoImporte <= vntBaseImponible)
          {
            ADoctoVe.DsctoPctje = TmspNumFuncs.RoundMin(ADoctoVe.DsctoImporte / vntBaseImponible * 100, 0.000001m);
          }
          else
          {
            ADoctoVe.DsctoPctje = 0;
          }
        }

        ADoctoVe.ImporteNeto = ADoctoVe.SubTotal - ADoctoVe.TotalDescuentoArt - ADoctoVe.DsctoImporte;
        
        // Se reparte entre las partidas del documento el descuento
        decimal vntDsctoExtraTemporal = ADoctoVe.DsctoImporte;
        // Each line takes DsctoPctje of its own net amount, except the chosen last positive line,
        // which takes what remains so the parts sum exactly to DsctoImporte. Example: 10.00 over
        // three lines of 100.00 gives 3.333333%, so 3.33, 3.33 and 3.34.
        for (int vntIndice = 0; vntIndice < ADoctoVe.ListaPartidas.Count; vntIndice++)
        {
          decimal vntImporte = ADoctoVe.ListaPartidas[vntIndice].ImporteNeto;
          decimal vntDsctoExtraPart;
          if (ADoctoVe.DsctoImporte > 0)
          {
            if (vntIndice == vntIndexParImpNeto2 && vntBaseImponible >= vntDsctoExtraTemporal)
            {
              vntDsctoExtraPart = vntDsctoExtraTemporal;
            }
            else
            {
              vntPctjeDscto = ADoctoVe.DsctoPctje / 100;
              vntDsctoExtraPart = TmspNumFuncs.RoundMin(vntPctjeDscto * vntImporte, 0.01m);
            }
            vntDsctoExtraTemporal -= vntDsctoExtraPart;
          }
          else
          {
            vntDsctoExtraPart = 0;
          }
          ADoctoVe.ListaPartidas[vntIndice].DsctoExtra = vntDsctoExtraPart;
          ADoctoVe.ListaPartidas[vntIndice].PrecioTotalNeto = TmspNumFuncs.RoundMin(vntImporte - vntDsctoExtraPart, 0.01m);
        }

        // Se calculan los impuestos de las partidas
        foreach (ImspPartidaVe vntPartida in ADoctoVe.ListaPartidas)
        {
          // The calculator taxes ImporteNeto minus DsctoExtra, so the discount must be distributed
          // before this loop runs.
          CalcImpuestos.CalcularImpuestos(vntPartida, ADoctoVe.ImpuestoSustituido, ADoctoVe.ImpuestoSustituto, ADoctoVe.Cliente);
          ADoctoVe.TotalImpuestos += CalcImpuestos.TotalImpuestosPartida;
          ADoctoVe.TotalRetenciones += CalcImpuestos.TotalRetencionesPartida;
        }
        ADoctoVe.TotalImpuestos = TmspNumFuncs.RoundMin(ADoctoVe.TotalImpuestos, 0.01m);
        ADoctoVe.TotalRetenciones = TmspNumFuncs.RoundMin(ADoctoVe.TotalRetenciones, 0.01m);
      }
    }
    #endregion
  }
}
