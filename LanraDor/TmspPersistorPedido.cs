/*
 * Persists one sales order held in FBoPedido. Reading goes through SQL on the FSesionBD session:
 * the DOCTOS_VE header row is read first, then its DOCTOS_VE_DET lines. Saving goes through the
 * ApiMspBasicaExt and ApiLanraDorExt calls instead, under a process-wide lock: connect, start an
 * API transaction, create the document, send one line per partida, apply it, confirm the stored
 * total is above zero, and for an edited order delete the old header and point FBoPedido.Id at the
 * new document. Most public methods open and commit their own reader or writer transaction on
 * FSesionBD, while the private helpers run inside their caller's. ChecarErrorMsp turns positive
 * API codes into exceptions that name the line being sent via FNumPartida.
 */
using ApisMicrosip;
using BrilalinComun;
using ObdeBex;
using DorreRel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace LanraDor
{
  /// <summary>
  /// An instance is tied to the order given to the constructor; the methods that save or reload use
  /// FBoPedido, while the factor checks and RecuperarPedidosPorPeriodo work only on their
  /// arguments.
  /// </summary>
  public class TmspPersistorPedido : TmspPersistor
  {
    #region Attributes

    /// <summary>
    /// Order being read or saved; it is never null after construction, and Recuperar and Guardar
    /// overwrite its fields and Id in place.
    /// </summary>
    protected TmspBoPedido FBoPedido;
    /// <summary>
    /// Static, so one lock object is shared by every instance in the process; Guardar holds it
    /// across the whole API sequence so two saves cannot interleave NuevoPedido, the line calls and
    /// AplicaPedido, which take no document handle and read the new id back through GetDoctoVeId.
    /// </summary>
    private static readonly object FLocker = new object();

    #endregion Attributes

    #region Operations

    /// <summary>
    /// 1-based number of the line being sent in Guardar, passed by ChecarErrorMsp to
    /// MapearErrorApi; it is reset to 1 per save and raised after each line, so with three lines a
    /// failure on the second reports 2 and a failure in AplicaPedido reports 4.
    /// </summary>
    private int FNumPartida;

    public TmspPersistorPedido(TmspBoPedido APedido)
    {
      // Fails before the session is looked up when no order is given.
      if (APedido == null)
      {
        throw new TmspException("No se indicó el Pedido.", 0, "");
      }

      // Session registered under "Empresa" in the global singleton; every SQL statement in this
      // class runs on it, and Guardar builds its API connection from its parameters.
      this.FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
      this.FBoPedido = APedido;
    }


    /// <summary>
    /// Refills FBoPedido.ListaPartidas for the current FBoPedido.Id; it opens no transaction, so it
    /// runs inside Recuperar's reader transaction, and clearing first means a reload never keeps
    /// stale lines.
    /// </summary>
    private void RecuperarPartidas()
    {
      TmspBoMoneda LBoMoneda = new TmspBoMoneda();
      TmspPersistorMisc LPersMisc = new TmspPersistorMisc();

      this.FBoPedido.ListaPartidas.Clear();

      StringBuilder LEjecutor = new StringBuilder();
      LEjecutor.AppendLine("SELECT A.* ");
      LEjecutor.AppendLine("FROM DOCTOS_VE_DET A ");
      LEjecutor.AppendLine("JOIN ARTICULOS B ON (A.ARTICULO_ID = B.ARTICULO_ID) ");
      // The inner join with ARTICULOS drops lines whose article row is absent, lines with ROL 'C'
      // are left out, and ORDER BY POSICION keeps the list in document order.
      LEjecutor.AppendLine("WHERE A.DOCTO_VE_ID = @DOCTO_VE_ID AND A.ROL <> 'C'");
      LEjecutor.AppendLine("ORDER BY A.POSICION");

      this.FSesionBD.SetQuery(LEjecutor.ToString());
      this.FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", this.FBoPedido.Id);

      DataTable LTable = this.FSesionBD.EjecutarQueryVista();

      // No table or no rows leaves the list empty after the Clear above.
      if (LTable != null)
        if (LTable.Rows.Count > 0)
        {
          foreach (DataRow LRow in LTable.Rows)
          {
            TmspBoPedidoPartida LBoPedidoPartida = new TmspBoPedidoPartida(FBoPedido)
            {
              Id = TmspOpcion.OpcStrToInt(LRow["DOCTO_VE_DET_ID"].ToString())
            };
            // The article id is set before RecuperarObjetosEmbebidos so that call sees the id read
            // from this row; the remaining columns are copied afterwards.
            LBoPedidoPartida.Articulo.Id = TmspOpcion.OpcStrToInt(LRow["ARTICULO_ID"].ToString());
            LBoPedidoPartida.RecuperarObjetosEmbebidos();
            LBoPedidoPartida.ClaveArticulo = LRow["CLAVE_ARTICULO"].ToString();
            LBoPedidoPartida.PrecioUnitario = TmspOpcion.OpcStrToDecimal(LRow["PRECIO_UNITARIO"].ToString());
            LBoPedidoPartida.PctjeDscto = TmspOpcion.OpcStrToDecimal(LRow["PCTJE_DSCTO"].ToString());
            LBoPedidoPartida.PctjeDsctoVol =
                TmspOpcion.OpcStrToDecimal(LRow["PCTJE_DSCTO_VOL"].ToString());
            LBoPedidoPartida.PctjeDsctoCli =
                TmspOpcion.OpcStrToDecimal(LRow["PCTJE_DSCTO_CLI"].ToString());
            LBoPedidoPartida.PctjeDsctoPromo =
                TmspOpcion.OpcStrToDecimal(LRow["PCTJE_DSCTO_PROMO"].ToString());
            LBoPedidoPartida.Unidades = TmspOpcion.OpcStrToDecimal(LRow["UNIDADES"].ToString());
            LBoPedidoPartida.UnidadesSurtidas =
                TmspOpcion.OpcStrToDecimal(LRow["UNIDADES_SURT_DEV"].ToString());
            LBoPedidoPartida.Notas = LRow["NOTAS"].ToString();
            LBoPedidoPartida.Posicion = TmspOpcion.OpcStrToInt(LRow["POSICION"].ToString());
            // Marked as loaded and unchanged, so the line counts as persisted rather than pending.
            LBoPedidoPartida.EsNuevo = false;
            LBoPedidoPartida.EsModificado = false;
            FBoPedido.ListaPartidas.Add(LBoPedidoPartida);
          }
        }
    }

    /// <summary>
    /// Same load as the parameterless overload but fills the given order, which lets
    /// RecuperarPedidosPorPeriodo load lines for many orders in its own transaction; APedido.Id
    /// must already be set.
    /// </summary>
    private void RecuperarPartidas(TmspBoPedido APedido)
    {
      TmspBoMoneda LBoMoneda = new TmspBoMoneda();
      TmspPersistorMisc LPersMisc = new TmspPersistorMisc();

      APedido.ListaPartidas.Clear();

      StringBuilder LEjecutor = new StringBuilder();
      LEjecutor.AppendLine("SELECT A.* ");
      LEjecutor.AppendLine("FROM DOCTOS_VE_DET A ");
      LEjecutor.AppendLine("JOIN ARTICULOS B ON (A.ARTICULO_ID = B.ARTICULO_ID) ");
      LEjecutor.AppendLine("WHERE A.DOCTO_VE_ID = @DOCTO_VE_ID AND A.ROL <> 'C'");
      LEjecutor.AppendLine("ORDER BY A.POSICION");

      this.FSesionBD.SetQuery(LEjecutor.ToString());
      this.FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", APedido.Id);

      DataTable LTable = this.FSesionBD.EjecutarQueryVista();

      if (LTable != null)
        if (LTable.Rows.Count > 0)
        {
          foreach (DataRow LRow in LTable.Rows)
          {
            TmspBoPedidoPartida LBoPedidoPartida = new TmspBoPedidoPartida(APedido)
            {
              Id = TmspOpcion.OpcStrToInt(LRow["DOCTO_VE_DET_ID"].ToString())
            };
            LBoPedidoPartida.Articulo.Id = TmspOpcion.OpcStrToInt(LRow["ARTICULO_ID"].ToString());
            LBoPedidoPartida.RecuperarObjetosEmbebidos();
            LBoPedidoPartida.ClaveArticulo = LRow["CLAVE_ARTICULO"].ToString();
            LBoPedidoPartida.PrecioUnitario = TmspOpcion.OpcStrToDecimal(LRow["PRECIO_UNITARIO"].ToString());
            LBoPedidoPartida.PctjeDscto = TmspOpcion.OpcStrToDecimal(LRow["PCTJE_DSCTO"].ToString());
            LBoPedidoPartida.PctjeDsctoVol =
                TmspOpcion.OpcStrToDecimal(LRow["PCTJE_DSCTO_VOL"].ToString());
            LBoPedidoPartida.PctjeDsctoCli =
                TmspOpcion.OpcStrToDecimal(LRow["PCTJE_DSCTO_CLI"].ToString());
            LBoPedidoPartida.PctjeDsctoPromo =
                TmspOpcion.OpcStrToDecimal(LRow["PCTJE_DSCTO_PROMO"].ToString());
            LBoPedidoPartida.Unidades = TmspOpcion.OpcStrToDecimal(LRow["UNIDADES"].ToString());
            LBoPedidoPartida.UnidadesSurtidas =
                TmspOpcion.OpcStrToDecimal(LRow["UNIDADES_SURT_DEV"].ToString());
            LBoPedidoPartida.Notas = LRow["NOTAS"].ToString();
            LBoPedidoPartida.Posicion = TmspOpcion.OpcStrToInt(LRow["POSICION"].ToString());
            LBoPedidoPartida.EsNuevo = false;
            LBoPedidoPartida.EsModificado = false;
            APedido.ListaPartidas.Add(LBoPedidoPartida);
          }
        }
    }

    /// <summary>
    /// Sets ESTATUS to 'C' in its own writer transaction; the header row stays in DOCTOS_VE and its
    /// lines are not touched.
    /// </summary>
    public override void Cancelar()
    {
      FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttWriter, false);
      FSesionBD.StartTransaction(this);

      StringBuilder LEjecutor = new StringBuilder();
      LEjecutor.Append("UPDATE DOCTOS_VE SET ESTATUS = 'C' ");
      LEjecutor.Append("WHERE DOCTO_VE_ID = ");
      LEjecutor.Append(this.FBoPedido.Id);

      this.FSesionBD.SetQuery(LEjecutor.ToString());
      this.FSesionBD.EjecutarQueryUpdate();

      FSesionBD.CommitTransaction(this);
    }

    /// <summary>
    /// Every save creates a new document through the API: a new order uses the company's order
    /// series, while an edited one is rebuilt as a new document and its old header row is deleted
    /// afterwards.
    /// </summary>
    public override void Guardar()
    {
      TmspBoPreferenciasEmpresa LPreferenciaEmpresa =
          new TmspBoPreferenciasEmpresa();
      LPreferenciaEmpresa.Recuperar();
      LPreferenciaEmpresa.SetSeriePedidos();
      string LSerieFolio = LPreferenciaEmpresa.SeriePedidos;

      // Edited orders send a fixed serie-folio to NuevoPedido; the folio held in FBoPedido is
      // written over it by the UPDATE after the API part.
      if (!FBoPedido.EsNuevo)
      {
        LSerieFolio = "XXX000001";
      }

      // The API takes the three preferences as 0/1 integers, e.g. committing units and accepting
      // partial lines but not partial orders gives SetReglasPedidos(1, 0, 1).
      int LComprometerUnidadesPed = 0;
      int LPedidosParciales = 0;
      int LPartidasParciales = 0;

      if (LPreferenciaEmpresa.ComprometerUnidadesEnPedidos)
      {
        LComprometerUnidadesPed = 1;
      }

      if (LPreferenciaEmpresa.AceptarPedidosParciales)
      {
        LPedidosParciales = 1;
      }

      if (LPreferenciaEmpresa.AceptarPartidasParciales)
      {
        LPartidasParciales = 1;
      }

      // The lock covers the API sequence and the SQL step for an edited order, but not
      // ActualizarDatosEnvio at the end.
      lock (FLocker)
      {
        int LCodigoError;
        int LNumDocto = 0;
        this.FNumPartida = 1;

        try
        {
          ApiMspBasicaExt.SetErrorHandling(0, 0);  //microsip API - configuracion de mensajes de error: 0 - no mostrar, 1 - mostrar todos los errores, 2 - mostrar errores criticos
          // Reuses an open API connection; otherwise it connects with server S, path P and name N
          // joined as 'S:PN.fdb', so DatabasePath has to end with its own separator.
          if (ApiMspBasicaExt.DBConnected(0) == 0)
          {
            LCodigoError = ApiMspBasicaExt.DBConnect(0,
                FSesionBD.ParametrosDeSesion.Servidor + ":" +
                FSesionBD.ParametrosDeSesion.DatabasePath +
                FSesionBD.ParametrosDeSesion.NombreBD + ".fdb",
                FSesionBD.ParametrosDeSesion.Usuario, FSesionBD.ParametrosDeSesion.Password);
            ChecarErrorMsp(LCodigoError, "ba");
          }

          // The API transaction is started before SetDBVentas binds the sales layer; each step's
          // code passes through ChecarErrorMsp so a positive code stops the sequence.
          LCodigoError = ApiMspBasicaExt.TrnStart(0);
          ChecarErrorMsp(LCodigoError, "ba");

          ApiLanraDorExt.veSetErrorHandling(0, 0);//microsip API - configuracion de mensajes de error: 0 - no mostrar, 1 - mostrar todos los errores, 2 - mostrar errores criticos
          LCodigoError = ApiLanraDorExt.SetDBVentas(0);
          ChecarErrorMsp(LCodigoError, "ve");

          // Sales rules are sent only when committing units is enabled; otherwise the two partial
          // flags are not sent at all.
          if (LComprometerUnidadesPed != 0)
          {
            ApiLanraDorExt.SetReglasPedidos(LComprometerUnidadesPed, LPedidosParciales, LPartidasParciales);
          }

          // The order date is formatted dd/MM/yyyy and passed in both date positions; client,
          // warehouse, purchase order, description, seller, the two tax ids and currency come from
          // FBoPedido.
          LCodigoError = ApiLanraDorExt.NuevoPedido(FBoPedido.Fecha.ToString("dd/MM/yyyy"), LSerieFolio, FBoPedido.Cliente.Id, 0, FBoPedido.AlmacenId,
                        FBoPedido.Fecha.ToString("dd/MM/yyyy"), "P", 0.00, FBoPedido.OrdenCompra, FBoPedido.Descripcion, FBoPedido.VendedorId,
                        FBoPedido.ImpuestoSustituido.Id, FBoPedido.ImpuestoSustituto.Id, FBoPedido.Moneda.Id);

          ChecarErrorMsp(LCodigoError, "ve");
          LNumDocto = 0;
          // Reads back the id given to the document just created; it becomes FBoPedido.Id at the
          // end.
          LCodigoError = ApiLanraDorExt.GetDoctoVeId(ref LNumDocto);
          ChecarErrorMsp(LCodigoError, "ve");

          foreach (TmspBoPedidoPartida LPartida in this.FBoPedido.ListaPartidas)
          {
            // Units, price and the client, volume and promotion discounts are converted from
            // decimal to double; PctjeDscto and Posicion are not passed.
            LCodigoError =
                ApiLanraDorExt.RenglonPedidoDesctos(LPartida.Articulo.Id, (double)LPartida.Unidades,
                (double)LPartida.PrecioUnitario, (double)LPartida.PctjeDsctoCli, (double)LPartida.PctjeDsctoVol,
                (double)LPartida.PctjeDsctoPromo, LPartida.Notas);

            // ChecarErrorMsp throws only for positive codes, so a negative return here is passed
            // over like zero.
            if (LCodigoError != 0)
            {
              ChecarErrorMsp(LCodigoError, "ve");
            }
            FNumPartida++;
          }

          LCodigoError = ApiLanraDorExt.AplicaPedido();
          ChecarErrorMsp(LCodigoError, "ve");

          //2020-01-22 a veces para los documentos muy rápidos el campo TOTAL_IMPTOS_LOCAL
          //con el que se actualizan los impuestos en el método AplicaPedido, no se actualiza
          //como se esperaba. No se tenía este comportamiento hasta la versión v4.6
          //Entonces se implementa un código que vigile lo que nos interesa verificar en los 
          //campos TOTAL_IMPTOS_LOCAL e IMPORTE_NETO, si el IMPORTE_NETO es superior a 0
          //y el campo TOTAL_IMPTOS_LOCAL no lo es, se volverán a recalcular los totales
          TmspPersDoctoVe LPersDoctoVe = new TmspPersDoctoVe();
          // Up to three rounds: each reads the stored total and, if it is 0, recalculates and
          // reads again; a positive total ends the loop, e.g. 0 then 150 after recalculation
          // breaks in the first round, while three rounds of 0 fall through to the check below.
          int LTotalIntentos = 0;
          decimal LImporteNeto = 0;
          do
          {
            LImporteNeto = LPersDoctoVe.RecuperarTotalGuardadosEnDoctoVe(LNumDocto);
            if (LImporteNeto == 0)
            {
              //recalcular totales
              LPersDoctoVe.RecalcularTotales(LNumDocto);
              //consultar totales nuevamente
              LImporteNeto = LPersDoctoVe.RecuperarTotalGuardadosEnDoctoVe(LNumDocto);
            }
            if (LImporteNeto > 0)
            {
              break;
            }
            LTotalIntentos++;
          } while (LTotalIntentos < 3);

          // A document still totalling 0 is deleted before throwing; the catch below then also
          // aborts the API document and disconnects.
          if (LImporteNeto == 0)
          {
            LPersDoctoVe.EliminarDoctoVE(LNumDocto);
            throw new TmspException("No fue posible crear el pedido debido a que su importe total es 0. Intente registrar el pedido nuevamente",
                                    (int)TmspCommon.TmspApplicationExceptionTypes.aetPersistorData, "TmspPersPedido.Guardar");
          }

          // On success the API connection is closed with handle -1, so the next save connects
          // again.
          if (ApiMspBasicaExt.DBConnected(0) == 1)
          {
            LCodigoError = ApiMspBasicaExt.DBDisconnect(-1);
            ChecarErrorMsp(LCodigoError, "ba");
          }
        }
        catch (DllNotFoundException ex)
        {
          // When the native library cannot be found, a plain Exception with a fixed message is
          // thrown; this path tries no abort or disconnect.
          throw new Exception(
              "@No se localizó el candado Microsip, o el Api Microsip en el servidor de servicios de sincronización. Consulte al Administrador del sistema.@",
              ex);
        }
        catch (Exception ex)
        {
          // Any other failure, the zero-total TmspException included, aborts the open sales
          // document and disconnects only while still connected, then rethrows as a plain
          // Exception with the same message and the caught exception as inner; a throw from
          // ChecarErrorMsp here replaces it.
          if (ApiMspBasicaExt.DBConnected(0) == 1)
          {
            ApiLanraDorExt.AbortaDoctoVentas();
            LCodigoError = ApiMspBasicaExt.DBDisconnect(-1);
            ChecarErrorMsp(LCodigoError, "ba");
          }
          throw new Exception(ex.Message, ex);
        }
        // Edited order: the old header row is deleted by its previous id before FBoPedido.Id is
        // switched to the new document, so the order of these two steps matters; this runs on
        // FSesionBD, not through the API.
        if (!FBoPedido.EsNuevo)
        {
          FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttWriter, false);
          FSesionBD.StartTransaction(this);

          StringBuilder LEjecutor = new StringBuilder();
          LEjecutor.Append("DELETE FROM DOCTOS_VE ");
          LEjecutor.Append("WHERE DOCTO_VE_ID = @DOCTO_VE_ID");

          this.FSesionBD.SetQuery(LEjecutor.ToString());
          this.FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", this.FBoPedido.Id);
          this.FSesionBD.EjecutarQueryUpdate();

          FBoPedido.Id = LNumDocto;

          LEjecutor = new StringBuilder();
          LEjecutor.Append("UPDATE DOCTOS_VE ");
          LEjecutor.Append("SET FOLIO = @FOLIO, ");
          LEjecutor.Append("FORMA_EMITIDA = @FORMA_EMITIDA ");
          LEjecutor.Append("WHERE DOCTO_VE_ID = @DOCTO_VE_ID");

          this.FSesionBD.SetQuery(LEjecutor.ToString());
          this.FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", this.FBoPedido.Id);
          // FolioJustificado replaces the fixed serie-folio sent to NuevoPedido, and FormaEmitida
          // is stored as 'S' or 'N'.
          this.FSesionBD.SetQueryParam("FOLIO", this.FBoPedido.FolioJustificado);
          this.FSesionBD.SetQueryParam("FORMA_EMITIDA", FBoPedido.FormaEmitida ? "S" : "N");
          this.FSesionBD.EjecutarQueryUpdate();

          FSesionBD.CommitTransaction(this);
        }
        else
        {
          // New order: only the id is taken over; the folio is not rewritten.
          FBoPedido.Id = LNumDocto;
        }
      }
      // Runs after the lock is released, in its own writer transaction, with the new Id.
      ActualizarDatosEnvio();
    }

    /// <summary>
    /// Loads the header for FBoPedido.Id and then its lines in one reader transaction; with no row
    /// the order is reset through Inicializar instead of failing, and the EsNuevo and EsModificado
    /// flags are left as Inicializar sets them.
    /// </summary>
    public override void Recuperar()
    {
      try
      {
        FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttReader, false);
        FSesionBD.StartTransaction(this);

        StringBuilder LEjecutor = new StringBuilder();

        LEjecutor.Append("SELECT A.* ");
        LEjecutor.Append("FROM DOCTOS_VE A ");
        LEjecutor.Append("WHERE A.DOCTO_VE_ID = @DOCTO_VE_ID");

        FSesionBD.SetQuery(LEjecutor.ToString());
        FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", FBoPedido.Id);

        DataTable LTabla = FSesionBD.EjecutarQueryVista();

        if (LTabla == null || LTabla.Rows.Count < 1)
        {
          FBoPedido.Inicializar();
        }
        else
        {
          FBoPedido.Cliente.Id = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["CLIENTE_ID"].ToString());
          FBoPedido.Moneda.Id = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["MONEDA_ID"].ToString());
          FBoPedido.OrdenCompra = LTabla.Rows[0]["ORDEN_COMPRA"].ToString();

          // Dates pass through a 'yyyyMMdd HH:mm:ss' string and OpcStrToDateTime, so no fraction
          // of a second is carried over; a null FECHA becomes the server's current date and time.
          if (LTabla.Rows[0]["FECHA"] != null && LTabla.Rows[0]["FECHA"] != DBNull.Value)
          {
            FBoPedido.Fecha = TmspOpcion.OpcStrToDateTime(((DateTime)LTabla.Rows[0]["FECHA"]).ToString("yyyyMMdd HH:mm:ss"));
          }
          else
          {
            FBoPedido.Fecha = TmspInfoServerBd.GetFechaHoraServer();
          }

          if (LTabla.Rows[0]["FECHA_VIGENCIA_ENTREGA"] != null && LTabla.Rows[0]["FECHA_VIGENCIA_ENTREGA"] != DBNull.Value)
          {
            FBoPedido.FechaEntrega = TmspOpcion.OpcStrToDateTime(((DateTime)LTabla.Rows[0]["FECHA_VIGENCIA_ENTREGA"]).ToString("yyyyMMdd HH:mm:ss"));
          }
          else
          {
            FBoPedido.FechaEntrega = default(DateTime);
          }
          FBoPedido.TipoCambio = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["TIPO_CAMBIO"].ToString());
          FBoPedido.Descripcion = LTabla.Rows[0]["DESCRIPCION"].ToString();
          FBoPedido.TipoDscto = LTabla.Rows[0]["TIPO_DSCTO"].ToString();
          FBoPedido.DsctoPctje = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["DSCTO_PCTJE"].ToString());
          FBoPedido.DsctoImporte = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["DSCTO_IMPORTE"].ToString());
          FBoPedido.ImporteNeto = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["IMPORTE_NETO"].ToString());
          FBoPedido.TotalImpuestos = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["TOTAL_IMPUESTOS"].ToString());
          FBoPedido.TotalRetenciones = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["TOTAL_RETENCIONES"].ToString());
          FBoPedido.ImpuestoSustituido.Id = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["IMPUESTO_SUSTITUIDO_ID"].ToString());
          FBoPedido.ImpuestoSustituto.Id = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["IMPUESTO_SUSTITUTO_ID"].ToString());
          FBoPedido.AlmacenId = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["ALMACEN_ID"].ToString());
          FBoPedido.VendedorId = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["VENDEDOR_ID"].ToString());
          FBoPedido.Folio = LTabla.Rows[0]["FOLIO"].ToString();
          FBoPedido.Estatus = LTabla.Rows[0]["ESTATUS"].ToString();
          FBoPedido.Fletes = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["FLETES"].ToString());
          FBoPedido.OtrosCargos = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["OTROS_CARGOS"].ToString());

          if (LTabla.Rows[0]["FECHA_HORA_ENVIO"] != null && LTabla.Rows[0]["FECHA_HORA_ENVIO"] != DBNull.Value)
          {
            FBoPedido.FechaHoraEnvio = TmspOpcion.OpcStrToDateTime(((DateTime)LTabla.Rows[0]["FECHA_HORA_ENVIO"]).ToString("yyyyMMdd HH:mm:ss"));
          }
          else
          {
            // A null send time becomes DateTime.MinValue, the value ActualizarDatosEnvio turns
            // back into NULL, so the round trip keeps it empty.
            FBoPedido.FechaHoraEnvio = DateTime.MinValue;
          }

          // Addresses are split on ';'; an empty column still yields one empty entry, which
          // ActualizarDatosEnvio rejoins as ';' and trims back to an empty string.
          string[] LCorreoEnvio = LTabla.Rows[0]["EMAIL_ENVIO"].ToString().Split(';');
          FBoPedido.CorreoEnvio.Clear();
          foreach (string LCorreo in LCorreoEnvio)
          {
            FBoPedido.CorreoEnvio.Add(LCorreo);
          }
          FBoPedido.EnviadoPorCorreo = TmspOpcion.OpcStrToBool(LTabla.Rows[0]["ENVIADO"].ToString());
          // Only 'S' counts as emitted; any other value, NULL included, gives false.
          FBoPedido.FormaEmitida = LTabla.Rows[0]["FORMA_EMITIDA"].ToString() == "S" ? true : false;

          // Lines load inside the same transaction after the header, and the flags are cleared
          // last so the loaded order counts as unchanged.
          RecuperarPartidas();
          FBoPedido.EsNuevo = false;
          FBoPedido.EsModificado = false;
        }

        FSesionBD.CommitTransaction(this);
      }
      catch (ApplicationException)
      {
        // Only ApplicationException triggers a rollback before rethrowing; other exception types
        // leave the transaction as it is.
        FSesionBD.RollbackTransaction(this);
        throw;
      }
    }

    public override void Recuperar(int AElementoId)
    {
      // The id is set first because Recuperar reads it from FBoPedido.
      FBoPedido.Id = AElementoId;
      Recuperar();
    }

    public override void Eliminar()
    {
      // Always throws, whatever the order's state.
      throw new TmspException("No se permite la eliminación de pedidos.", 0, "TmsPersistorPedido");
    }

    public void ChecarErrorMsp(int ACodigoError, string AApi)
    {
      // Does nothing for zero or negative codes; for positive ones it reads the last message from
      // the sales API when AApi is 've' in any letter case, otherwise from the basic API, into a
      // buffer of 350 characters, and throws it mapped by MapearErrorApi with the current
      // FNumPartida.
      if (ACodigoError > 0)
      {
        StringBuilder LMensajeError = new StringBuilder("", 350);

        if (AApi.ToUpper() == "VE")
        {
          ApiLanraDorExt.veGetLastErrorMessage(LMensajeError);
        }
        else
        {
          ApiMspBasicaExt.GetLastErrorMessage(LMensajeError);
        }
        throw new Exception(TmspApiLanraDorMensajes.MapearErrorApi(LMensajeError.ToString(), this.FNumPartida));
      }
    }

    /// <summary>
    /// Deletes every line of FBoPedido from DOCTOS_VE_DET; it opens no transaction, so the caller
    /// has to hold one.
    /// </summary>
    private void EliminarPartidas()
    {
      StringBuilder LEjecutor = new StringBuilder();
      LEjecutor.AppendLine("DELETE FROM DOCTOS_VE_DET");
      LEjecutor.AppendLine("WHERE DOCTO_VE_ID= @DOCTO_VE_ID");

      FSesionBD.SetQuery(LEjecutor.ToString());
      FSesionBD.SetQueryParam("DOCTO_VE_ID", FBoPedido.Id);
      FSesionBD.EjecutarQueryUpdate();
    }

    /// <summary>
    /// Writes only DESCRIPCION for FBoPedido.Id in its own writer transaction, leaving lines and
    /// totals untouched.
    /// </summary>
    public void ActualizarDescripcion()
    {
      FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttWriter, false);
      FSesionBD.StartTransaction(this);

      StringBuilder LEjecutor = new StringBuilder();
      LEjecutor.Append("UPDATE DOCTOS_VE SET DESCRIPCION = @DESCRIPCION ");
      LEjecutor.Append("WHERE DOCTO_VE_ID = @DOCTO_VE_ID");

      FSesionBD.SetQuery(LEjecutor.ToString());
      FSesionBD.SetQueryParam("DESCRIPCION", FBoPedido.Descripcion);
      FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", FBoPedido.Id);
      FSesionBD.EjecutarQueryUpdate();

      FSesionBD.CommitTransaction(this);
    }
    /// <summary>
    /// Writes the sending flag, send time and address list for FBoPedido.Id in its own writer
    /// transaction; Guardar calls it last.
    /// </summary>
    public void ActualizarDatosEnvio()
    {
      FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttWriter, false);
      FSesionBD.StartTransaction(this);

      StringBuilder LEjecutor = new StringBuilder();
      LEjecutor.AppendLine("UPDATE DOCTOS_VE SET ENVIADO = @ENVIADO, FECHA_HORA_ENVIO = @FECHA_HORA_ENVIO, ");
      LEjecutor.AppendLine("EMAIL_ENVIO = @EMAIL_ENVIO ");
      LEjecutor.Append("WHERE DOCTO_VE_ID = @PEDIDO_ID");

      FSesionBD.SetQuery(LEjecutor.ToString());
      FSesionBD.SetQueryParamAsId("PEDIDO_ID", FBoPedido.Id);
      FSesionBD.SetQueryParamAsBoolean("ENVIADO", FBoPedido.EnviadoPorCorreo);

      // DateTime.MinValue means not sent and is stored as NULL.
      if (FBoPedido.FechaHoraEnvio == DateTime.MinValue)
      {
        FSesionBD.SetQueryParamToNull("FECHA_HORA_ENVIO");
      }
      else
      {
        FSesionBD.SetQueryParam("FECHA_HORA_ENVIO", FBoPedido.FechaHoraEnvio);
      }

      // Entries are joined with a trailing ';' that is cut off below, e.g. [A, B] becomes 'A;B;'
      // then 'A;B'; an empty list writes an empty string, not NULL.
      StringBuilder LCorreoEnvio = new StringBuilder();
      foreach (string LCorreo in FBoPedido.CorreoEnvio)
      {
        LCorreoEnvio.Append(LCorreo + ";");
      }

      if (LCorreoEnvio.ToString().Length > 0)
      {
        FSesionBD.SetQueryParam("EMAIL_ENVIO", LCorreoEnvio.ToString().Substring(0, LCorreoEnvio.ToString().Length - 1));
      }
      else
      {
        FSesionBD.SetQueryParam("EMAIL_ENVIO", string.Empty);
      }

      FSesionBD.EjecutarQueryUpdate();

      FSesionBD.CommitTransaction(this);
    }
    /// <summary>
    /// Writes a text ticket for the order to AFilePath, replacing any existing file: company
    /// header, client name, a separator, then whatever GenerarTextoTicket appends.
    /// </summary>
    public void GuardarPedidoATicket(string AFilePath)
    {
      StringBuilder LTicket = new StringBuilder();
      TmspBoDatosEmpresa LDatosEmpresa = new TmspBoDatosEmpresa();
      LDatosEmpresa.Recuperar();

      // The file is opened before the client is loaded, so a failure in the lines below leaves an
      // empty file.
      using (StreamWriter LStreamW = new StreamWriter(AFilePath, false, Encoding.ASCII))
      {
        TmspPersistorCliente LPersCliente = new TmspPersistorCliente(FBoPedido.Cliente);
        // The client is loaded through its persistor before Cliente.Nombre is read.
        LPersCliente.Recuperar();

        LTicket.AppendLine("******************************");
        LTicket.AppendLine(LDatosEmpresa.Nombre);
        LTicket.AppendLine();
        LTicket.AppendLine(LDatosEmpresa.Calle);
        LTicket.Append(LDatosEmpresa.Estado + ", ");
        LTicket.Append(LDatosEmpresa.Ciudad + ", ");
        LTicket.AppendLine(LDatosEmpresa.Pais);
        LTicket.AppendLine("C.P." + LDatosEmpresa.CodigoPostal);
        LTicket.AppendLine();
        LTicket.AppendLine("Cliente: " + FBoPedido.Cliente.Nombre);
        LTicket.AppendLine();
        LTicket.AppendLine("------------------------------");
        LTicket.AppendLine();
        FBoPedido.GenerarTextoTicket(LTicket);
        string LPlainText = LTicket.ToString();
        // The whole text is uppercased first, then reduced by GetTextoSoloAscii before being
        // written with ASCII encoding.
        LPlainText = LPlainText.ToUpper();
        LPlainText = TmspStrings.GetTextoSoloAscii(LPlainText);
        LStreamW.Write(LPlainText);
      }

    }

    /// <summary>
    /// Método para verificar si el factor de venta de un artículo es cero
    /// </summary>
    /// <param name="aArticuloId">Identificador del artículo</param>
    /// <param name="oAplicarFactorVenta">Indica si se tiene el factor de venta o no aplica</param>
    /// <param name="oFactorVenta">Factor de venta del artículo</param>
    /// <param name="oNivelFactor">Nivel de aplicación del factor de venta</param>
    public void GetFactorVentaArt(int aArticuloId, out bool oAplicarFactorVenta, out decimal oFactorVenta, out string oNivelFactor)
    {
      oAplicarFactorVenta = false;
      oFactorVenta = decimal.Zero;
      oNivelFactor = string.Empty;
      bool LLocalmenteTransaccion;

      // Opens and commits its own reader transaction only when TranUnica() is false; otherwise it
      // runs in the session's current transaction and leaves commit or rollback to the caller.
      LLocalmenteTransaccion = !FSesionBD.TranUnica();
      try
      {
        if (LLocalmenteTransaccion)
        {
          FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttReader, false);
          FSesionBD.StartTransaction(this);
        }

        StringBuilder LEjecutor = new StringBuilder();

        LEjecutor.Append("SELECT ARTICULO_ID, APLICAR_FACTOR_VENTA, FACTOR_VENTA, NIVEL_FACTOR ");
        LEjecutor.Append("FROM GET_FACTOR_VENTA_ART(@V_ARTICULO_ID) ");
        FSesionBD.SetQuery(LEjecutor.ToString());
        FSesionBD.SetQueryParamAsId("V_ARTICULO_ID", aArticuloId);

        DataTable LDataTable = FSesionBD.EjecutarQueryVista();

        if (LDataTable != null)
        {
          if (LDataTable.Rows.Count > 0)
          {
            // Outputs keep false, 0 and empty unless the procedure returns a row with a positive
            // ARTICULO_ID; in that row each NULL column keeps its default, and
            // APLICAR_FACTOR_VENTA counts only when it is 'S'.
            if ((LDataTable.Rows[0]["ARTICULO_ID"] == DBNull.Value ? 0 : Convert.ToInt32(LDataTable.Rows[0]["ARTICULO_ID"])) > 0)
            {
              oAplicarFactorVenta = LDataTable.Rows[0]["APLICAR_FACTOR_VENTA"] == DBNull.Value ? false : Convert.ToString(LDataTable.Rows[0]["APLICAR_FACTOR_VENTA"]) == "S";
              oFactorVenta = LDataTable.Rows[0]["FACTOR_VENTA"] == DBNull.Value ? decimal.Zero : Convert.ToDecimal(LDataTable.Rows[0]["FACTOR_VENTA"]);
              oNivelFactor = LDataTable.Rows[0]["NIVEL_FACTOR"] == DBNull.Value ? string.Empty : Convert.ToString(LDataTable.Rows[0]["NIVEL_FACTOR"]);
            }
          }
        }

        if (LLocalmenteTransaccion)
        {
          FSesionBD.CommitTransaction(this);
        }
      }
      catch (ApplicationException)
      {
        // Rolls back only a transaction this method started, and only for ApplicationException.
        if (LLocalmenteTransaccion)
        {
          FSesionBD.RollbackTransaction(this);
        }
        throw;
      }
    }

    /// <summary>
    /// Verificamos que las unidades de una partida cumplan con el factor de venta del artículo
    /// </summary>
    /// <param name="aArticuloId">Identificador del aticulo</param>
    /// <param name="aUnidades">Unidades capturadas</param>
    /// <param name="oFactorVenta">Factor de venta del artículo</param>
    /// <param name="oNivelFactor">Nivel de aplicación del factor de venta</param>
    public bool ValidaFactorVenta(int aArticuloId, decimal aUnidades, out decimal oFactorVenta, out string oNivelFactor)
    {
      oFactorVenta = decimal.Zero;
      oNivelFactor = string.Empty;
      bool LUnidadesValidas = false;
      bool LLocalmenteTransaccion;

      // Same transaction handling as GetFactorVentaArt.
      LLocalmenteTransaccion = !FSesionBD.TranUnica();
      try
      {
        if (LLocalmenteTransaccion)
        {
          FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttReader, false);
          FSesionBD.StartTransaction(this);
        }

        StringBuilder LEjecutor = new StringBuilder();

        LEjecutor.Append("SELECT UNIDADES_VALIDAS, FACTOR_VENTA, NIVEL_FACTOR ");
        LEjecutor.Append("FROM VALIDA_FACTOR_VENTA(@V_ARTICULO_ID, @V_UNIDADES) ");
        FSesionBD.SetQuery(LEjecutor.ToString());
        FSesionBD.SetQueryParamAsId("V_ARTICULO_ID", aArticuloId);
        FSesionBD.SetQueryParam("V_UNIDADES", aUnidades);

        DataTable LDataTable = FSesionBD.EjecutarQueryVista();

        if (LDataTable != null)
        {
          if (LDataTable.Rows.Count > 0)
          {
            // VALIDA_FACTOR_VENTA decides validity: no row returns false with outputs at 0 and
            // empty; otherwise the result is true only for 'S', and the outputs come from the row
            // with NULL mapped to 0 or empty.
            LUnidadesValidas = LDataTable.Rows[0]["UNIDADES_VALIDAS"] == DBNull.Value ? false : Convert.ToString(LDataTable.Rows[0]["UNIDADES_VALIDAS"]) == "S";
            oFactorVenta = LDataTable.Rows[0]["FACTOR_VENTA"] == DBNull.Value ? decimal.Zero : Convert.ToDecimal(LDataTable.Rows[0]["FACTOR_VENTA"]);
            oNivelFactor = LDataTable.Rows[0]["NIVEL_FACTOR"] == DBNull.Value ? string.Empty : Convert.ToString(LDataTable.Rows[0]["NIVEL_FACTOR"]);
          }
        }
        if (LLocalmenteTransaccion)
        {
          FSesionBD.CommitTransaction(this);
        }
      }
      catch (ApplicationException)
      {
        if (LLocalmenteTransaccion)
        {
          FSesionBD.RollbackTransaction(this);
        }
        throw;
      }
      return LUnidadesValidas;
    }

    /// <summary>
    /// Recupera los pedidos en un periodo de fecha determinado
    /// </summary>
    /// <param name="AFechaInicio">Fecha de inicio del periodo</param>
    /// <param name="AFechaFin">Fecha de fin del periodo</param>
    /// <param name="AMinutosDeDiferencia">Los minutos de diferencia respecto a la hora actual del servidor</param>
    /// <returns>Lista con los pedidos que se encontraron, vacía si no se encontraron pedidos en el periodo
    /// de fecha específicado</returns>
    public List<TmspBoPedido> RecuperarPedidosPorPeriodo(DateTime AFechaInicio, DateTime AFechaFin, int AMinutosDeDiferencia)
    {
      // Returns a new list, empty when nothing matches; each order is built completely, lines
      // included, inside one reader transaction.
      List<TmspBoPedido> LLista = new List<TmspBoPedido>();

      try
      {
        FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttReader, false);
        FSesionBD.StartTransaction(this);

        StringBuilder LEjecutor = new StringBuilder();

        LEjecutor.Append("SELECT A.* ");
        LEjecutor.Append("FROM DOCTOS_VE A ");
        // Dates compare on their Date part, both ends inclusive, and only type 'P' documents with
        // ESTATUS 'P' pass; the time filter uses the database's current_time, e.g. 30 minutes at
        // 10:15 keeps HORA from 09:45 to 10:15, applied on every day of the range.
        LEjecutor.Append("WHERE A.FECHA >= @FECHA_INICIO ");
        LEjecutor.Append("AND A.FECHA <= @FECHA_FIN ");
        LEjecutor.Append("AND A.HORA <= current_time ");
        LEjecutor.Append("AND A.HORA >= dateadd (- " + AMinutosDeDiferencia.ToString() + " minute to current_time) ");
        LEjecutor.Append("AND A.TIPO_DOCTO = 'P' ");
        LEjecutor.Append("AND A.ESTATUS = 'P' ");

        FSesionBD.SetQuery(LEjecutor.ToString());
        FSesionBD.SetQueryParam("FECHA_INICIO", AFechaInicio.Date);
        FSesionBD.SetQueryParam("FECHA_FIN", AFechaFin.Date);

        DataTable LTabla = FSesionBD.EjecutarQueryVista();

        if (LTabla != null)
          if (LTabla.Rows.Count > 0)
          {
            foreach (DataRow LRow in LTabla.Rows)
            {
              // Each row becomes a fresh order filled the same way Recuperar fills FBoPedido, with
              // the same null-date fallbacks and the ';' split of EMAIL_ENVIO.
              TmspBoPedido LBoPedido = new TmspBoPedido();
              LBoPedido.Id = TmspOpcion.OpcStrToInt(LRow["DOCTO_VE_ID"].ToString());
              LBoPedido.Cliente.Id = TmspOpcion.OpcStrToInt(LRow["CLIENTE_ID"].ToString());
              LBoPedido.Moneda.Id = TmspOpcion.OpcStrToInt(LRow["MONEDA_ID"].ToString());
              LBoPedido.OrdenCompra = LRow["ORDEN_COMPRA"].ToString();

              if (LRow["FECHA"] != null && LRow["FECHA"] != DBNull.Value)
              {
                LBoPedido.Fecha = TmspOpcion.OpcStrToDateTime(((DateTime)LRow["FECHA"]).ToString("yyyyMMdd HH:mm:ss"));
              }
              else
              {
                LBoPedido.Fecha = TmspInfoServerBd.GetFechaHoraServer();
              }

              if (LRow["FECHA_VIGENCIA_ENTREGA"] != null && LRow["FECHA_VIGENCIA_ENTREGA"] != DBNull.Value)
              {
                LBoPedido.FechaEntrega = TmspOpcion.OpcStrToDateTime(((DateTime)LRow["FECHA_VIGENCIA_ENTREGA"]).ToString("yyyyMMdd HH:mm:ss"));
              }
              else
              {
                LBoPedido.FechaEntrega = default(DateTime);
              }
              LBoPedido.TipoCambio = TmspOpcion.OpcStrToDecimal(LRow["TIPO_CAMBIO"].ToString());
              LBoPedido.Descripcion = LRow["DESCRIPCION"].ToString();
              LBoPedido.TipoDscto = LRow["TIPO_DSCTO"].ToString();
              LBoPedido.DsctoPctje = TmspOpcion.OpcStrToDecimal(LRow["DSCTO_PCTJE"].ToString());
              LBoPedido.DsctoImporte = TmspOpcion.OpcStrToDecimal(LRow["DSCTO_IMPORTE"].ToString());
              LBoPedido.ImporteNeto = TmspOpcion.OpcStrToDecimal(LRow["IMPORTE_NETO"].ToString());
              LBoPedido.TotalImpuestos = TmspOpcion.OpcStrToDecimal(LRow["TOTAL_IMPUESTOS"].ToString());
              LBoPedido.TotalRetenciones = TmspOpcion.OpcStrToDecimal(LRow["TOTAL_RETENCIONES"].ToString());
              LBoPedido.ImpuestoSustituido.Id = TmspOpcion.OpcStrToInt(LRow["IMPUESTO_SUSTITUIDO_ID"].ToString());
              LBoPedido.ImpuestoSustituto.Id = TmspOpcion.OpcStrToInt(LRow["IMPUESTO_SUSTITUTO_ID"].ToString());
              LBoPedido.AlmacenId = TmspOpcion.OpcStrToInt(LRow["ALMACEN_ID"].ToString());
              LBoPedido.VendedorId = TmspOpcion.OpcStrToInt(LRow["VENDEDOR_ID"].ToString());
              LBoPedido.Folio = LRow["FOLIO"].ToString();
              LBoPedido.Estatus = LRow["ESTATUS"].ToString();
              LBoPedido.Fletes = TmspOpcion.OpcStrToDecimal(LRow["FLETES"].ToString());
              LBoPedido.OtrosCargos = TmspOpcion.OpcStrToDecimal(LRow["OTROS_CARGOS"].ToString());

              if (LRow["FECHA_HORA_ENVIO"] != null && LRow["FECHA_HORA_ENVIO"] != DBNull.Value)
              {
                LBoPedido.FechaHoraEnvio = TmspOpcion.OpcStrToDateTime(((DateTime)LRow["FECHA_HORA_ENVIO"]).ToString("yyyyMMdd HH:mm:ss"));
              }
              else
              {
                LBoPedido.FechaHoraEnvio = DateTime.MinValue;
              }

              string[] LCorreoEnvio = LRow["EMAIL_ENVIO"].ToString().Split(';');
              LBoPedido.CorreoEnvio.Clear();
              foreach (string LCorreo in LCorreoEnvio)
              {
                LBoPedido.CorreoEnvio.Add(LCorreo);
              }
              LBoPedido.EnviadoPorCorreo = TmspOpcion.OpcStrToBool(LRow["ENVIADO"].ToString());
              LBoPedido.FormaEmitida = LRow["FORMA_EMITIDA"].ToString() == "S" ? true : false;

              // Lines load through the overload that takes the order, so FBoPedido is not touched.
              RecuperarPartidas(LBoPedido);
              LBoPedido.EsNuevo = false;
              LBoPedido.EsModificado = false;

              LLista.Add(LBoPedido);
            }
          }
        FSesionBD.CommitTransaction(this);
      }
      catch (ApplicationException)
      {
        // As in Recuperar, only ApplicationException causes a rollback, and the rethrow discards
        // the partly built list.
        FSesionBD.RollbackTransaction(this);
        throw;
      }
      return LLista;
    }

    #endregion Operations
  }
}
