/*
 * Builds a visit's activity summary inside one read-only snapshot transaction. It reads the sales
 * documents and collection documents linked to the visit through DOCTOS_ENTRE_SIS. For visits of
 * existing customers, it also reads that customer's sales documents that no link row points to.
 * Orders are grouped per currency: one query lists the distinct currencies, then for each currency
 * a second query totals amount and count into one entry. Collections are summed and counted only
 * for the collection concept in the company preferences loaded by the constructor. The summary
 * must already carry its visit id when Recuperar runs.
 */
using ObdeBex;
using BrilalinComun;
using LanraDor;
using System;
using System.Data.Common;
using System.Text;

namespace  ElteVel
{
  public class TmspPersistorResumenDeActividadesVisita : TmspPersistor
  {
    #region Campos

    /// <summary>
    /// Summary being filled: its Id selects the visit, and its lists and totals receive the query
    /// results.
    /// </summary>
    readonly private TmspBoResumenDeActividadesVisita FBoResumenActVi;
    /// <summary>
    /// Company preferences; ConceptoCobroId decides which collection documents are summed and
    /// counted.
    /// </summary>
    readonly private TmspBoPreferenciasEmpresa FBoPrefEmpresa;

    #endregion


    #region Constructores

    public TmspPersistorResumenDeActividadesVisita(TmspBoResumenDeActividadesVisita AResumenActVi)
    {
      // Rejects a null summary before the session or preferences are touched.
      if (AResumenActVi == null)
      {
        throw new ArgumentNullException();
      }

      FSesionBD     = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
      FBoResumenActVi = AResumenActVi;
      FBoPrefEmpresa = new TmspBoPreferenciasEmpresa();
      // Preferences are read once here, so every later Recuperar call uses the collection concept
      // loaded at construction.
      FBoPrefEmpresa.Recuperar();
    }
    #endregion

    #region Metodos principales

    public override void Recuperar()
    {
      try
      {
        // A snapshot transaction makes every query below see the same data, so per-currency totals
        // agree with the currency list.
        FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadOnlySnapshot, false);
        FSesionBD.StartTransaction(this);
        // Both lists are cleared first, so a repeated call replaces earlier results instead of
        // appending to them.
        FBoResumenActVi.ListaResumenPedidosGenerados.Clear();
        FBoResumenActVi.ListaResumenPedidosXSurtir.Clear();

        //Recuperar las monedas de los pedidos surtidos en la visita.
        StringBuilder lStSql = new StringBuilder();
        lStSql.AppendLine("SELECT DISTINCT(A.MONEDA_ID)");
        lStSql.AppendLine("FROM DOCTOS_VE A");
        lStSql.AppendLine("JOIN DOCTOS_ENTRE_SIS B ON (A.DOCTO_VE_ID = B.DOCTO_DEST_ID) ");
        lStSql.AppendLine("WHERE B.DOCTO_FTE_ID = @VISITA_ID ");
        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", FBoResumenActVi.Id);

        // This reader stays open while the per-currency query inside the loop runs on the same
        // session; it is closed only after the loop ends.
        DbDataReader lMonedasPedidosSurtidos = FSesionBD.EjecutarQuery();

        while (lMonedasPedidosSurtidos.Read())
        {
          //Recuperar el monto y numero de pedidos por moneda
          lStSql = new StringBuilder();
          // Each order contributes IMPORTE_NETO + TOTAL_IMPUESTOS - TOTAL_RETENCIONES, for example
          // 100 + 16 - 4 = 112, summed over the visit's orders in one currency.
          lStSql.AppendLine("SELECT SUM(IMPORTE_NETO +  TOTAL_IMPUESTOS - ");
          lStSql.AppendLine("TOTAL_RETENCIONES) AS MONTO_PEDIDOS, ");
          lStSql.AppendLine("COUNT (DOCTO_VE_ID) AS NUMERO_PEDIDOS");
          lStSql.AppendLine("FROM DOCTOS_VE");
          lStSql.AppendLine("JOIN DOCTOS_ENTRE_SIS B ON (DOCTO_VE_ID = B.DOCTO_DEST_ID) ");
          lStSql.AppendLine("WHERE B.DOCTO_FTE_ID = @VISITA_ID ");
          lStSql.AppendLine("AND MONEDA_ID = @MONEDA_ID");

          FSesionBD.SetQuery(lStSql.ToString());
          FSesionBD.SetQueryParamAsId("VISITA_ID", FBoResumenActVi.Id);
          FSesionBD.SetQueryParamAsId("MONEDA_ID", (int)lMonedasPedidosSurtidos["MONEDA_ID"]);

          DbDataReader lPedidosPorMoneda = FSesionBD.EjecutarQuery();

          // The aggregate returns a single row, and an entry is added only when that row is read.
          if (lPedidosPorMoneda.Read())
          {
            TmspResumenDePedidosPorMoneda lResumenPorMoneda =
              new TmspResumenDePedidosPorMoneda() { Moneda = new TmspBoMoneda() { Id = (int)lMonedasPedidosSurtidos["MONEDA_ID"] } };

            // Loads the currency's own data by the id taken from the outer reader.
            lResumenPorMoneda.Moneda.Recuperar();
            lResumenPorMoneda.MontoPedidos = TmspOpcion.OpcStrToDecimal(lPedidosPorMoneda["MONTO_PEDIDOS"].ToString());
            lResumenPorMoneda.NumeroPedidos = TmspOpcion.OpcStrToInt(lPedidosPorMoneda["NUMERO_PEDIDOS"].ToString());

            FBoResumenActVi.ListaResumenPedidosGenerados.Add(lResumenPorMoneda);
          }
          lPedidosPorMoneda.Close();
        }
        lMonedasPedidosSurtidos.Close();

        // Reset before the query, so the total stays 0 when no row is read.
        FBoResumenActVi.MontoCobros = 0;
        lStSql = new StringBuilder();
        // This sum joins IMPORTES_DOCTOS_CC, so a document with several amount rows adds each row.
        // The count below counts documents, so both values cover the same documents by different
        // units.
        lStSql.AppendLine("SELECT SUM (B.IMPORTE + B.IMPUESTO) AS MONTO_COBROS ");
        lStSql.AppendLine("FROM DOCTOS_CC A ");
        lStSql.AppendLine("JOIN  IMPORTES_DOCTOS_CC B ");
        lStSql.AppendLine("ON (B.DOCTO_CC_ID = A.DOCTO_CC_ID) ");
        lStSql.AppendLine("JOIN DOCTOS_ENTRE_SIS C ON (A.DOCTO_CC_ID = C.DOCTO_DEST_ID) ");
        lStSql.AppendLine("WHERE A.NATURALEZA_CONCEPTO = 'R' ");
        lStSql.AppendLine("AND C.DOCTO_FTE_ID = @VISITA_ID ");
        lStSql.AppendLine("AND A.CONCEPTO_CC_ID = @COBRO_ID ");

        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", FBoResumenActVi.Id);
        FSesionBD.SetQueryParam("COBRO_ID", FBoPrefEmpresa.ConceptoCobroId);

        DbDataReader lMontoCobros = FSesionBD.EjecutarQuery();

        if (lMontoCobros.Read())
        {
          FBoResumenActVi.MontoCobros = TmspOpcion.OpcStrToDecimal(lMontoCobros["MONTO_COBROS"].ToString());
        }

        lMontoCobros.Close();

        // Reset before the query, so the count stays 0 when no row is read.
        FBoResumenActVi.Cobros = 0;
        lStSql = new StringBuilder();
        lStSql.AppendLine("SELECT COUNT(DOCTO_CC_ID) AS NUMERO_COBROS ");
        lStSql.AppendLine("FROM DOCTOS_CC  ");
        lStSql.AppendLine("JOIN DOCTOS_ENTRE_SIS B ON (DOCTO_CC_ID = B.DOCTO_DEST_ID) ");
        lStSql.AppendLine("WHERE  NATURALEZA_CONCEPTO = 'R' ");
        lStSql.AppendLine("AND B.DOCTO_FTE_ID = @VISITA_ID ");
        lStSql.AppendLine("AND CONCEPTO_CC_ID = @COBRO_ID");

        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", FBoResumenActVi.Id);
        FSesionBD.SetQueryParam("COBRO_ID", FBoPrefEmpresa.ConceptoCobroId);

        DbDataReader lNumCobros = FSesionBD.EjecutarQuery();

        if (lNumCobros.Read())
        {
          FBoResumenActVi.Cobros = TmspOpcion.OpcStrToInt(lNumCobros["NUMERO_COBROS"].ToString());
        }

        lNumCobros.Close();

        // Pending orders are skipped for new-customer summaries, so ListaResumenPedidosXSurtir
        // stays empty from the clear above.
        if (!FBoResumenActVi.EsResumenDeClienteNuevo)
        {
          // Runs inside this transaction and gives 0 when the visit row is not found.
          int lClienteID = GetClienteID();

          //Recuperar los pedidos pendietes por surti.
          lStSql = new StringBuilder();
          lStSql.AppendLine("SELECT DISTINCT(A.MONEDA_ID)");
          lStSql.AppendLine("FROM DOCTOS_VE A");
          lStSql.AppendLine("WHERE A.CLIENTE_ID = @CLIENTE_ID");
          // A document counts as pending when it is the destination of no DOCTOS_ENTRE_SIS row at
          // all, from this visit or any other.
          lStSql.AppendLine("AND A.DOCTO_VE_ID NOT IN (SELECT DOCTO_DEST_ID FROM DOCTOS_ENTRE_SIS) ");

          FSesionBD.SetQuery(lStSql.ToString());
          FSesionBD.SetQueryParamAsId("CLIENTE_ID", lClienteID);

          DbDataReader lMonedasPedidosPendientes = FSesionBD.EjecutarQuery();

          while (lMonedasPedidosPendientes.Read())
          {
            //Recuperar el monto y numero de pedidos por moneda
            lStSql = new StringBuilder();
            lStSql.AppendLine("SELECT SUM(IMPORTE_NETO + TOTAL_IMPUESTOS - ");
            lStSql.AppendLine("TOTAL_RETENCIONES) AS MONTO_PEDIDOS, ");
            lStSql.AppendLine("COUNT (DOCTO_VE_ID) AS NUMERO_PEDIDOS");
            lStSql.AppendLine("FROM DOCTOS_VE");
            lStSql.AppendLine("WHERE CLIENTE_ID = @CLIENTE_ID");
            lStSql.AppendLine("AND MONEDA_ID = @MONEDA_ID");
            lStSql.AppendLine("AND DOCTO_VE_ID NOT IN (SELECT DOCTO_DEST_ID FROM DOCTOS_ENTRE_SIS) ");

            FSesionBD.SetQuery(lStSql.ToString());
            FSesionBD.SetQueryParamAsId("MONEDA_ID", (int)lMonedasPedidosPendientes["MONEDA_ID"]);
            FSesionBD.SetQueryParamAsId("CLIENTE_ID", lClienteID);

            DbDataReader lPedidosPorMoneda = FSesionBD.EjecutarQuery();

            if (lPedidosPorMoneda.Read())
            {
              TmspResumenDePedidosPorMoneda lResumenPorMoneda =
                new TmspResumenDePedidosPorMoneda() { Moneda = new TmspBoMoneda() { Id = (int)lMonedasPedidosPendientes["MONEDA_ID"] } };

              lResumenPorMoneda.Moneda.Recuperar();
              lResumenPorMoneda.MontoPedidos = TmspOpcion.OpcStrToDecimal(lPedidosPorMoneda["MONTO_PEDIDOS"].ToString());
              lResumenPorMoneda.NumeroPedidos = TmspOpcion.OpcStrToInt(lPedidosPorMoneda["NUMERO_PEDIDOS"].ToString());

              FBoResumenActVi.ListaResumenPedidosXSurtir.Add(lResumenPorMoneda);
            }
            lPedidosPorMoneda.Close();
          }
          lMonedasPedidosPendientes.Close();
        }
        FSesionBD.CommitTransaction(this);
      }
      catch (System.Exception)
      {
        // Any exception rolls back the snapshot transaction and is rethrown unchanged to the
        // caller.
        FSesionBD.RollbackTransaction(this);
        throw;
      }

    }

    /// <summary>
    /// Sets the visit id before the full retrieval, since every query above is keyed by it.
    /// </summary>
    public override void Recuperar(int AElementoId)
    {
      FBoResumenActVi.Id = AElementoId;
      Recuperar();
    }

    #endregion

    #region Métodos privados

    /// <summary>
    /// Looks up the customer of the current visit and returns 0 when no VISITAS row matches. It
    /// starts no transaction, so it runs in whatever transaction the caller has open.
    /// </summary>
    public int  GetClienteID()
    {
      int lClienteId = 0;
      StringBuilder lStSql = new StringBuilder();
      lStSql.Append("SELECT CLIENTE_ID ");
      lStSql.Append("FROM VISITAS ");
      lStSql.Append("WHERE VISITA_ID = @VISITA_ID");

      FSesionBD.SetQuery(lStSql.ToString());
      FSesionBD.SetQueryParamAsId("VISITA_ID", FBoResumenActVi.Id);
      DbDataReader lLista = FSesionBD.EjecutarQuery();

      if (lLista.Read())
      {
        lClienteId = TmspOpcion.OpcStrToInt(lLista["CLIENTE_ID"].ToString());
      }

      lLista.Close();

      return lClienteId;

    }

    #endregion
  }
}
