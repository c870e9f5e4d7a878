/*
 * Loads a collection document (cobro) and the charges it credits from the DOCTOS_CC and
 * IMPORTES_DOCTOS_CC tables into a TmspBoCobro, and writes it back through the external
 * ApiMspBasicaExt and ApiObdeBexExt calls. Recuperar reads the header and the advance amount, then
 * calls RecuperarPartidas to rebuild the ordered list of credited charges. Guardar connects the
 * external API, creates a new credit document with one line per credited charge plus an advance
 * line, and applies it. When the cobro already existed, the old document is cancelled before its
 * lines are sent and deleted after the new one succeeds; on failure it is reactivated. FSesionBD,
 * FBoCobro and FNumPartida are shared by these steps, and the static FLocker keeps API work from
 * overlapping.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Globalization;

using BrilalinComun;
using ApisMicrosip;
using System.IO;
using System.Resources;

namespace ObdeBex 
{
    /// <summary>
    /// Persistor for one TmspBoCobro: SQL reads and simple updates go through FSesionBD, while
    /// creating a cobro goes through the external API on its own connection handles.
    /// </summary>
    public class TmspPersistorCobro : TmspPersistor 
    {
        /// <summary>
        /// The business object being read or written; left null only by the session-only
        /// constructor.
        /// </summary>
        protected TmspBoCobro FBoCobro;
        /// <summary>
        /// 1-based position in ListaPartidas of the line being sent in Guardar, passed to the error
        /// mapper so a failure message can point at the line.
        /// </summary>
        private int FNumPartida;

        /// <summary>
        /// Binds to the "Empresa" session; a null cobro is rejected with a TmspException before any
        /// state is set.
        /// </summary>
        public TmspPersistorCobro(TmspBoCobro ACobro) 
        {
            if (ACobro == null) 
                throw new TmspException("No se indicó el cobro.", 0, "");
 
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FBoCobro = ACobro;
        }

		/// <summary>
		/// Same as the other cobro constructor, but the session name is chosen by the caller.
		/// </summary>
		public TmspPersistorCobro(TmspBoCobro ACobro, string ASesion)
        {
            if (ACobro == null)
                throw new TmspException("No se indicó el cobro.", 0, "");

            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
            FBoCobro = ACobro;
        }

        /// <summary>
        /// Leaves FBoCobro null, so only members that never read it (TieneCargoPendCancelacion,
        /// TieneCargoFactoraje, GetFolioDocto, ChecarErrorMsp) work on an instance built this way.
        /// </summary>
        public TmspPersistorCobro(string ASesion)
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
        }

        /// <summary>
        /// Rebuilds FBoCobro.ListaPartidas from the charges this cobro credits: one query lists the
        /// charges by due date, and for each one a second query reads the matching amount row, then
        /// the list is refilled in key order. Runs inside Recuperar's transaction.
        /// </summary>
        private void RecuperarPartidas() 
        {
            // Checar el ajuste que contiene el BO de preferencias de cxc
            TmspBoPreferenciasCc boPreferenciasCc = new TmspBoPreferenciasCc();
            // Read before the early return because its EmitirCfdiCobros setting decides below
            // whether a charge's discount date is kept.
            boPreferenciasCc.Recuperar(false);

			// For a new client nothing is queried and ListaPartidas is left exactly as it was, not
			// cleared.
			if (FBoCobro.Cliente.EsClienteNuevo)
				return;

			StringBuilder sb;
			StringBuilder sbB;
            DataTable vDt;

            //Insertar la lista de partidas ordenada por fecha de vencimiento
            SortedList<string, TmspBoCobroPartida> vPartidasOrdenadas = new SortedList<string,TmspBoCobroPartida>();

            // Per-charge lookup, kept as text because the session query is replaced inside the
            // loop and must be set again on every pass.
            sb = new StringBuilder();
            sb.AppendLine("SELECT * FROM IMPORTES_DOCTOS_CC ");
            sb.AppendLine("WHERE DOCTO_CC_ID = @DOCTO_CC_ID");
            sb.AppendLine("AND DOCTO_CC_ACR_ID = @DOCTO_CC_ACR_ID");

            sbB = new StringBuilder();
            sbB.AppendLine("SELECT A.* ");
            sbB.AppendLine("FROM CARGOS_ACREDITADOS_CC(@COBRO_ID) A ");
            sbB.AppendLine("ORDER BY A.FECHA_VENCIMIENTO ");

            // The charge list is read in full into vDt first, so reusing FSesionBD for other
            // queries inside the loop does not disturb it.
            FSesionBD.SetQuery(sbB.ToString());
            FSesionBD.SetQueryParamAsId("COBRO_ID", FBoCobro.Id);
            vDt = FSesionBD.EjecutarQueryVista();

            // With no rows the loop is skipped but the clear below still runs, so the cobro ends
            // with an empty list.
            if (vDt != null && vDt.Rows.Count > 0)
            foreach (DataRow vRow in vDt.Rows)
            {
                TmspBoCobroPartida vPartida = new TmspBoCobroPartida(FBoCobro);
                vPartida.CargoId = TmspOpcion.OpcStrToInt(vRow["DOCTO_CC_ACR_ID"].ToString());
                //Fecha de vencimiento
                if (vRow["FECHA_VENCIMIENTO"] != null && vRow["FECHA_VENCIMIENTO"] != DBNull.Value)
                {
                    // The value is formatted to "yyyyMMdd HH:mm:ss" and parsed back through
                    // OpcStrToDateTime, the same round trip used for every date this class reads.
                    vPartida.FechaVencimientoCargo = TmspOpcion.OpcStrToDateTime(((DateTime)vRow["FECHA_VENCIMIENTO"]).ToString("yyyyMMdd HH:mm:ss"));
                    vPartida.TienePlazos = false;
                }
                else
                {
                    // A charge with no due date is treated as having instalments and gets
                    // 9999-12-31, which makes its sort key start with "9999/12/31" and places it
                    // after every dated charge.
                    vPartida.FechaVencimientoCargo = new DateTime(9999, 12, 31);
                    vPartida.TienePlazos = true;
                }

                //Fecha de descuento
                if (vRow["FECHA_DSCTO_PPAG"] != null && vRow["FECHA_DSCTO_PPAG"] != DBNull.Value && 
                    (TmspTipoEmisionCfdiCobros)boPreferenciasCc.EmitirCfdiCobros != TmspTipoEmisionCfdiCobros.TmspEmitirSinCfdi)
                {
                    vPartida.FechaDsctoCargo = TmspOpcion.OpcStrToDateTime(((DateTime)vRow["FECHA_DSCTO_PPAG"]).ToString("yyyyMMdd HH:mm:ss"));
                }
                else
                {
                    vPartida.FechaDsctoCargo = new DateTime(1900, 1, 1);
                }

                vPartida.Folio = vRow["FOLIO"].ToString();
                // Runs its own query on FSesionBD, replacing the current one, which is why the
                // per-charge query is set again just below.
                vPartida.PctjeDsctoPpagCargo = ObtenerPctjeDsctoPpagCargo(vPartida.CargoId);
                vPartida.NombreConcepto = vRow["NOMBRE_CONCEPTO"].ToString();
                vPartida.SaldoCargo = TmspOpcion.OpcStrToDecimal(vRow["SALDO_CARGO"].ToString());

                FSesionBD.SetQuery(sb.ToString());
                FSesionBD.SetQueryParam("DOCTO_CC_ID", FBoCobro.Id);
                FSesionBD.SetQueryParam("DOCTO_CC_ACR_ID", vPartida.CargoId);
                DataTable vTable = FSesionBD.EjecutarQueryVista();

                // If the cobro has no amount row for this charge, Id, ImporteAcreditado,
                // DsctoAplicado and TipoImpte keep whatever the TmspBoCobroPartida constructor
                // gave them.
                if(vTable != null && vTable.Rows.Count > 0)
                {
                    vPartida.Id = TmspOpcion.OpcStrToInt(vTable.Rows[0]["IMPTE_DOCTO_CC_ID"].ToString());
                    vPartida.ImporteAcreditado = TmspOpcion.OpcStrToDecimal(vTable.Rows[0]["IMPORTE"].ToString());
                    vPartida.DsctoAplicado = TmspOpcion.OpcStrToDecimal(vTable.Rows[0]["DSCTO_PPAG"].ToString());
                    vPartida.TipoImpte = vTable.Rows[0]["TIPO_IMPTE"].ToString();
                }

                // Marks the line as already stored so later saves do not treat it as new or
                // changed.
                vPartida.EsNuevo = false;
                vPartida.EsModificado = false;

                // Key is due date, folio and cargo id joined with no separator, e.g. folio "F10"
                // and cargo 57 give "yyyy/MM/dd" + "F1057". SortedList orders by this string, and
                // Add throws if two rows produce the same key.
                vPartidasOrdenadas.Add(vPartida.FechaVencimientoCargo.ToString("yyyy/MM/dd") + vPartida.Folio + vPartida.CargoId.ToString(), vPartida);
            }

            // Replaces the previous lines in place so callers holding the same list object see the
            // new content.
            FBoCobro.ListaPartidas.Clear();

            foreach (TmspBoCobroPartida vPartida in vPartidasOrdenadas.Values)
            {
                FBoCobro.ListaPartidas.Add(vPartida);
            }
            vPartidasOrdenadas.Clear();
        }

        /// <summary>
        /// Reads the charge's prompt-payment discount percentage from its DOCTOS_CC row; returns 0
        /// when the row is not found.
        /// </summary>
        private decimal ObtenerPctjeDsctoPpagCargo(int ACargoId)
        {
            StringBuilder sb;
            DataTable vDt;
            decimal vValor = 0;

            sb = new StringBuilder();
			sb.AppendLine("SELECT A.PCTJE_DSCTO_PPAG ");
			sb.AppendLine("FROM DOCTOS_CC A ");
			sb.AppendLine("WHERE A.DOCTO_CC_ID = @DOCTO_CC_ID");

            FSesionBD.SetQuery(sb.ToString());
            FSesionBD.SetQueryParam("DOCTO_CC_ID", ACargoId);

            vDt = FSesionBD.EjecutarQueryVista();

            if (vDt != null && vDt.Rows.Count > 0)
            {
                vValor = TmspOpcion.OpcStrToDecimal(vDt.Rows[0]["PCTJE_DSCTO_PPAG"].ToString());
            }

            return vValor;
        }

        /// <summary>
        /// True only when the first row of GET_INFO_CARGO_COBRO reports CANCELACION_PENDIENTE as
        /// "S"; no row or any other value gives false.
        /// </summary>
        public bool TieneCargoPendCancelacion(int ACargoId)
        {
            StringBuilder sb;
            DataTable vDt;
            bool vPendCan = false;

            sb = new StringBuilder();
            sb.AppendLine("SELECT CANCELACION_PENDIENTE ");
            sb.AppendLine("FROM GET_INFO_CARGO_COBRO(" + ACargoId.ToString() + ", 'N', 'N') ");

            FSesionBD.SetQuery(sb.ToString());
            vDt = FSesionBD.EjecutarQueryVista();

            if (vDt != null && vDt.Rows.Count > 0)
            {
                if (vDt.Rows[0]["CANCELACION_PENDIENTE"].ToString() == "S")
                {
                    vPendCan = true;
                }
                else
                {
                    vPendCan = false;
                }
            }
            return vPendCan;
        }

        /// <summary>
        /// True only when the charge's ID_INTERNO_CONCEPTO is exactly "J"; no row or any other
        /// value gives false.
        /// </summary>
        public bool TieneCargoFactoraje(int ACargoId)
        {
            StringBuilder sb;
            DataTable vDt;
            bool vFact = false;

            sb = new StringBuilder();
            sb.AppendLine("SELECT ID_INTERNO_CONCEPTO ");
            sb.AppendLine("FROM GET_INFO_CARGO_COBRO(" + ACargoId.ToString() + ", 'N', 'N') ");

            FSesionBD.SetQuery(sb.ToString());
            vDt = FSesionBD.EjecutarQueryVista();

            if (vDt != null && vDt.Rows.Count > 0)
            {
                if (vDt.Rows[0]["ID_INTERNO_CONCEPTO"].ToString() == "J")
                {
                    vFact = true;
                }
                else
                {
                    vFact = false;
                }
            }
            return vFact;
        }

        /// <summary>
        /// Flags the cobro's own DOCTOS_CC row as cancelled in a separate FSesionBD transaction.
        /// Guardar calls it after the replacement document is created, and because this commit is
        /// independent of the API connection, Guardar's catch block must undo it explicitly.
        /// </summary>
        public override void Cancelar()
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
            FSesionBD.StartTransaction(this);

            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE DOCTOS_CC SET CANCELADO = 'S' ");
            sb.Append("WHERE DOCTO_CC_ID = ");
            sb.Append(FBoCobro.Id);

            FSesionBD.SetQuery(sb.ToString());
            FSesionBD.EjecutarQueryUpdate();

            FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// Saves the cobro through the external API. For an edited cobro it creates a replacement
        /// document, cancels the original, sends the lines, applies the replacement, then deletes
        /// the original and restores its folio. New and edited cobros both end with FBoCobro.Id
        /// pointing at the document the API created and the send data written to it.
        /// </summary>
        public override void Guardar()
        {
            TmspBoCobroPartida vCobroPartida = null;

			string vFolioBkp = string.Empty;

            string XXX000001 = string.Empty;

            string vEsCobroPorDepositar = string.Empty;

            TmspBoPreferenciasEmpresa boPreferencias = new TmspBoPreferenciasEmpresa();
            boPreferencias.Recuperar(false);
            // Loads the concept id that NuevoCreditoCc receives as the document's concept.
            boPreferencias.SetConceptoCobro();

            TmspBoPreferenciasCc boPreferenciasCc = new TmspBoPreferenciasCc();
            TmspPersPreferenciasCc persPreferenciasCc = new TmspPersPreferenciasCc(boPreferenciasCc);
            persPreferenciasCc.Recuperar();

            int nPrtConImpAcreditado = GetNumPartidasConImporteAcreditado();
            // Decides whether an edited cobro is created with a blank folio and whether its old
            // folio is copied back afterwards.
            bool vUsarConceptoFiscal = GetUsarConceptoFiscal();

            // A FechaAplicacion left at its default falls back to the document date before it is
            // sent as FECHA_APLICACION.
            if (FBoCobro.FechaAplicacion.Date == default(DateTime).Date)
            {
                FBoCobro.FechaAplicacion = FBoCobro.Fecha;
            }

            // Checked before any database work, so a missing payment form leaves nothing written
            // or cancelled.
            if (FBoCobro.FormaCobroCC.Id == 0)
            {
                throw new Exception(@"No existen formas de cobro en la moneda del cliente en el sistema de Cuentas por cobrar Microsip.");
            }
            else
            {
                // Estatus "N" sends ES_COBRO_POR_DEPOSITAR "N" and "P" sends "S"; any other status
                // aborts the save before anything is created.
                if (FBoCobro.Estatus == "N")
                {
                    vEsCobroPorDepositar = "N";
                }
                else
                {
                    //Estatus == "P"
                    if(FBoCobro.Estatus == "P")
                    {
                        vEsCobroPorDepositar = "S";
                    }
                    else
                    {
                        throw new Exception("El estatus no es válido para el cobro.");
                    }
                }
            }

            int vConceptoCobroId = boPreferencias.ConceptoCobroId;

            //Generar folio si no es un cobro editado.
            lock (FLocker)
            {
                // An edited cobro keeps its folio in vFolioBkp, removes any leftover document with
                // folio "XXX000001", and is then created under that folio; ActualizarFolio later
                // puts the kept folio back.
                if (FBoCobro.EsNuevo == false)
                {
                    vFolioBkp = FBoCobro.Folio;
                    EliminarFolioTemporal();
                    XXX000001 = "XXX000001";
                }

                int vCodigoRetorno = 0;
                int vDoctoCcId = 0;
                //Para el fco que regresa al niv si la insercion del Cargo falla
                FNumPartida = 1;

                //Baja y Alta
                if (FBoCobro.EsNuevo == false & vUsarConceptoFiscal == true)
                {
                    //Utilizar siempre numero de folio blanco si la baja esta activa y el concepto(cargo) usa impuestos
                    XXX000001 = "";
                }
                try
                {
                    // The company connection (handle 0) must exist first: ConectarBDMetadatos uses
                    // DBCount() == 1 to detect that only it is open.
                    ConectarBD();

                    ConectarBDMetadatos();

                    // Parameter list handle; the named values set below travel with NuevoCreditoCc
                    // instead of being separate arguments.
                    int handlePL = ApiMspBasicaExt.NewPL();

                    ApiMspBasicaExt.PLSetParamValue(handlePL, "ES_COBRO_POR_DEPOSITAR", vEsCobroPorDepositar);
                    ApiMspBasicaExt.PLSetParamValue(handlePL, "FORMA_COBRO_ID", FBoCobro.FormaCobroCC.Id.ToString(CultureInfo.CurrentCulture));
                    ApiMspBasicaExt.PLSetParamValue(handlePL, "REFERENCIA", FBoCobro.Referencia);
                    ApiMspBasicaExt.PLSetParamValue(handlePL, "FECHA_APLICACION", FBoCobro.FechaAplicacion.ToString("dd/MM/yyyy"));
                    // Format "##0.00" always shows two decimals, e.g. 1234.5 becomes "1234.50",
                    // using the current culture's decimal separator.
                    ApiMspBasicaExt.PLSetParamValue(handlePL, "IMPORTE_COBRO", FBoCobro.ImporteMonedaFormaCobro.ToString("##0.00"));

                    // Cuentas bancarias y banco origen
                    if (FBoCobro.FormaCobroCC.RegistrarInfoBancaria && FBoCobro.Concepto.Tipo == "P")
                    {
                        ApiMspBasicaExt.PLSetParamValue(handlePL, "CUENTA_BAN_ID", FBoCobro.CuentaBanId.ToString());
                        ApiMspBasicaExt.PLSetParamValue(handlePL, "BANCO_ORIGEN_ID", FBoCobro.BancoOrigenId.ToString());
                        ApiMspBasicaExt.PLSetParamValue(handlePL, "NUM_CUENTA_ORIGEN", FBoCobro.NumCuentaOrigen);
                    }
                    else
                    {
                        ApiMspBasicaExt.PLSetParamValue(handlePL, "CUENTA_BAN_ID", "0");
                        ApiMspBasicaExt.PLSetParamValue(handlePL, "BANCO_ORIGEN_ID", "0");
                        ApiMspBasicaExt.PLSetParamValue(handlePL, "NUM_CUENTA_ORIGEN", "");
                    }

                    ApiMspBasicaExt.PLSetParamValue(handlePL, "REFER_MOVTO_BA", "");
					ApiMspBasicaExt.PLSetParamValue(handlePL, "SUCURSAL_ID", FBoCobro.IdDeSucursal.ToString());

					// Creates the new credit document header; its lines and application follow on
					// the same API document.
					vCodigoRetorno = ApiObdeBexExt.NuevoCreditoCc(vConceptoCobroId,
                            FBoCobro.Fecha.ToString("dd/MM/yyyy"),
                            XXX000001,
                            FBoCobro.Cliente.Id,
                            FBoCobro.Descripcion,
                            FBoCobro.CobradorId,
                            handlePL);
                    ChecarErrorMsp(vCodigoRetorno, "cc", null);

                    vDoctoCcId = 0;

                    //Obtener el cobroid por cuestiones de baja y alta
                    vCodigoRetorno = ApiObdeBexExt.GetDoctoCCId(ref vDoctoCcId);
                    ChecarErrorMsp(vCodigoRetorno, "cc", null);

                    //El original se cancela para liberar el saldo de sus cargos; se elimina ya aplicado el nuevo
                    if (FBoCobro.EsNuevo == false)
                    {
                        Cancelar();
                    }

                    //Partidas
                    foreach(TmspBoCobroPartida vPartida in FBoCobro.ListaPartidas)
                    {
                        if (vPartida != null)
                        {
                            if (vPartida.ImporteAcreditado > 0)
                            {
                                vCodigoRetorno = ApiObdeBexExt.RenglonCreditoCc(
                                "R",
                                vPartida.CargoId,
                                "",
                                double.Parse(vPartida.ImporteAcreditado.ToString()),
                                0,
                                0,
                                0,
                                double.Parse(vPartida.DsctoAplicado.ToString()));
                                if (vCodigoRetorno != 0)
                                {
                                    // Recorded before ChecarErrorMsp so the catch block can hand
                                    // the failing line to the error mapper; ChecarErrorMsp throws
                                    // only for codes above zero.
                                    vCobroPartida = vPartida;
                                    ChecarErrorMsp(vCodigoRetorno, "cc", vPartida);
                                }
                            }
                        }

                        FNumPartida++;
                    }

                    //Anticipo
                    if (FBoCobro.SaldoPorAcreditar != 0)
                    {
                        vCodigoRetorno = ApiObdeBexExt.RenglonCreditoCc(
                                "A",
                                0,
                                "",
                                double.Parse(FBoCobro.SaldoPorAcreditar.ToString()),
                                0,
                                0,
                                0,
                                0);
                        ChecarErrorMsp(vCodigoRetorno, "cc", null);
                    }

					// Only after the document is applied does the code reach DesconectarBD; a
					// failure there also lands in the catch below.
					vCodigoRetorno = ApiObdeBexExt.AplicaCreditoCc();
                    ChecarErrorMsp(vCodigoRetorno, "cc", null);

                    DesconectarBD();
                }
                catch (DllNotFoundException e)
                {
                    throw new Exception("@No se localizó el candado Microsip, o el Api Microsip en el servidor de servicios de sincronización. Consulte al Administrador del sistema.@", e);
                }
                catch (Exception e)
                {
					// Saved because vCodigoRetorno is overwritten by the disconnect below, and the
					// business exception must carry the code that failed.
					int vCodigoRetornoInicialExc = vCodigoRetorno;
					//Abortar el docto
					if (ApiMspBasicaExt.DBConnected(0) == 1)
					{
					    ApiObdeBexExt.AbortaDoctoCxc();

					    vCodigoRetorno = ApiMspBasicaExt.DBDisconnect(-1);
					    ChecarErrorMsp(vCodigoRetorno, "ba", null);
					}

					//Reactivar el original
					if (FBoCobro.EsNuevo == false)
					{
					    FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
					    FSesionBD.StartTransaction(this);
					    FSesionBD.SetQuery("UPDATE DOCTOS_CC SET CANCELADO = 'N' WHERE DOCTO_CC_ID = @DOCTO_CC_ID");
					    FSesionBD.SetQueryParamAsId("DOCTO_CC_ID", FBoCobro.Id);
					    FSesionBD.EjecutarQueryUpdate();
					    FSesionBD.CommitTransaction(this);
					}

					bool vEsErrorDeNegocio;
					// The mapper turns the API message, the line position and the failing line
					// into user text; its out flag picks a TmspException with the saved code or a
					// plain Exception wrapping the cause.
					String vMensaje = TmspApiObdeBexMensajes.MapearErrorApi(e.Message, FNumPartida, vCobroPartida, out vEsErrorDeNegocio);
					if (vEsErrorDeNegocio)
						throw new TmspException(vMensaje, vCodigoRetornoInicialExc, "TmspPersistorCobro");
					else
						throw new Exception(vMensaje, e);
                }

                // Runs while FBoCobro.Id still holds the original id; the reassignment below must
                // stay after this call or the new document would be deleted.
                if (FBoCobro.EsNuevo == false)
                {
                    Eliminar();
                }
                
                //Actualizar folio
                if (FBoCobro.EsNuevo == false && vUsarConceptoFiscal == false)
                {
                    ActualizarFolio(vFolioBkp, vDoctoCcId);
                }
                else
                {
                    //Alta desde la baja ya que si la forma de cobro usa impuestos, se tiene que setear con el folio en blanco
                    FBoCobro.Id = vDoctoCcId;
                }
            }
            // Outside the lock and after the id change, so the send data is written to the new
            // document.
            ActualizarDatosEnvio();
        }

        /// <summary>
        /// Closes every API connection, but only when handle 0 reports a connection; a disconnect
        /// error is raised through ChecarErrorMsp.
        /// </summary>
        private void DesconectarBD()
        {
            if (ApiMspBasicaExt.DBConnected(0) == 1)
            {
                int vCodigoRetorno = ApiMspBasicaExt.DBDisconnect(-1);
                ChecarErrorMsp(vCodigoRetorno, "ba", null);
            }
        }

        /// <summary>
        /// Opens handle 0 on the company database if needed, then starts a transaction on it and
        /// binds the receivables API to it. The connect string joins server, path and name
        /// directly, e.g. "srv", "/datos/" and "EMPRESA" give "srv:/datos/EMPRESA.fdb", so
        /// DatabasePath must end with a separator.
        /// </summary>
        private void ConectarBD()
        {
            ApiMspBasicaExt.SetErrorHandling(0, 0);
            int vCodigoRetorno;

            if (ApiMspBasicaExt.DBConnected(0) == 0)
            {
                vCodigoRetorno = ApiMspBasicaExt.DBConnect(0,
                        FSesionBD.ParametrosDeSesion.Servidor + ":" +
                        FSesionBD.ParametrosDeSesion.DatabasePath +
                        FSesionBD.ParametrosDeSesion.NombreBD + ".fdb",
                        FSesionBD.ParametrosDeSesion.Usuario,
                        FSesionBD.ParametrosDeSesion.Password);
                ChecarErrorMsp(vCodigoRetorno, "ba", null);
            }

            // Unlike the metadata connection, the transaction is started on every call without
            // first checking whether one is open.
            vCodigoRetorno = ApiMspBasicaExt.TrnStart(0);
            ChecarErrorMsp(vCodigoRetorno, "ba", null);

            ApiObdeBexExt.ccSetErrorHandling(0, 0);
            vCodigoRetorno = ApiObdeBexExt.SetDBCxc(0);
            ChecarErrorMsp(vCodigoRetorno, "cc", null);
        }

        /// <summary>
        /// Opens the "Metadatos" database on a second API handle and binds the receivables API to
        /// it.
        /// </summary>
        private void ConectarBDMetadatos()
        {
            TmspSesionBD vSesionMetadatos = TmspStrgyVarGlobales.GetInstancia().GetSesion("Metadatos");
            String vMetadatosDBName = vSesionMetadatos.ParametrosDeSesion.Servidor + ":" +
                    vSesionMetadatos.ParametrosDeSesion.DatabasePath + vSesionMetadatos.ParametrosDeSesion.NombreBD + ".fdb";
            ApiMspBasicaExt.SetErrorHandling(0, 0);
            int vMetadatosRef, vMetadatosTrn;
            // With only the company database open, a new database and transaction handle are
            // created; otherwise handles 1 and 1 are assumed to exist from an earlier call.
            if (ApiMspBasicaExt.DBCount() == 1)
            {
                vMetadatosRef = ApiMspBasicaExt.NewDB();
                vMetadatosTrn = ApiMspBasicaExt.NewTrn(vMetadatosRef, 3);
            }
            else
            {
                vMetadatosRef = 1;
                vMetadatosTrn = 1;
            }
            
            if (ApiMspBasicaExt.DBConnected(vMetadatosRef) == 0)
            {
                int vCodRetorno = ApiMspBasicaExt.DBConnect(vMetadatosRef, vMetadatosDBName,
                        vSesionMetadatos.ParametrosDeSesion.Usuario, vSesionMetadatos.ParametrosDeSesion.Password);
                ChecarErrorMsp(vCodRetorno, "ba", null);
            }

            // The transaction is started only when the handle is not already in one, so repeated
            // saves reuse it.
            if (ApiMspBasicaExt.TrnInTransaction(vMetadatosTrn) == 0)
            {
                int vCodRetorno = ApiMspBasicaExt.TrnStart(vMetadatosTrn);
                ChecarErrorMsp(vCodRetorno, "ba", null);
            }

            ApiObdeBexExt.ccSetErrorHandling(0, 0);
            int vCodigoRetorno = ApiObdeBexExt.SetDBMetadatos(vMetadatosRef);
            ChecarErrorMsp(vCodigoRetorno, "cc", null);
        }

        /// <summary>
        /// Repoints FBoCobro.Id to the new document and writes the given folio on it, in its own
        /// committed transaction.
        /// </summary>
        private void ActualizarFolio(String AFolio, int ADoctoId)
        {
            FBoCobro.Id = ADoctoId;

            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);

            FSesionBD.StartTransaction(this); 

            StringBuilder sbSQL = new StringBuilder();

            sbSQL.Append("UPDATE DOCTOS_CC ");
            sbSQL.Append("SET FOLIO = @FOLIO ");
            sbSQL.Append("WHERE DOCTO_CC_ID = @DOCTO_CC_ID");

            FSesionBD.SetQuery(sbSQL.ToString());
            FSesionBD.SetQueryParamAsId("DOCTO_CC_ID", FBoCobro.Id);
            FSesionBD.SetQueryParam("FOLIO", AFolio);
            FSesionBD.EjecutarQueryUpdate();

            FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// True as soon as one credited charge has REQUIERE_COMPLEMENTO "S"; an empty list or no
        /// such charge gives false. The query is set once and only the ID parameter changes per
        /// charge, and the transaction is committed before either return.
        /// </summary>
        private bool GetUsarConceptoFiscal()
        {
            DataTable dtRequiere = null;
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
                FSesionBD.StartTransaction(this);

                StringBuilder sb = new StringBuilder();

                sb.Append("SELECT * FROM CARGO_REQUIERE_COMPL_PAGOS(@ID)");

                FSesionBD.SetQuery(sb.ToString());

                foreach (TmspBoCobroPartida vPart in FBoCobro.GetListaCargosAcreditados())
                {
                    FSesionBD.SetQueryParam("ID", vPart.CargoId);
                    dtRequiere = FSesionBD.EjecutarQueryVista();

                    if (dtRequiere != null && dtRequiere.Rows.Count > 0)
                    {
                        if (dtRequiere.Rows[0]["REQUIERE_COMPLEMENTO"].ToString() == "S")
                        {
                            FSesionBD.CommitTransaction(this);
                            return true;
                        }
                    }
                }

                FSesionBD.CommitTransaction(this);
                return false;
            }
            catch
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        /// <summary>
        /// Counts lines with a nonzero credited amount, negative ones included.
        /// </summary>
        private int GetNumPartidasConImporteAcreditado()
        {
            int vParts = 0;

            foreach (TmspBoCobroPartida vPartida in FBoCobro.ListaPartidas)
            {
                if (vPartida.ImporteAcreditado != 0)
                {
                    vParts++;
                }
            }
            return vParts;
        }

        /// <summary>
        /// Deletes the cobro's DOCTOS_CC row by FBoCobro.Id in its own transaction; its
        /// IMPORTES_DOCTOS_CC rows are not touched here.
        /// </summary>
        public override void Eliminar()
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);

            FSesionBD.StartTransaction(this); 

            StringBuilder sbSQL = new StringBuilder();

            sbSQL.Append("DELETE FROM DOCTOS_CC ");
            sbSQL.Append("WHERE DOCTO_CC_ID = @DOCTO_CC_ID");

            FSesionBD.SetQuery(sbSQL.ToString());
            FSesionBD.SetQueryParamAsId("DOCTO_CC_ID", FBoCobro.Id);
            FSesionBD.EjecutarQueryUpdate();

            FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// Removes every DOCTOS_CC row with folio "XXX000001", whichever cobro created it, so an
        /// edit can reuse that folio.
        /// </summary>
        private void EliminarFolioTemporal()
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);

            FSesionBD.StartTransaction(this); 

            StringBuilder sbSQL = new StringBuilder();

            sbSQL.Append("DELETE FROM DOCTOS_CC ");
            sbSQL.Append("WHERE FOLIO = 'XXX000001'");

            FSesionBD.SetQuery(sbSQL.ToString());
            FSesionBD.EjecutarQueryUpdate();

            FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// Sets the id first because the parameterless Recuperar reads it from FBoCobro.
        /// </summary>
        public override void Recuperar(int AElementoId)
        {
            FBoCobro.Id = AElementoId;
            Recuperar();
        }

        /// <summary>
        /// Fills FBoCobro from its DOCTOS_CC row, with the payment form and bank data from left
        /// joins that yield nulls when absent. No row calls Inicializar instead; otherwise the
        /// client, advance amount and credited lines are loaded and the cobro is marked unchanged.
        /// </summary>
        public override void Recuperar()
        {
            try 
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttUpdate, false);
                FSesionBD.StartTransaction(this); 

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SELECT A.*, ");
                sb.AppendLine("   B.FORMA_COBRO_ID, B.NUM_CTA_PAGO, B.REFERENCIA, ");
                sb.AppendLine("   C.BANCO_ORIG_ID, C.CUENTA_BAN_ORIG ");
                sb.AppendLine("FROM DOCTOS_CC A ");
                sb.AppendLine("LEFT JOIN DOCTOS_CC_INFO_BAN C ");
                sb.AppendLine("ON A.DOCTO_CC_ID = C.DOCTO_CC_ID ");
                sb.AppendLine("LEFT JOIN FORMAS_COBRO_DOCTOS B ");
                sb.AppendLine("ON A.DOCTO_CC_ID = B.DOCTO_ID ");
                sb.AppendLine("   AND B.CLAVE_SIS_FORMA_COB = 'CC' ");
                sb.AppendLine("   AND B.NOM_TABLA_DOCTOS = 'DOCTOS_CC' ");
                sb.AppendLine("WHERE A.DOCTO_CC_ID = @DOCTO_CC_ID");

                FSesionBD.SetQuery(sb.ToString());
                FSesionBD.SetQueryParam("DOCTO_CC_ID", FBoCobro.Id);

                DataTable vDt = FSesionBD.EjecutarQueryVista();

                if (vDt == null || vDt.Rows.Count < 1)
                {
                    FBoCobro.Inicializar();
                }
                else
                {
                    FBoCobro.Cliente.Id = TmspOpcion.OpcStrToInt(vDt.Rows[0]["CLIENTE_ID"].ToString());
    
                    // A null date is replaced with the server's current date and time.
                    if (vDt.Rows[0]["FECHA"] != null && vDt.Rows[0]["FECHA"] != DBNull.Value)
                    {
                        //Cuestiones de km de fechas de microsip.(Fecha y hora a las 7)
                        FBoCobro.Fecha = TmspOpcion.OpcStrToDateTime(((DateTime)vDt.Rows[0]["FECHA"]).ToString("yyyyMMdd HH:mm:ss"));
                    }
                    else
                    {
                        FBoCobro.Fecha = TmspInfoServerBd.GetFechaHoraServer();
                    }

                    FBoCobro.Descripcion = vDt.Rows[0]["DESCRIPCION"].ToString();
                    FBoCobro.Folio = vDt.Rows[0]["FOLIO"].ToString();
                    FBoCobro.Naturaleza = vDt.Rows[0]["NATURALEZA_CONCEPTO"].ToString();
                    FBoCobro.ImporteMonedaFormaCobro = TmspOpcion.OpcStrToDecimal(vDt.Rows[0]["IMPORTE_COBRO"].ToString());
                    FBoCobro.TipoCambio = TmspOpcion.OpcStrToDecimal(vDt.Rows[0]["TIPO_CAMBIO"].ToString());
                    FBoCobro.FormaCobroCC.Id = TmspOpcion.OpcStrToInt(vDt.Rows[0]["FORMA_COBRO_ID"].ToString());

                    if (vDt.Rows[0]["FECHA_APLICACION"] != null && vDt.Rows[0]["FECHA_APLICACION"] != DBNull.Value)
                    {
                        //Cuestiones de km de fechas de microsip.(Fecha y hora a las 7)
                        FBoCobro.FechaAplicacion = TmspOpcion.OpcStrToDateTime(((DateTime)vDt.Rows[0]["FECHA_APLICACION"]).ToString("yyyyMMdd HH:mm:ss"));
                    }
                    else
                    {
                        FBoCobro.FechaAplicacion = TmspInfoServerBd.GetFechaHoraServer();
                    }
                    
                    FBoCobro.Estatus = vDt.Rows[0]["ESTATUS"].ToString();
                    FBoCobro.CobradorId = TmspOpcion.OpcStrToInt(vDt.Rows[0]["COBRADOR_ID"].ToString());
                    FBoCobro.Referencia = vDt.Rows[0]["REFERENCIA"].ToString();
                    FBoCobro.NumCuentaPago = vDt.Rows[0]["NUM_CTA_PAGO"].ToString();
                    FBoCobro.Cancelado = TmspOpcion.OpcStrToBool(vDt.Rows[0]["CANCELADO"].ToString());

                    if (vDt.Rows[0]["FECHA_HORA_ENVIO"] != null && vDt.Rows[0]["FECHA_HORA_ENVIO"] != DBNull.Value)
                    {
                        FBoCobro.FechaHoraEnvio = TmspOpcion.OpcStrToDateTime(((DateTime)vDt.Rows[0]["FECHA_HORA_ENVIO"]).ToString("yyyyMMdd HH:mm:ss"));
                    }
                    else
                    {
                        FBoCobro.FechaHoraEnvio = DateTime.MinValue;
                    }


                    // A stored value such as "a@x;b@y" becomes two entries; an empty column still
                    // yields one empty entry, because Split always returns at least one element.
                    String[] vEmail = vDt.Rows[0]["EMAIL_ENVIO"].ToString().Split(';');
                    FBoCobro.CorreoEnvio.Clear();
                    foreach (String vEml in vEmail)
                    {
                        FBoCobro.CorreoEnvio.Add(vEml);
                    }

                    FBoCobro.EnviadoPorCorreo = TmspOpcion.OpcStrToBool(vDt.Rows[0]["ENVIADO"].ToString());
                    FBoCobro.CfdiCertificado = TmspOpcion.OpcStrToBool(vDt.Rows[0]["CFDI_CERTIFICADO"].ToString());

                    string vModalidadFact = vDt.Rows[0]["MODALIDAD_FACTURACION"].ToString();

                    // The stored text selects the billing mode; null, empty or unknown values map
                    // to mdlddfctrcnNoAsignada.
                    switch (vModalidadFact)
                    {
                        case "PREIMP":
                            FBoCobro.ModalidadFacturacion =
                                TmspBoCobro.TmspModalidadFacturacion.mdlddfctrcnPreimp;
                            break;
                        case "CFD":
                            FBoCobro.ModalidadFacturacion =
                                TmspBoCobro.TmspModalidadFacturacion.mdlddfctrcnCfd;
                            break;
                        case "CFDI":
                            FBoCobro.ModalidadFacturacion =
                                TmspBoCobro.TmspModalidadFacturacion.mdlddfctrcnCfdi;
                            break;
                        case "IMPCBB":
                            FBoCobro.ModalidadFacturacion =
                                TmspBoCobro.TmspModalidadFacturacion.mdlddfctrcnImpCbb;
                            break;
                        default:
                            FBoCobro.ModalidadFacturacion = 
                                TmspBoCobro.TmspModalidadFacturacion.mdlddfctrcnNoAsignada;
                            break;
                    }

                    // CUENTA_BAN_ID comes from DOCTOS_CC itself, while the origin bank and account
                    // come from the bank-info join and fall back to 0 and empty.
                    FBoCobro.CuentaBanId = vDt.Rows[0]["CUENTA_BAN_ID"] == DBNull.Value ? 0 : Convert.ToInt32(vDt.Rows[0]["CUENTA_BAN_ID"]);
                    FBoCobro.BancoOrigenId = vDt.Rows[0]["BANCO_ORIG_ID"] == DBNull.Value ? 0 : Convert.ToInt32(vDt.Rows[0]["BANCO_ORIG_ID"]);
                    FBoCobro.NumCuentaOrigen = vDt.Rows[0]["CUENTA_BAN_ORIG"] == DBNull.Value ? string.Empty : Convert.ToString(vDt.Rows[0]["CUENTA_BAN_ORIG"]);
                    

                    // Must run before RecuperarPartidas, which returns early for a client flagged
                    // as new.
                    FBoCobro.Cliente.Recuperar(false);

                    StringBuilder sbSaldo = new StringBuilder();
                    sbSaldo.Append("SELECT A.* ");
                    sbSaldo.Append("FROM IMPORTES_DOCTOS_CC  A ");
                    sbSaldo.Append("WHERE A.DOCTO_CC_ID = @DOCTO_CC_ID ");
                    // The 'A' amount row holds the advance: SaldoPorAcreditar = IMPORTE +
                    // IMPUESTO, e.g. 100 + 16 = 116, with nulls counted as 0. Without such a row
                    // SaldoPorAcreditar is left as it was.
                    sbSaldo.Append("AND A.TIPO_IMPTE = 'A'");

                    FSesionBD.SetQuery(sbSaldo.ToString());
                    FSesionBD.SetQueryParam("DOCTO_CC_ID", FBoCobro.Id);

                    vDt = FSesionBD.EjecutarQueryVista();

                    if (vDt != null && vDt.Rows.Count > 0)
                    {
                        decimal vImporte;
                        decimal vImpuesto;

                        if (vDt.Rows[0]["IMPORTE"] == DBNull.Value)
                            vImporte = 0;
                        else
                            vImporte = TmspOpcion.OpcStrToDecimal(vDt.Rows[0]["IMPORTE"].ToString());

                        if (vDt.Rows[0]["IMPUESTO"] == DBNull.Value)
                            vImpuesto = 0;
                        else
                            vImpuesto = TmspOpcion.OpcStrToDecimal(vDt.Rows[0]["IMPUESTO"].ToString());

                        FBoCobro.SaldoPorAcreditar = vImporte + vImpuesto;
                    }

                    RecuperarPartidas();

                    // Total is the advance plus every credited amount, e.g. 116 + 300 + 84 = 500.
                    FBoCobro.Importe = FBoCobro.SaldoPorAcreditar;
                    foreach (TmspBoCobroPartida vPartida in FBoCobro.ListaPartidas)
                    {
                        FBoCobro.Importe += vPartida.ImporteAcreditado;
                    }

                    FBoCobro.EsNuevo = false;
                    FBoCobro.EsModificado = false;
                }

                FSesionBD.CommitTransaction(this); 
            } 
            catch(ApplicationException)
            {
				FSesionBD.RollbackTransaction(this); 
                throw;
            }
        }

        /// <summary>
        /// Codes above zero throw an Exception carrying the last error text from the receivables
        /// API when AApi is "cc" in any case, or from the basic API otherwise; zero and negative
        /// codes return silently.
        /// </summary>
        public void ChecarErrorMsp(int ACodigoError, string AApi, TmspBoCobroPartida APartida)
        {
            //Si el codigo de error es > 0, algo ha salido mal
            if (ACodigoError > 0)
            {
                StringBuilder vErrorMsg = new StringBuilder("", 500);

                if (AApi.ToUpper() == "CC")
                {
                    ApiObdeBexExt.ccGetLastErrorMessage(vErrorMsg);
                }
                else
                {
                    ApiMspBasicaExt.GetLastErrorMessage(vErrorMsg);
                }
                throw new Exception(vErrorMsg.ToString());
            }
        }

        /// <summary>
        /// Deletes all amount rows of the cobro but opens no transaction, so it relies on one the
        /// caller already started.
        /// </summary>
        private void EliminarPartidas()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("DELETE FROM IMPORTES_DOCTOS_CC");
            sb.AppendLine("WHERE DOCTO_CC_ID= @DOCTO_CC_ID ");

            FSesionBD.SetQuery(sb.ToString());
            FSesionBD.SetQueryParam("DOCTO_CC_ID", FBoCobro.Id);
            FSesionBD.EjecutarQueryUpdate();
        }

        /// <summary>
        /// Writes only the description of the cobro's current id in its own transaction.
        /// </summary>
        public void ActualizarDescripcion()
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);

            FSesionBD.StartTransaction(this); 

            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE DOCTOS_CC SET DESCRIPCION = @DESCRIPCION ");
            sb.Append("WHERE DOCTO_CC_ID = ");
            sb.Append(FBoCobro.Id);
            
            FSesionBD.SetQuery(sb.ToString());
            FSesionBD.SetQueryParam("DESCRIPCION", FBoCobro.Descripcion);
            FSesionBD.EjecutarQueryUpdate();

            FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// Stores the send flag, send time and addresses; DateTime.MinValue is written as NULL,
        /// matching how Recuperar reads a null back.
        /// </summary>
        public void ActualizarDatosEnvio()
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);

            FSesionBD.StartTransaction(this); 

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("UPDATE DOCTOS_CC SET ENVIADO = @ENVIADO, FECHA_HORA_ENVIO = @FECHA_HORA_ENVIO, ");
            sb.AppendLine("EMAIL_ENVIO = @EMAIL_ENVIO ");
            sb.Append("WHERE DOCTO_CC_ID = @COBRO_ID");

            FSesionBD.SetQuery(sb.ToString());
            FSesionBD.SetQueryParamAsId("COBRO_ID", FBoCobro.Id);
            FSesionBD.SetQueryParamAsBoolean("ENVIADO", FBoCobro.EnviadoPorCorreo);

            if (FBoCobro.FechaHoraEnvio == DateTime.MinValue)
            {
                FSesionBD.SetQueryParamToNull("FECHA_HORA_ENVIO");
            }
            else
            {
                FSesionBD.SetQueryParam("FECHA_HORA_ENVIO", FBoCobro.FechaHoraEnvio);
            }
            // Entries are joined with ";" and the trailing one is cut, e.g. "a" and "b" give
            // "a;b"; an empty list writes an empty string.
            StringBuilder vListaCorreos = new StringBuilder();
            foreach (String vEml in FBoCobro.CorreoEnvio)
            {
                vListaCorreos.Append(vEml + ";");
            }
            if (vListaCorreos.ToString().Length > 0)
            {
                FSesionBD.SetQueryParam("EMAIL_ENVIO", vListaCorreos.ToString().Substring(0, vListaCorreos.ToString().Length - 1));
            }
            else
            {
                FSesionBD.SetQueryParam("EMAIL_ENVIO", string.Empty);
            }
            
            FSesionBD.EjecutarQueryUpdate();

            FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// Converts ImporteMonedaFormaCobro to the client's currency at the server's current date
        /// and stores it in Importe. The current Importe is passed in by reference and replaced by
        /// the API's result, and the connection is closed even when the call fails.
        /// </summary>
        public void ConvertirImporte()
        {
            String vFecha = TmspInfoServerBd.GetFechaHoraServer().ToString("dd/MM/yyyy");

            double vMonedaFormaCobro = double.Parse(FBoCobro.ImporteMonedaFormaCobro.ToString());

            double vMonedaCliente = double.Parse(FBoCobro.Importe.ToString());

            lock (FLocker)
            {
                try
                {
                    ConectarBD();

                    int vCodigoRetorno = ApiObdeBexExt.GetImporteMonedaCliente(
                        FBoCobro.Cliente.Id,
                        FBoCobro.FormaCobroCC.Id,
                        vMonedaFormaCobro,
                        vFecha,
                        ref vMonedaCliente);
                    ChecarErrorMsp(vCodigoRetorno, "cc", null);

                    FBoCobro.Importe = (decimal)vMonedaCliente;
                }
                finally
                {
                    DesconectarBD();
                }
            }
        }

        /// <summary>
        /// Writes a plain-text receipt to AFilePath, overwriting any existing file: company address
        /// and client name, then the body from GenerarTextoTicket. The whole text is uppercased and
        /// reduced to ASCII before writing.
        /// </summary>
        public void GuardarPedidoATicket(string AFilePath)
        {
            StringBuilder sb = new StringBuilder();

            TmspBoDatosEmpresa vDatosEmpresa = new TmspBoDatosEmpresa();
            vDatosEmpresa.Recuperar(false);

            using (StreamWriter outfile = new StreamWriter(AFilePath, false, System.Text.Encoding.ASCII))
            {
                TmspPersistorCliente vPersistorCliente = new TmspPersistorCliente(FBoCobro.Cliente);
                // Reloads the client so the name printed below comes from the database.
                vPersistorCliente.Recuperar();

                sb.AppendLine("******************************");
                sb.AppendLine(vDatosEmpresa.Nombre);
                sb.AppendLine();
                sb.AppendLine(vDatosEmpresa.Calle);
                sb.Append(vDatosEmpresa.Estado + ", ");
                sb.Append(vDatosEmpresa.Ciudad + ", ");
                sb.AppendLine(vDatosEmpresa.Pais);
                sb.AppendLine("C.P." + vDatosEmpresa.CodigoPostal);
                sb.AppendLine();
                sb.AppendLine("Cliente: " + FBoCobro.Cliente.Nombre);
                sb.AppendLine();
                sb.AppendLine("------------------------------");
                sb.AppendLine();

                FBoCobro.GenerarTextoTicket(sb);                

                string lineaToWrite = sb.ToString();

                lineaToWrite = lineaToWrite.ToUpper();
                lineaToWrite = TmspStrings.GetTextoSoloAscii(lineaToWrite);
                outfile.Write(lineaToWrite);
            }
        }

        /// <summary>
        /// Returns the folio of any DOCTOS_CC row by id, or an empty string when it does not exist.
        /// </summary>
        public String GetFolioDocto(int aDoctoID)
        {
            StringBuilder vStrBuilder;
            String vFolio = "";

            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttUpdate, false);

            FSesionBD.StartTransaction(this);

            vStrBuilder = new StringBuilder();
            vStrBuilder.AppendLine("SELECT FOLIO FROM DOCTOS_CC A WHERE A.DOCTO_CC_ID = @DOCTO_ID");


            FSesionBD.SetQuery(vStrBuilder.ToString());
            FSesionBD.SetQueryParamAsId("DOCTO_ID", aDoctoID);

            DataTable vDT = FSesionBD.EjecutarQueryVista();

            if ((vDT != null) && (vDT.Rows.Count > 0))                
            {
                vFolio = vDT.Rows[0]["FOLIO"].ToString();
            }

            FSesionBD.CommitTransaction(this);

            return vFolio;
        }

        /// <summary>
        /// Static, so the lock is shared by every instance in the process, not per cobro.
        /// </summary>
        private static readonly object FLocker = new object();
    }
}
