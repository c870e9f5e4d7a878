/*
 * Persists and runs the sales ranking query. A strategy object, chosen at construction, supplies
 * the registry key and runs the actual data retrieval. Query parameters are saved and restored as
 * a serialized value under that key, with the value name "default". ObtenerDatos runs the strategy
 * inside an isolated transaction. Only after it commits are the in-memory tables post-processed to
 * add percentage columns and to drop an empty totals row.
 */
namespace LanraDor
{
  using BrilalinComun;
  using System;
  using System.Data;

  public class TmspPersConsVentasMayores : TmspPersConsulta
  {
    private readonly ImspStrtgyConsVentasMayores FStrategyPersistor;

    #region Constructores
    public TmspPersConsVentasMayores()
    {
      FStrategyPersistor = new TmspStrtgyConsVentasMayoresTodas();
      // The registry key comes from the strategy, so each strategy keeps its own saved query
      // parameters.
      FPersValorSerializado.LlaveRegistry = FStrategyPersistor.LlaveRegistry;
    }

    public TmspPersConsVentasMayores(ImspStrtgyConsVentasMayores AStrtgyConsVentasMayores)
    {
      FStrategyPersistor = AStrtgyConsVentasMayores;
      FPersValorSerializado.LlaveRegistry = FStrategyPersistor.LlaveRegistry;
    }
    #endregion
    
    protected override ImspConsulta Recuperar()
    {
      return FPersValorSerializado.Recuperar<TmspConsVentasMayores>();
    }

    protected override void GuardarSerializado(ImspConsulta AConsulta)
    {
      TmspConsVentasMayores lConsVentasMayores = AConsulta as TmspConsVentasMayores;
      FPersValorSerializado.Guardar<TmspConsVentasMayores>(lConsVentasMayores);
    }

    /// <summary>
    /// Ejecuta la consulta de 'Ventas por cliente-artículo'. Ordena la lista de artículos y clientes
    /// dependiendo de su valor (Cantidad o Importe), y elimina filas sobrantes.
    /// </summary>
    public override void ObtenerDatos(ImspConsulta AConsVentasMayores)
    {
      TmspConsVentasMayores lConsVentasMayores = AConsVentasMayores as TmspConsVentasMayores;
      try
      {
        // The strategy fills TblTotales and TblDesglose within one isolated transaction, which is
        // committed before any table processing starts.
        FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttOperacionAislada, false);
        FSesionBD.StartTransaction(this);

        FStrategyPersistor.EjecutarConsulta(lConsVentasMayores, FSesionBD);

        FSesionBD.CommitTransaction(this);
      }
      catch (TmspException lException)
      {
        // On a TmspException the transaction is rolled back and the message is reworded with the
        // action "generar". The bare throw then rethrows the same exception, so ProcesarDataTables
        // is skipped. Other exception types are not caught here.
        FSesionBD.RollbackTransaction(this);
        RedactarError(lException, "generar");
        throw;
      }

      ProcesarDataTables(lConsVentasMayores);
    }

    /// <summary>
    /// TblDesglose must be non-null, because it is enumerated without a check, while TblTotales may
    /// be null or empty.
    /// </summary>
    private static void ProcesarDataTables(TmspConsVentasMayores AConsVentasMayores)
    {
      decimal lTblDesgloseDecimalTotal = 0;
      decimal lDecimalTotalTotales = 0;

      if (AConsVentasMayores.TblTotales != null && AConsVentasMayores.TblTotales.Rows.Count > 0)
        lDecimalTotalTotales = TmspOpcion.OpcStrToDecimal(
          AConsVentasMayores.TblTotales.Rows[0]["CANTIDAD_TOTAL"].ToString());

      foreach (DataRow dataRow in AConsVentasMayores.TblDesglose.Rows)
      {
        decimal lDecimalSubTotal =
          TmspOpcion.OpcStrToDecimal(dataRow["VENTA_CANTIDAD"].ToString());

        // Percentages use amounts rounded to whole units with decimal division. For example, a
        // total of 1000.4 becomes 1000 and a row of 250.6 becomes 251, so PERC is 251 * 100 / 1000
        // = 25.1. A total that rounds to zero gives 0.
        if (Math.Round(lDecimalTotalTotales, 0) != 0)
          dataRow["PERC"] = Math.Round(lDecimalSubTotal, 0) * 100 / Math.Round(lDecimalTotalTotales, 0);
        else
          dataRow["PERC"] = 0;

        // Esta variable se utiliza para comprobar que se cumple el siguiente criterio de aceptación:
        // Determinar si la sumatoria del TMP_CXC_VENT_POR_CLI_ART.CANTIDAD es igual a cero. En caso de serlo, los VALORES no son válidos
        lTblDesgloseDecimalTotal += lDecimalSubTotal;
      }

      // If the breakdown sums to 600 and the total is 1000, the totals row gets
      // CANTIDAD_N_ELEMENTOS = 600 and PERC = 60. The inner check still skips PERC for a nonzero
      // total that rounds to zero, such as 0.3.
      if (lTblDesgloseDecimalTotal != 0 && lDecimalTotalTotales != 0) //La consulta general recuperó algún registro en BRILALIN_BD_RESUL
      {
        AConsVentasMayores.TblTotales.Rows[0]["CANTIDAD_N_ELEMENTOS"] = lTblDesgloseDecimalTotal;
        if (Math.Round(lDecimalTotalTotales, 0) != 0)
          AConsVentasMayores.TblTotales.Rows[0]["PERC"] = Math.Round(lTblDesgloseDecimalTotal, 0) * 100 / Math.Round(lDecimalTotalTotales, 0);
      }
      // When either sum is zero, the single totals row is removed so no totals are shown for an
      // empty result.
      if ((lTblDesgloseDecimalTotal == 0 || lDecimalTotalTotales == 0)
            && AConsVentasMayores.TblTotales != null && AConsVentasMayores.TblTotales.Rows.Count > 0)
        AConsVentasMayores.TblTotales.Rows.RemoveAt(0);
    }

    public override string GetLlaveRegistry()
    {
      // Without a strategy, the key is an empty string.
      if (FStrategyPersistor != null)
        return FStrategyPersistor.LlaveRegistry;

      return string.Empty;
    }

    protected override String GetNombreValorRegistry()
    {
      return "default";
    }
  }
}
