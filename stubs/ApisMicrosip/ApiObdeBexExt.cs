/*
 * Stand-in del Api Microsip de Cuentas por cobrar (ApiObdeBexExt): la biblioteca nativa del
 * fabricante no se puede obtener. Este reemplazo hace el trabajo real sobre la base de datos de la
 * empresa: crea el crédito (cobro) con su folio, lo aplica a los cargos indicados, deja el resto
 * como anticipo y convierte importes al tipo de cambio. Los mensajes de error son los del Api,
 * que TmspApiObdeBexMensajes traduce.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FirebirdSql.Data.FirebirdClient;

namespace ApisMicrosip
{
    public static class ApiObdeBexExt
    {
        private class TRenglon
        {
            public string Tipo;
            public int CargoId;
            public decimal Importe;
            public decimal Dscto;
        }

        private class TCredito
        {
            public int DoctoId;
            public int ConceptoId;
            public DateTime Fecha;
            public string Folio;
            public int ClienteId;
            public string Descripcion;
            public int CobradorId;
            public decimal TipoCambio;
            public Dictionary<string, string> Parametros;
            public List<TRenglon> Renglones = new List<TRenglon>();
        }

        private static int FDbCxc;
        private static int FDbMetadatos;
        private static TCredito FCredito;
        private static int FUltimoDoctoId;
        private static string FUltimoError = string.Empty;

        private static int Error(string AMensaje)
        {
            FUltimoError = AMensaje;
            return 1;
        }

        private static FbCommand Comando(string ASql, params object[] AParametros)
        {
            return ApiMspBasicaExt.Comando(FDbCxc, ASql, AParametros);
        }

        private static object Valor(string ASql, params object[] AParametros)
        {
            return ApiMspBasicaExt.Valor(FDbCxc, ASql, AParametros);
        }

        private static int Entero(Dictionary<string, string> AParametros, string ANombre)
        {
            string lValor;
            int lEntero;
            return AParametros.TryGetValue(ANombre, out lValor) && int.TryParse(lValor, out lEntero) ? lEntero : 0;
        }

        private static string Texto(Dictionary<string, string> AParametros, string ANombre)
        {
            string lValor;
            return AParametros.TryGetValue(ANombre, out lValor) ? lValor : string.Empty;
        }

        //Tipo de cambio de una moneda a la fecha; la moneda local vale 1
        private static decimal TipoCambio(int AMonedaId, DateTime AFecha)
        {
            object lTipoCambio = Valor("SELECT TIPO_CAMBIO FROM GET_TIPO_CAMBIO(@ID, @FECHA)", "@ID", AMonedaId, "@FECHA", AFecha.Date);
            if (lTipoCambio == null || lTipoCambio == DBNull.Value)
                throw new InvalidOperationException("No hay tipo de cambio de la moneda a la fecha");
            return Convert.ToDecimal(lTipoCambio);
        }

        //Saldo del cargo: su importe menos lo acreditado (con descuentos) en documentos no cancelados
        private static decimal SaldoCargo(int ACargoId)
        {
            return Convert.ToDecimal(Valor(
                "SELECT COALESCE(SUM(CASE WHEN I.TIPO_IMPTE = 'C' THEN I.IMPORTE + I.IMPUESTO ELSE -(I.IMPORTE + I.IMPUESTO + I.DSCTO_PPAG) END), 0) " +
                "FROM IMPORTES_DOCTOS_CC I JOIN DOCTOS_CC D ON D.DOCTO_CC_ID = I.DOCTO_CC_ID " +
                "WHERE I.DOCTO_CC_ACR_ID = @CARGO AND D.CANCELADO = 'N'", "@CARGO", ACargoId));
        }

        public static int ccSetErrorHandling(int AMostrarErrores, int AFlags)
        {
            return 0;
        }

        public static int ccGetLastErrorMessage(StringBuilder AMensaje)
        {
            AMensaje.Clear().Append(FUltimoError);
            return 0;
        }

        public static int SetDBCxc(int ADbHandle)
        {
            if (ApiMspBasicaExt.DBConnected(ADbHandle) == 0)
                return Error("La base de datos de Cuentas por cobrar no está conectada");
            FDbCxc = ADbHandle;
            return 0;
        }

        public static int SetDBMetadatos(int ADbHandle)
        {
            if (ApiMspBasicaExt.DBConnected(ADbHandle) == 0)
                return Error("La base de datos de metadatos no está conectada");
            FDbMetadatos = ADbHandle;
            return 0;
        }

        public static int NuevoCreditoCc(int AConceptoCobroId, string AFecha, string AFolio, int AClienteId,
            string ADescripcion, int ACobradorId, int APLHandle)
        {
            if (FCredito != null)
                return Error("Documento en proceso");
            if (ApiMspBasicaExt.Transaccion(FDbCxc) == null)
                return Error("La transacción de Cuentas por cobrar no está iniciada");
            try
            {
                TCredito lCredito = new TCredito { ConceptoId = AConceptoCobroId, ClienteId = AClienteId, Descripcion = ADescripcion, CobradorId = ACobradorId };
                string lTipoConcepto;
                using (FbDataReader lConcepto = Comando("SELECT NATURALEZA, TIPO FROM CONCEPTOS_CC WHERE CONCEPTO_CC_ID = @ID", "@ID", AConceptoCobroId).ExecuteReader())
                {
                    if (!lConcepto.Read())
                        return Error("Concepto inexistente");
                    if (lConcepto["NATURALEZA"].ToString() != "R")
                        return Error("El concepto no es un crédito");
                    lTipoConcepto = lConcepto["TIPO"].ToString();
                }
                if (!DateTime.TryParseExact(AFecha, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out lCredito.Fecha))
                    return Error("Fecha del crédito incorrecta");
                object lMonedaCliente = Valor("SELECT MONEDA_ID FROM CLIENTES WHERE CLIENTE_ID = @ID", "@ID", AClienteId);
                if (lMonedaCliente == null)
                    return Error("Cliente inexistente");
                lCredito.Parametros = ApiMspBasicaExt.ListaParametros(APLHandle);
                if (lCredito.Parametros == null)
                    return Error("Handle de la lista de parámetros inexistente");
                if (Texto(lCredito.Parametros, "ES_COBRO_POR_DEPOSITAR") == "S" && lTipoConcepto != "P")
                    return Error("El concepto del cobro por depositar no es de tipo pago");
                int lFormaCobroId = Entero(lCredito.Parametros, "FORMA_COBRO_ID");
                if (lFormaCobroId != 0 && Valor("SELECT FORMA_COBRO_CC_ID FROM FORMAS_COBRO_CC WHERE FORMA_COBRO_CC_ID = @ID", "@ID", lFormaCobroId) == null)
                    return Error("Forma de cobro inexistente");

                if (string.IsNullOrEmpty(AFolio))
                {
                    int lSucursalId = Entero(lCredito.Parametros, "SUCURSAL_ID");
                    string lSerie = null;
                    int lConsecutivo = 0;
                    using (FbDataReader lFolio = Comando("SELECT SERIE, CONSECUTIVO FROM FOLIOS_CONCEPTOS WHERE CONCEPTO_ID = @CONCEPTO AND SUCURSAL_ID = @SUCURSAL",
                        "@CONCEPTO", AConceptoCobroId, "@SUCURSAL", lSucursalId).ExecuteReader())
                    {
                        if (!lFolio.Read())
                            return Error("No se maneja consecutivo de folio en el concepto");
                        lSerie = lFolio["SERIE"].ToString().Trim();
                        lConsecutivo = Convert.ToInt32(lFolio["CONSECUTIVO"]) + 1;
                    }
                    Comando("UPDATE FOLIOS_CONCEPTOS SET CONSECUTIVO = @CONSECUTIVO WHERE CONCEPTO_ID = @CONCEPTO AND SUCURSAL_ID = @SUCURSAL",
                        "@CONSECUTIVO", lConsecutivo, "@CONCEPTO", AConceptoCobroId, "@SUCURSAL", lSucursalId).ExecuteNonQuery();
                    lCredito.Folio = lSerie + lConsecutivo.ToString().PadLeft(9 - lSerie.Length, '0');
                }
                else
                {
                    lCredito.Folio = AFolio;
                }
                lCredito.TipoCambio = TipoCambio(Convert.ToInt32(lMonedaCliente), lCredito.Fecha);
                lCredito.DoctoId = Convert.ToInt32(Valor("SELECT GEN_ID(ID_DOCTOS, 1) FROM RDB$DATABASE"));
                FCredito = lCredito;
                FUltimoDoctoId = lCredito.DoctoId;
                return 0;
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
        }

        public static int GetDoctoCCId(ref int ADoctoCcId)
        {
            if (FUltimoDoctoId == 0)
                return Error("No hay crédito en proceso");
            ADoctoCcId = FUltimoDoctoId;
            return 0;
        }

        //ATipo: R = se acredita al cargo ACargoId, A = saldo por acreditar (anticipo)
        public static int RenglonCreditoCc(string ATipo, int ACargoId, string AFolioCargo, double AImporte,
            int AImpuesto, int AIvaRetenido, int AIsrRetenido, double ADsctoPPago)
        {
            if (FCredito == null)
                return Error("No hay crédito en proceso");
            decimal lImporte = Math.Round((decimal)AImporte, 2);
            decimal lDscto = Math.Round((decimal)ADsctoPPago, 2);
            if (lImporte <= 0)
                return Error("No se especificó el importe a acreditar");
            if (lDscto < 0)
                return Error("Descuento por pronto pago fuera del rango permitido");
            try
            {
                if (ATipo == "A")
                {
                    if (FCredito.Renglones.Exists(r => r.Tipo == "A"))
                        return Error("Existe más de un saldo por acreditar en el crédito");
                }
                else
                {
                    if (ACargoId == 0)
                        return Error("No se especificó el cargo a acreditar");
                    object lFechaCargo = Valor("SELECT FECHA FROM DOCTOS_CC WHERE DOCTO_CC_ID = @ID AND CLIENTE_ID = @CLIENTE AND NATURALEZA_CONCEPTO = 'C' AND CANCELADO = 'N'",
                        "@ID", ACargoId, "@CLIENTE", FCredito.ClienteId);
                    if (lFechaCargo == null)
                        return Error("Cargo no existe en los cargos por acreditar del cliente");
                    if (FCredito.Renglones.Exists(r => r.Tipo == "R" && r.CargoId == ACargoId))
                        return Error("Se intentó acreditar 2 veces al mismo cargo en el crédito");
                    if (Convert.ToDateTime(lFechaCargo) > FCredito.Fecha)
                        return Error("La fecha del crédito es anterior a la del cargo acreditado");
                    if (lImporte + lDscto > SaldoCargo(ACargoId))
                        return Error("El total a acreditar al cargo excede a su saldo");
                }
                FCredito.Renglones.Add(new TRenglon { Tipo = ATipo, CargoId = ACargoId, Importe = lImporte, Dscto = lDscto });
                return 0;
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
        }

        //Escribe el crédito, sus importes, su forma de cobro y sus datos bancarios, y confirma la transacción
        public static int AplicaCreditoCc()
        {
            if (FCredito == null)
                return Error("No hay crédito en proceso");
            if (FCredito.Renglones.Count == 0)
                return Error("No se han registrado renglones al crédito");
            try
            {
                Dictionary<string, string> lParametros = FCredito.Parametros;
                int lCuentaBanId = Entero(lParametros, "CUENTA_BAN_ID");
                Comando("INSERT INTO DOCTOS_CC (DOCTO_CC_ID, CONCEPTO_CC_ID, FOLIO, NATURALEZA_CONCEPTO, FECHA, FECHA_APLICACION, CLIENTE_ID, " +
                    "TIPO_CAMBIO, CANCELADO, ESTATUS, DESCRIPCION, COBRADOR_ID, CUENTA_BAN_ID, SUCURSAL_ID, IMPORTE_COBRO, USUARIO_CREADOR) " +
                    "VALUES (@ID, @CONCEPTO, @FOLIO, 'R', @FECHA, @FECHA_APLICACION, @CLIENTE, @TIPO_CAMBIO, 'N', @ESTATUS, @DESCRIPCION, " +
                    "@COBRADOR, @CUENTA_BAN, @SUCURSAL, @IMPORTE_COBRO, CURRENT_USER)",
                    "@ID", FCredito.DoctoId, "@CONCEPTO", FCredito.ConceptoId, "@FOLIO", FCredito.Folio, "@FECHA", FCredito.Fecha,
                    "@FECHA_APLICACION", DateTime.ParseExact(Texto(lParametros, "FECHA_APLICACION") == "" ? FCredito.Fecha.ToString("dd/MM/yyyy") : Texto(lParametros, "FECHA_APLICACION"), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                    "@CLIENTE", FCredito.ClienteId, "@TIPO_CAMBIO", FCredito.TipoCambio,
                    "@ESTATUS", Texto(lParametros, "ES_COBRO_POR_DEPOSITAR") == "S" ? "P" : "N", "@DESCRIPCION", FCredito.Descripcion,
                    "@COBRADOR", FCredito.CobradorId == 0 ? null : FCredito.CobradorId, "@CUENTA_BAN", lCuentaBanId == 0 ? null : lCuentaBanId,
                    "@SUCURSAL", Entero(lParametros, "SUCURSAL_ID"),
                    "@IMPORTE_COBRO", decimal.Parse(Texto(lParametros, "IMPORTE_COBRO") == "" ? "0" : Texto(lParametros, "IMPORTE_COBRO"), CultureInfo.InvariantCulture)).ExecuteNonQuery();

                foreach (TRenglon lRenglon in FCredito.Renglones)
                {
                    Comando("INSERT INTO IMPORTES_DOCTOS_CC (IMPTE_DOCTO_CC_ID, DOCTO_CC_ID, DOCTO_CC_ACR_ID, FECHA, TIPO_IMPTE, IMPORTE, IMPUESTO, DSCTO_PPAG) " +
                        "VALUES (GEN_ID(ID_DOCTOS, 1), @ID, @ACR, @FECHA, @TIPO, @IMPORTE, 0, @DSCTO)",
                        "@ID", FCredito.DoctoId, "@ACR", lRenglon.Tipo == "A" ? FCredito.DoctoId : lRenglon.CargoId, "@FECHA", FCredito.Fecha,
                        "@TIPO", lRenglon.Tipo, "@IMPORTE", lRenglon.Importe, "@DSCTO", lRenglon.Dscto).ExecuteNonQuery();
                }

                int lFormaCobroId = Entero(lParametros, "FORMA_COBRO_ID");
                if (lFormaCobroId != 0)
                {
                    Comando("INSERT INTO FORMAS_COBRO_DOCTOS (DOCTO_ID, CLAVE_SIS_FORMA_COB, NOM_TABLA_DOCTOS, FORMA_COBRO_ID, NUM_CTA_PAGO, REFERENCIA) " +
                        "VALUES (@ID, 'CC', 'DOCTOS_CC', @FORMA, @CUENTA, @REFERENCIA)",
                        "@ID", FCredito.DoctoId, "@FORMA", lFormaCobroId, "@CUENTA", Texto(lParametros, "NUM_CUENTA_ORIGEN"),
                        "@REFERENCIA", Texto(lParametros, "REFERENCIA")).ExecuteNonQuery();
                }
                int lBancoOrigenId = Entero(lParametros, "BANCO_ORIGEN_ID");
                if (lBancoOrigenId != 0)
                {
                    Comando("INSERT INTO DOCTOS_CC_INFO_BAN (DOCTO_CC_ID, BANCO_ORIG_ID, CUENTA_BAN_ORIG) VALUES (@ID, @BANCO, @CUENTA)",
                        "@ID", FCredito.DoctoId, "@BANCO", lBancoOrigenId, "@CUENTA", Texto(lParametros, "NUM_CUENTA_ORIGEN")).ExecuteNonQuery();
                }
                ApiMspBasicaExt.TerminarTransaccion(FDbCxc, true);
                FCredito = null;
                return 0;
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
        }

        public static int AbortaDoctoCxc()
        {
            FCredito = null;
            ApiMspBasicaExt.TerminarTransaccion(FDbCxc, false);
            return 0;
        }

        //Importe en la moneda del cliente de un importe en la moneda de la forma de cobro
        public static int GetImporteMonedaCliente(int AClienteId, int AFormaCobroId, double AImporteMonedaFormaCobro,
            string AFecha, ref double AImporteMonedaCliente)
        {
            try
            {
                DateTime lFecha = DateTime.ParseExact(AFecha, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                object lMonedaCliente = Valor("SELECT MONEDA_ID FROM CLIENTES WHERE CLIENTE_ID = @ID", "@ID", AClienteId);
                if (lMonedaCliente == null)
                    return Error("Cliente inexistente");
                object lMonedaForma = Valor("SELECT MONEDA_ID FROM FORMAS_COBRO_CC WHERE FORMA_COBRO_CC_ID = @ID", "@ID", AFormaCobroId);
                if (lMonedaForma == null)
                    return Error("Forma de cobro inexistente");
                decimal lImporte = (decimal)AImporteMonedaFormaCobro * TipoCambio(Convert.ToInt32(lMonedaForma), lFecha) /
                    TipoCambio(Convert.ToInt32(lMonedaCliente), lFecha);
                AImporteMonedaCliente = (double)Math.Round(lImporte, 2);
                return 0;
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
        }
    }
}
