/*
 * Reads and writes sales documents in the DOCTOS_VE and REPOSITORIO_CFDI tables through the
 * session in FSesionBD, and creates invoices through the native sales API. Guardar drives the API:
 * it connects, opens an API transaction, creates the header, adds one line per partida, applies
 * the document, reads the generated folio back over FSesionBD and disconnects. An existing invoice
 * is then replaced by deleting its old row and giving the new row the old folio. Each query method
 * sets the transaction type, starts a transaction owned by this instance, runs one query, closes
 * the reader and commits. Methods that read or write FBoFactura need an instance built with an
 * invoice.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using ApisMicrosip;
using BrilalinComun;


namespace LanraDor {
   public class TmspPersFactura : TmspPersistor {
      /// <summary>
      /// Static, so Guardar calls are serialized across every instance in the process; the sales
      /// API calls work on one current document without any handle.
      /// </summary>
      private static readonly object FLocker = new object();
      /// <summary>
      /// The invoice this persistor reads into and saves; null when built with the parameterless or
      /// session-name constructors.
      /// </summary>
      public TmspBoFactura FBoFactura;

      /// <summary>
      /// Number of the line being sent in Guardar, starting at 1, passed by ChecarErrorMsp to
      /// MapearErrorApi so an API error can be tied to a line. Example: with three partidas and a
      /// failure on the second RenglonFactura the value is 2; errors after the loop report the
      /// count plus one, here 4.
      /// </summary>
      private int FNumPartida;

      /// <summary>
      /// Uses the session registered as "Empresa"; a null invoice is rejected at once so later
      /// methods can use FBoFactura without checks.
      /// </summary>
      public TmspPersFactura(TmspBoFactura AFactura) {
         if (AFactura == null) {
            throw new TmspException("No se indicó la Factura.");
         }

         FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
         FBoFactura = AFactura;
      }

      /// <summary>
      /// Same as above, but the caller's session is used, so all transactions of this persistor go
      /// through it.
      /// </summary>
      public TmspPersFactura(TmspBoFactura AFactura, TmspSesionBD ASesion) {
         if (AFactura == null) {
            throw new TmspException("No se indicó la Factura.");
         }

         FSesionBD = ASesion;
         FBoFactura = AFactura;
      }

      /// <summary>
      /// Uses the "EmpresaMsp" session and leaves FBoFactura null, so only methods that do not
      /// touch the invoice can be used.
      /// </summary>
      public TmspPersFactura() {
         FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("EmpresaMsp");
      }

      /// <summary>
      /// Looks up the session by the given name; FBoFactura stays null as with the parameterless
      /// constructor.
      /// </summary>
      public TmspPersFactura(string ASesion) {
         FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
      }
      
      /// <summary>
      /// Returns the client's invoices that have a CFDI repository entry, newest first. The first
      /// query collects DOCTO_VE_ID and folio of the client's type 'F' rows with ESTATUS 'N'; the
      /// second fetches file name, date and amount from REPOSITORIO_CFDI for those folios, and only
      /// items that got a non-empty file name are returned. No matching invoices gives an empty
      /// list without running the second query.
      /// </summary>
      public List<TmspDescargaFacturaItem> RecuperarFacturasPorUsuario(int aClienteId) {
         var listaFacturaCotejo = new List<TmspDescargaFacturaItem>();
         var listaFactura = new List<TmspDescargaFacturaItem>();

         try {
            // Shared transaction owned by this instance; the catch below rolls it back for
            // ApplicationException and rethrows.
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
            FSesionBD.StartTransaction(this);

            var lSQL = new StringBuilder();
            lSQL.AppendLine("SELECT A.* FROM DOCTOS_VE A ");
            lSQL.AppendLine("WHERE A.CLIENTE_ID = @CLIENTE_ID ");
            lSQL.AppendLine("AND A.TIPO_DOCTO = 'F' ");
            lSQL.AppendLine("AND A.ESTATUS = 'N' ");
            lSQL.AppendLine("ORDER BY A.FECHA DESC ");

            FSesionBD.SetQuery(lSQL.ToString());
            FSesionBD.SetQueryParam("CLIENTE_ID", aClienteId);

            var reader = FSesionBD.EjecutarQuery();
            while (reader.Read()) {
               var facturaItem = new TmspDescargaFacturaItem();
               facturaItem.DoctoVeId = Convert.ToInt32(reader["DOCTO_VE_ID"]);
               facturaItem.FolioJustificado = reader["FOLIO"].ToString();

               listaFacturaCotejo.Add(facturaItem);
            }

            // The reader is closed before the second query is set on the same session.
            reader.Close();

            //Recuperamos el archivo xml de la factura.
            if (listaFacturaCotejo.Count > 0) {
               var lListaFolios = new List<string>();

               // One parameter name per folio keeps the IN list parameterized; with three invoices
               // the clause becomes IN (@FOLIO0,@FOLIO1,@FOLIO2).
               for (var lIndice = 0; lIndice < listaFacturaCotejo.Count; lIndice++) {
                  lListaFolios.Add("@FOLIO" + lIndice);
               }

               var lFoliosFacturas = string.Join(",", lListaFolios);

               lSQL.Clear();
               lSQL.AppendLine("SELECT NOM_ARCH, FOLIO, FECHA, IMPORTE FROM REPOSITORIO_CFDI A ");
               lSQL.AppendLine("WHERE FOLIO IN (" + lFoliosFacturas + ") ");

               FSesionBD.SetQuery(lSQL.ToString());
               // Values are bound in the same index order as the names above, so @FOLIOn gets the
               // folio of item n.
               for (var lIndice = 0; lIndice < listaFacturaCotejo.Count; lIndice++) {
                  FSesionBD.SetQueryParam("FOLIO" + lIndice, listaFacturaCotejo[lIndice].Folio);
               }

               reader = FSesionBD.EjecutarQuery();
               while (reader.Read()) {
                  // Each repository row is compared with every collected item, so all items
                  // sharing that folio are filled; if several repository rows have the same folio,
                  // the last one read wins.
                  foreach (var vFactura in listaFacturaCotejo) {
                     if (vFactura.Folio == reader["FOLIO"].ToString()) {
                        vFactura.NombreArchivo = reader["NOM_ARCH"].ToString();
                        vFactura.Fecha = Convert.ToDateTime(reader["FECHA"]);
                        vFactura.Importe = Convert.ToDecimal(reader["IMPORTE"]);
                     }
                  }
               }

               reader.Close();

               // Items with no repository row keep an empty NombreArchivo and are dropped here;
               // the newest-first order of the first query is kept.
               foreach (var vFactura in listaFacturaCotejo) {
                  if (!string.IsNullOrEmpty(vFactura.NombreArchivo)) {
                     listaFactura.Add(vFactura);
                  }
               }
            }

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }

         return listaFactura;
      }


      /// <summary>
      /// Creates the invoice through the native API and sets FBoFactura.Id and Folio to the new
      /// document. For an invoice that is not new, the API still creates a fresh document, and
      /// afterwards the old DOCTOS_VE row is deleted and its folio moved onto the new row. Throws
      /// TmspException when the API yields no document id or no folio.
      /// </summary>
      public override void Guardar() {
         lock (FLocker) {
            var mensaje = string.Empty;
            // A new invoice is created under its Serie; an existing one keeps its current folio in
            // folio and is created under the fixed alias, which the final UPDATE replaces with the
            // kept folio.
            var folio = FBoFactura.Serie;
            var aliasFolio = folio;
            // The old id is saved because FBoFactura.Id is overwritten with the new document id
            // before the old row is deleted.
            var idAnterior = FBoFactura.Id;
            if (!FBoFactura.EsNuevo) {
               folio = FBoFactura.Folio;
               aliasFolio = "XXX000001";
            }

            int codigo;
            var puntero = 0;
            // Reset on each save so line numbers in error messages start at 1.
            FNumPartida = 1;

            try {
               double lPctjeComisionVendedor;
               int lCondPagoClienteId;

               //Nos conectamos a la Base de Datos
               ApiMspBasicaExt.SetErrorHandling(0, 0);
               // Connects only when slot 0 is not already connected. The database string is
               // server, a colon, then path, name and .fdb joined as given, so server srv, path
               // /db/ and name emp give srv:/db/emp.fdb; DatabasePath must therefore end with a
               // separator.
               if (ApiMspBasicaExt.DBConnected(0) == 0) {
                  codigo = ApiMspBasicaExt.DBConnect(0, FSesionBD.ParametrosDeSesion.Servidor + ":" + FSesionBD.ParametrosDeSesion.DatabasePath + FSesionBD.ParametrosDeSesion.NombreBD + ".fdb", FSesionBD.ParametrosDeSesion.Usuario, FSesionBD.ParametrosDeSesion.Password);
                  ChecarErrorMsp(codigo, "ba");
               }

               //Inicializamos transaccion
               codigo = ApiMspBasicaExt.TrnStart(0);
               ChecarErrorMsp(codigo, "ba");

               ApiLanraDorExt.veSetErrorHandling(0, 0);

               // Selects the sales database before any document call is made.
               codigo = ApiLanraDorExt.SetDBVentas(0);
               ChecarErrorMsp(codigo, "ve");

               //Recuperamos el pct comisión vendedor del documento
               lPctjeComisionVendedor = FBoFactura.PctjeComisionVendedor;
               // When UsarPctjeComisionVendedor is set, -1 is sent instead of the document's
               // percentage.
               if (FBoFactura.UsarPctjeComisionVendedor) {
                  lPctjeComisionVendedor = -1d;
               }

               //Recuperamos la condicion de pago
               lCondPagoClienteId = FBoFactura.CondPagoClienteId;
               // Likewise 0 replaces the document's payment condition id when UsarCondPagoCliente
               // is set.
               if (FBoFactura.UsarCondPagoCliente) {
                  lCondPagoClienteId = 0;
               }

               //Creamos un puntero para enviar parámetros adicionales al documento: USO_CFDI, FORMA_COBRO_ID
               var vPuntero = ApiMspBasicaExt.NewPL();
               ApiMspBasicaExt.PLSetParamValue(vPuntero, "USO_CFDI", FBoFactura.ClaveUsoCFDI);
               ApiMspBasicaExt.PLSetParamValue(vPuntero, "FORMA_COBRO_ID", FBoFactura.FormaCobroId.ToString(System.Globalization.CultureInfo.CurrentCulture));

               // The date goes as two-digit day, two-digit month and four-digit year; in a custom
               // format the / is replaced by the current culture's date separator. Amounts and
               // percentages go to the API as double, so decimals are converted here.
               codigo = ApiLanraDorExt.NuevaFactura(FBoFactura.Fecha.ToString("dd/MM/yyyy"), aliasFolio,
                  FBoFactura.Cliente.Id, 0, FBoFactura.AlmacenId,
                  FBoFactura.TipoDscto, decimal.ToDouble(FBoFactura.DsctoPctje), FBoFactura.OrdenCompra,
                  FBoFactura.Descripcion, decimal.ToDouble(FBoFactura.Fletes), decimal.ToDouble(FBoFactura.OtrosCargos),
                  lPctjeComisionVendedor, lCondPagoClienteId, FBoFactura.VendedorId, FBoFactura.ImpuestoSustituido.Id, 
                  FBoFactura.ImpuestoSustituto.Id, 0d, string.Empty, vPuntero);
               ChecarErrorMsp(codigo, "ve");

               // Optional: switches the billing address to DireccionFacturacionId before the lines
               // are added.
               if (FBoFactura.CambiarDireccionDeFacturacion) {
                  codigo = ApiLanraDorExt.DirClienteFactura(FBoFactura.DireccionFacturacionId);
                  ChecarErrorMsp(codigo, "ve");
               }

               // GetDoctoVeId fills puntero by reference with the id of the document being built;
               // it starts at 0 so a call that writes nothing leaves 0, which the check after
               // AplicaFactura treats as failure.
               puntero = 0;
               codigo = ApiLanraDorExt.GetDoctoVeId(ref puntero);
               ChecarErrorMsp(codigo, "ve");

               foreach (TmspBoPartidaVe vBoPartidaVe in FBoFactura.ListaPartidas) {
                  // One API line per partida in list order; quantities, prices and discount
                  // percentages are converted from decimal to double.
                  codigo = ApiLanraDorExt.RenglonFactura(vBoPartidaVe.Articulo.Id, decimal.ToDouble(vBoPartidaVe.Unidades),
                     decimal.ToDouble(vBoPartidaVe.PrecioUnitario), decimal.ToDouble(vBoPartidaVe.PctjeDscto), vBoPartidaVe.Notas);

                  // Only positive codes raise an error in ChecarErrorMsp; zero and negative codes
                  // pass.
                  if (codigo != 0) {
                     ChecarErrorMsp(codigo, "ve");
                  }

                  FNumPartida++;
               }

               // The folio is read only after the document is applied, and through FSesionBD
               // rather than the API.
               codigo = ApiLanraDorExt.AplicaFactura();
               ChecarErrorMsp(codigo, "ve");
               RecuperarFolioFactura(puntero);
               FBoFactura.Id = puntero;

               // The failure message is only recorded here and thrown after the API connection is
               // closed, so the connection is not left open.
               if (puntero == 0 || string.IsNullOrEmpty(FBoFactura.Folio)) {
                  mensaje = "Ocurrió un error en el Api Microsip. No se generó el documento de ventas.";
               }

               //Desconectamos la Base de Datos
               if (ApiMspBasicaExt.DBConnected(0) == 1) {
                  codigo = ApiMspBasicaExt.DBDisconnect(-1);
                  ChecarErrorMsp(codigo, "ba");
               }
            } catch (DllNotFoundException vEx) {
               throw new Exception(@"@No se localizó el candado Microsip, o el Api Microsip en el servidor de servicios de sincronización. Consulte al Administrador del sistema." + "@", vEx);
            } catch (TmspExceptionApiMsp) {
               if (ApiMspBasicaExt.DBConnected(0) == 1) {
                  ApiLanraDorExt.AbortaDoctoVentas();
                  codigo = ApiMspBasicaExt.DBDisconnect(-1);
                  ChecarErrorMsp(codigo, "ba");
               }
               throw;
            } catch (Exception vEx) {
               if (ApiMspBasicaExt.DBConnected(0) == 1) {
                  ApiLanraDorExt.AbortaDoctoVentas();
                  codigo = ApiMspBasicaExt.DBDisconnect(-1);
                  ChecarErrorMsp(codigo, "ba");
               }
               throw new Exception(vEx.Message, vEx);
            }

            if (!string.IsNullOrEmpty(mensaje)) {
               throw new TmspException(mensaje);
            }

            // Replacing an existing invoice: delete the old row by its previous id, then give the
            // new row the old folio, both in one write transaction.
            if (!FBoFactura.EsNuevo) {
               //Aqui se elimina
               FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttWrite, false);
               FSesionBD.StartTransaction(this);

               var vSQLDocto = new StringBuilder();
               vSQLDocto.Append("DELETE FROM DOCTOS_VE ");
               vSQLDocto.Append("WHERE DOCTO_VE_ID = @DOCTO_VE_ID");

               FSesionBD.SetQuery(vSQLDocto.ToString());
               FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", idAnterior);
               FSesionBD.EjecutarQueryUpdate();

               FBoFactura.Id = puntero;

               vSQLDocto = new StringBuilder();
               vSQLDocto.Append("UPDATE DOCTOS_VE ");
               vSQLDocto.Append("SET FOLIO = @FOLIO ");
               vSQLDocto.Append("WHERE DOCTO_VE_ID = @DOCTO_VE_ID");

               FSesionBD.SetQuery(vSQLDocto.ToString());
               FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", FBoFactura.Id);
               // folio still holds the invoice's original Folio, captured before
               // RecuperarFolioFactura overwrote FBoFactura.Folio.
               FSesionBD.SetQueryParam("FOLIO", folio);
               FSesionBD.EjecutarQueryUpdate();

               FSesionBD.CommitTransaction(this);
            }
         }
      }

      /// <summary>
      /// Turns an API return code into an exception. Codes above 0 read the last error text into a
      /// 350-character buffer, from the sales API when AApi is "ve" in any case and otherwise from
      /// the basic API, and throw TmspExceptionApiMsp with the text mapped by MapearErrorApi for
      /// line FNumPartida. Zero and negative codes return without effect.
      /// </summary>
      public void ChecarErrorMsp(int ACodigoError, string AApi) {
         if (ACodigoError > 0) {
            var lEspacioMensaje = new StringBuilder("", 350);
            if (AApi.ToUpper() == "VE") {
               ApiLanraDorExt.veGetLastErrorMessage(lEspacioMensaje);
            } else {
               ApiMspBasicaExt.GetLastErrorMessage(lEspacioMensaje);
            }

            throw new TmspExceptionApiMsp(TmspApiLanraDorMensajes.MapearErrorApi(lEspacioMensaje.ToString(), FNumPartida), 1, "TmspPersFactura.ChecarErrorMsp");
         }
      }

      /// <summary>
      /// Loads the folio of document aFacturaID into FBoFactura.Folio; when no row exists the
      /// current value is kept.
      /// </summary>
      private void RecuperarFolioFactura(int aFacturaID) {
         FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
         FSesionBD.StartTransaction(this);

         var lcomandoTexto = new StringBuilder();
         lcomandoTexto.AppendLine("SELECT FOLIO FROM DOCTOS_VE A WHERE A.DOCTO_VE_ID = @DOCTO_ID");

         FSesionBD.SetQuery(lcomandoTexto.ToString());
         FSesionBD.SetQueryParamAsId("DOCTO_ID", aFacturaID);
         DbDataReader reader = FSesionBD.EjecutarQuery();

         if (reader.Read()) {
            FBoFactura.Folio = reader["FOLIO"].ToString();
         }

         reader.Close();
         FSesionBD.CommitTransaction(this);
      }

      /// <summary>
      /// Same query as RecuperarFolioFactura, but returns the folio instead of storing it; an empty
      /// string means no document has that id.
      /// </summary>
      public string GetFolioDocto(int aFacturaID) {
         var lFolio = "";
         FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
         FSesionBD.StartTransaction(this);

         var lcomandoTexto = new StringBuilder();
         lcomandoTexto.AppendLine("SELECT FOLIO FROM DOCTOS_VE A WHERE A.DOCTO_VE_ID = @DOCTO_ID");

         FSesionBD.SetQuery(lcomandoTexto.ToString());
         FSesionBD.SetQueryParamAsId("DOCTO_ID", aFacturaID);
         DbDataReader reader = FSesionBD.EjecutarQuery();

         if (reader.Read()) {
            lFolio = reader["FOLIO"].ToString();
         }

         reader.Close();
         FSesionBD.CommitTransaction(this);

         return lFolio;
      }

      /// <summary>
      /// Id of the type 'F' document with this folio, or 0 when none; with several matches the
      /// first row read is used.
      /// </summary>
      public int RecuperarIdFactura(string AFolio) {
         var id = 0;

         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT DOCTO_VE_ID FROM DOCTOS_VE ");
            vSQLDocto.AppendLine("WHERE FOLIO = @FOLIO ");
            vSQLDocto.AppendLine("AND TIPO_DOCTO = 'F' ");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("FOLIO", AFolio);

            var vReader = FSesionBD.EjecutarQuery();
            if (vReader.Read()) {
               id = Convert.ToInt32(vReader["DOCTO_VE_ID"]);
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }

         return id;
      }

      /// <summary>
      /// Same lookup for type 'P' documents: 0 when none, first row read otherwise.
      /// </summary>
      public int RecuperarIdPedido(string AFolio) {
         var id = 0;

         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT DOCTO_VE_ID FROM DOCTOS_VE ");
            vSQLDocto.AppendLine("WHERE FOLIO = @FOLIO ");
            vSQLDocto.AppendLine("AND TIPO_DOCTO = 'P' ");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("FOLIO", AFolio);

            var vReader = FSesionBD.EjecutarQuery();
            if (vReader.Read()) {
               id = Convert.ToInt32(vReader["DOCTO_VE_ID"]);
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }

         return id;
      }

      /// <summary>
      /// Calls CALC_TOTALES_DOCTO_VE for the document and returns its six totals under fixed keys:
      /// Subtotal, Descuento, Descuento_Extra, Importe_Neto, Impuestos and Total_A_Pagar. A null
      /// column becomes 0; when no row comes back the dictionary is empty, so indexing a key then
      /// throws KeyNotFoundException.
      /// </summary>
      public Dictionary<string, decimal> RecuperarTotalesDocto(int ADoctoId) {
         var lDiccionario = new Dictionary<string, decimal>();

         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT SUBTOTAL, DSCTO_ARTS, DSCTO_EXTRA_IMPORTE, IMPORTE_NETO, TOTAL_IMPUESTOS, TOTAL_A_PAGAR ");
            // The id is written into the SQL as its integer text rather than bound as a parameter.
            vSQLDocto.AppendLine("FROM CALC_TOTALES_DOCTO_VE(" + ADoctoId.ToString() + ", 'S') ");

            FSesionBD.SetQuery(vSQLDocto.ToString());

            var vReader = FSesionBD.EjecutarQuery();
            if (vReader.Read()) {
               if (vReader["SUBTOTAL"] != DBNull.Value) {
                  lDiccionario.Add("Subtotal", Convert.ToDecimal(vReader["SUBTOTAL"]));
               } else {
                  lDiccionario.Add("Subtotal", 0.0m);
               }

               if (vReader["DSCTO_ARTS"] != DBNull.Value) {
                  lDiccionario.Add("Descuento", Convert.ToDecimal(vReader["DSCTO_ARTS"]));
               } else {
                  lDiccionario.Add("Descuento", 0.0m);
               }

               if (vReader["DSCTO_EXTRA_IMPORTE"] != DBNull.Value) {
                  lDiccionario.Add("Descuento_Extra", Convert.ToDecimal(vReader["DSCTO_EXTRA_IMPORTE"]));
               } else {
                  lDiccionario.Add("Descuento_Extra", 0.0m);
               }

               if (vReader["IMPORTE_NETO"] != DBNull.Value) {
                  lDiccionario.Add("Importe_Neto", Convert.ToDecimal(vReader["IMPORTE_NETO"]));
               } else {
                  lDiccionario.Add("Importe_Neto", 0.0m);
               }

               if (vReader["TOTAL_IMPUESTOS"] != DBNull.Value) {
                  lDiccionario.Add("Impuestos", Convert.ToDecimal(vReader["TOTAL_IMPUESTOS"]));
               } else {
                  lDiccionario.Add("Impuestos", 0.0m);
               }

               if (vReader["TOTAL_A_PAGAR"] != DBNull.Value) {
                  lDiccionario.Add("Total_A_Pagar", Convert.ToDecimal(vReader["TOTAL_A_PAGAR"]));
               } else {
                  lDiccionario.Add("Total_A_Pagar", 0.0m);
               }
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }

         return lDiccionario;
      }

      /// <summary>
      /// Stores in FBoFactura.FormaCobroId the collection form whose fiscal key matches; with no
      /// match the id is unchanged. Any exception is rethrown wrapped in a plain Exception carrying
      /// the same message.
      /// </summary>
      public void RecuperarFormaCobro(string AClaveFiscal) {
         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT A.FORMA_COBRO_CC_ID AS FORMA_COBRO_ID FROM FORMAS_COBRO_CC A WHERE A.CLAVE_FISCAL = @CLAVE_FISCAL");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("CLAVE_FISCAL", AClaveFiscal);

            var vReader = FSesionBD.EjecutarQuery();
            if (vReader.Read()) {
               FBoFactura.FormaCobroId = Convert.ToInt32(vReader["FORMA_COBRO_ID"]);
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (Exception vEx) {
            throw new Exception(vEx.Message, vEx);
         }
      }

      /// <summary>
      /// Loads ImporteNeto, Id and TotalImpuestos of the type 'F' document with this folio into
      /// FBoFactura; if several rows match, the values of the last one read remain, and with none
      /// the invoice is unchanged.
      /// </summary>
      public void RecuperarImporteNetoFactura(string AFolioFactura) {
         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT A.DOCTO_VE_ID AS DOCTO_VE_ID, A.IMPORTE_NETO AS IMPORTE_NETO, A.TOTAL_IMPUESTOS AS TOTAL_IMPUESTOS ");
            vSQLDocto.AppendLine("FROM DOCTOS_VE A ");
            vSQLDocto.AppendLine("WHERE A.TIPO_DOCTO = 'F' ");
            vSQLDocto.AppendLine("AND A.FOLIO = @FOLIO");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("FOLIO", AFolioFactura);

            var vReader = FSesionBD.EjecutarQuery();
            while (vReader.Read()) {
               FBoFactura.ImporteNeto = Convert.ToDecimal(vReader["IMPORTE_NETO"]);
               FBoFactura.Id = Convert.ToInt32(vReader["DOCTO_VE_ID"]);
               FBoFactura.TotalImpuestos = Convert.ToDecimal(vReader["TOTAL_IMPUESTOS"]);
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }
      }

      /// <summary>
      /// Appends one TmspBoFactura per DOCTOS_VE row dated in the given month and year, of any
      /// document type, in ascending date order; entries already in the list are kept. Each new
      /// object is built for the "EmpresaMsp" session and gets only FolioJustificado and Fecha.
      /// </summary>
      public void RecuperarFoliosFacturas(int AAño, int AMes, List<TmspBoFactura> AlistBoComisionesMesDistrib) {
         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT A.FOLIO AS FOLIO_FACTURA, A.FECHA AS FECHA FROM DOCTOS_VE A ");
            // Month and year are compared separately, so AMes is expected as 1 to 12 and AAño as a
            // full year.
            vSQLDocto.AppendLine("WHERE EXTRACT(MONTH FROM A.FECHA) = @MES ");
            vSQLDocto.AppendLine("AND EXTRACT(YEAR FROM A.FECHA) = @ANIO ");
            vSQLDocto.AppendLine("ORDER BY A.FECHA ASC");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("MES", AMes);
            FSesionBD.SetQueryParam("ANIO", AAño);

            var vReader = FSesionBD.EjecutarQuery();
            while (vReader.Read()) {
               var vLbofacturas = new TmspBoFactura("EmpresaMsp");
               vLbofacturas.FolioJustificado = vReader["FOLIO_FACTURA"].ToString();
               // The direct cast needs a non-null FECHA; a DBNull value throws
               // InvalidCastException.
               vLbofacturas.Fecha = (DateTime)vReader["FECHA"];

               //Ya que se encuentra los folios de las facturas se mandan a la lista.
               AlistBoComisionesMesDistrib.Add(vLbofacturas);
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }
      }

      /// <summary>
      /// Writes FBoFactura.ClaveUsoCFDI into the row with FBoFactura.Id inside its own write
      /// transaction.
      /// </summary>
      private void ActualizarUsoCfdi() {
         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttWrite, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("UPDATE DOCTOS_VE ");
            vSQLDocto.AppendLine("SET USO_CFDI = @USO_CFDI ");
            vSQLDocto.AppendLine("WHERE DOCTO_VE_ID = @DOCTO_VE_ID");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("USO_CFDI", FBoFactura.ClaveUsoCFDI);
            FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", FBoFactura.Id);
            FSesionBD.EjecutarQueryUpdate();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }
      }
      
      /// <summary>
      /// Returns the stored XML text of the CFDI with this folio as a UTF-8 MemoryStream, or null
      /// when the repository has no row; the caller owns the stream.
      /// </summary>
      public MemoryStream RecuperarXMLFactura(string aFolioFactura) {
         MemoryStream vStreamXml = null;

         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttWrite, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT XML FROM REPOSITORIO_CFDI ");
            vSQLDocto.AppendLine("WHERE FOLIO = @FOLIO ");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("FOLIO", aFolioFactura);

            var vReader = FSesionBD.EjecutarQuery();
            if (vReader.Read()) {
               // A null XML column becomes an empty string through DBNull.ToString, giving an
               // empty stream.
               byte[] vByteText = System.Text.Encoding.UTF8.GetBytes(vReader["XML"].ToString());
               vStreamXml = new MemoryStream();
               vStreamXml.Write(vByteText, 0, vByteText.Length);
               // Rewound so the caller reads from the start without seeking.
               vStreamXml.Position = 0;
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }

         return vStreamXml;
      }

      /// <summary>
      /// File name stored for the CFDI with this folio, or an empty string when none exists.
      /// </summary>
      public string RecuperarNombreXML(string aFolioFactura) {
         string vNombrexml = string.Empty;

         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttWrite, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT NOM_ARCH FROM REPOSITORIO_CFDI A ");
            vSQLDocto.AppendLine("WHERE FOLIO = @FOLIO ");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("FOLIO", aFolioFactura);
            var vReader = FSesionBD.EjecutarQuery();
            if (vReader.Read()) {
               vNombrexml = vReader["NOM_ARCH"].ToString();
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }

         return vNombrexml;
      }

      /// <summary>
      /// Client id of the document, or 0 when the id matches no row.
      /// </summary>
      public int RecuperarIdCliente(int aDoctoVeId) {
         var vId = 0;

         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttWrite, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT CLIENTE_ID FROM DOCTOS_VE ");
            vSQLDocto.AppendLine("WHERE DOCTO_VE_ID = " + aDoctoVeId.ToString());

            FSesionBD.SetQuery(vSQLDocto.ToString());
            var vReader = FSesionBD.EjecutarQuery();
            if (vReader.Read()) {
               vId = Convert.ToInt32(vReader["CLIENTE_ID"]);
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }

         return vId;
      }

      /// <summary>
      /// True only when CFDI_CERTIFICADO holds exactly "S"; a null, any other value or a missing
      /// row gives false.
      /// </summary>
      public bool CfdiCertificado(int aDoctoVeId) {
         var vCertificado = false;

         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttWrite, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("SELECT CFDI_CERTIFICADO FROM DOCTOS_VE ");
            vSQLDocto.AppendLine("WHERE DOCTO_VE_ID = " + aDoctoVeId.ToString());

            FSesionBD.SetQuery(vSQLDocto.ToString());
            var vReader = FSesionBD.EjecutarQuery();
            if (vReader.Read()) {
               vCertificado = (vReader["CFDI_CERTIFICADO"].ToString() == "S");
            }

            vReader.Close();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }

         return vCertificado;
      }

      /// <summary>
      /// Marks as sent, with the address used, every DOCTOS_VE row carrying this folio, whatever
      /// its document type.
      /// </summary>
      public void ActualizarDespuesDeEnviar(string aFolio, string aEmailEnvio) {
         try {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttWrite, false);
            FSesionBD.StartTransaction(this);

            var vSQLDocto = new StringBuilder();
            vSQLDocto.AppendLine("UPDATE DOCTOS_VE ");
            vSQLDocto.AppendLine("SET ENVIADO = 'S', ");
            vSQLDocto.AppendLine("EMAIL_ENVIO = @EMAIL ");
            vSQLDocto.AppendLine("WHERE FOLIO = @FOLIO");

            FSesionBD.SetQuery(vSQLDocto.ToString());
            FSesionBD.SetQueryParam("EMAIL", aEmailEnvio);
            FSesionBD.SetQueryParam("FOLIO", aFolio);
            FSesionBD.EjecutarQueryUpdate();

            FSesionBD.CommitTransaction(this);
         } catch (ApplicationException) {
            FSesionBD.RollbackTransaction(this);
            throw;
         }
      }
   }
}
