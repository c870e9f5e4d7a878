/*
 * Stand-in del Api Microsip de Ventas (ApiLanraDorExt): la biblioteca nativa del fabricante no se
 * puede obtener. Este reemplazo hace el trabajo real sobre la base de datos de la empresa: crea el
 * pedido o la factura con su folio y sus renglones con descuentos, y calcula y guarda sus totales con
 * el procedimiento CALC_TOTALES_DOCTO_VE; la factura genera su cargo en Cuentas por cobrar. Los mensajes de error son los del Api, que
 * TmspApiLanraDorMensajes traduce.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FirebirdSql.Data.FirebirdClient;

namespace ApisMicrosip
{
    public static class ApiLanraDorExt
    {
        private class TRenglon
        {
            public int ArticuloId;
            public string ClaveArticulo;
            public decimal Unidades;
            public decimal PrecioUnitario;
            public decimal PctjeDsctoCli;
            public decimal PctjeDsctoVol;
            public decimal PctjeDsctoPromo;
            public string Notas;
        }

        private class TPedido
        {
            public string TipoDocto = "P";
            public int DirCliId;
            public int DoctoId;
            public string Folio;
            public DateTime Fecha;
            public DateTime FechaEntrega;
            public int ClienteId;
            public int AlmacenId;
            public int MonedaId;
            public decimal TipoCambio;
            public string TipoDscto;
            public decimal Dscto;
            public string OrdenCompra;
            public string Descripcion;
            public int VendedorId;
            public int ImpuestoSustituidoId;
            public int ImpuestoSustitutoId;
            public List<TRenglon> Renglones = new List<TRenglon>();
        }

        private static int FDbVentas;
        private static TPedido FPedido;
        private static int FUltimoDoctoId;
        private static string FUltimoError = string.Empty;

        private static int Error(string AMensaje)
        {
            FUltimoError = AMensaje;
            return 1;
        }

        private static FbCommand Comando(string ASql, params object[] AParametros)
        {
            return ApiMspBasicaExt.Comando(FDbVentas, ASql, AParametros);
        }

        private static object Valor(string ASql, params object[] AParametros)
        {
            return ApiMspBasicaExt.Valor(FDbVentas, ASql, AParametros);
        }

        public static int veSetErrorHandling(int AMostrarErrores, int AFlags)
        {
            return 0;
        }

        public static int veGetLastErrorMessage(StringBuilder AMensaje)
        {
            AMensaje.Clear().Append(FUltimoError);
            return 0;
        }

        public static int SetDBVentas(int ADbHandle)
        {
            if (ApiMspBasicaExt.DBConnected(ADbHandle) == 0)
                return Error("La base de datos de Ventas no está conectada");
            FDbVentas = ADbHandle;
            return 0;
        }

        //Las reglas de surtido no cambian lo que se registra en el pedido
        public static int SetReglasPedidos(int AComprometerUnidades, int APedidosParciales, int APartidasParciales)
        {
            return 0;
        }

        //ASerieFolio: la serie (folio consecutivo de FOLIOS_VENTAS) o un folio completo de 9 caracteres
        public static int NuevoPedido(string AFecha, string ASerieFolio, int AClienteId, int ADirCliId, int AAlmacenId,
            string AFechaEntrega, string ATipoDscto, double ADscto, string AOrdenCompra, string ADescripcion, int AVendedorId,
            int AImpuestoSustituidoId, int AImpuestoSustitutoId, int AMonedaId)
        {
            return NuevoDocto("P", AFecha, ASerieFolio, AClienteId, ADirCliId, AAlmacenId, AFechaEntrega, ATipoDscto, ADscto,
                AOrdenCompra, ADescripcion, AVendedorId, AImpuestoSustituidoId, AImpuestoSustitutoId, AMonedaId);
        }

        //Factura en la moneda del cliente; fletes, otros cargos, comisión, condición de pago y parámetros
        //adicionales no se registran
        public static int NuevaFactura(string AFecha, string ASerieFolio, int AClienteId, int ADirCliId, int AAlmacenId,
            string ATipoDscto, double ADscto, string AOrdenCompra, string ADescripcion, double AFletes, double AOtrosCargos,
            double APctjeComisionVendedor, int ACondPagoId, int AVendedorId, int AImpuestoSustituidoId, int AImpuestoSustitutoId,
            double AImporteAnticipo, string AFolioAnticipo, int AParametros)
        {
            object lMoneda;
            try
            {
                lMoneda = Valor("SELECT MONEDA_ID FROM CLIENTES WHERE CLIENTE_ID = @ID", "@ID", AClienteId);
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
            if (lMoneda == null)
                return Error("Cliente inexistente");
            return NuevoDocto("F", AFecha, ASerieFolio, AClienteId, ADirCliId, AAlmacenId, AFecha, ATipoDscto, ADscto,
                AOrdenCompra, ADescripcion, AVendedorId, AImpuestoSustituidoId, AImpuestoSustitutoId, Convert.ToInt32(lMoneda));
        }

        public static int DirClienteFactura(int ADirCliId)
        {
            if (FPedido == null)
                return Error("No hay factura en proceso");
            FPedido.DirCliId = ADirCliId;
            return 0;
        }

        public static int RenglonFactura(int AArticuloId, double AUnidades, double APrecioUnitario, double APctjeDscto, string ANotas)
        {
            return RenglonPedidoDesctos(AArticuloId, AUnidades, APrecioUnitario, APctjeDscto, 0, 0, ANotas);
        }

        public static int AplicaFactura()
        {
            return AplicaPedido();
        }

        private static int NuevoDocto(string ATipoDocto, string AFecha, string ASerieFolio, int AClienteId, int ADirCliId, int AAlmacenId,
            string AFechaEntrega, string ATipoDscto, double ADscto, string AOrdenCompra, string ADescripcion, int AVendedorId,
            int AImpuestoSustituidoId, int AImpuestoSustitutoId, int AMonedaId)
        {
            if (FPedido != null)
                return Error("Documento en proceso");
            if (ApiMspBasicaExt.Transaccion(FDbVentas) == null)
                return Error("La transacción de Ventas no está iniciada");
            try
            {
                TPedido lPedido = new TPedido
                {
                    TipoDocto = ATipoDocto, DirCliId = ADirCliId, ClienteId = AClienteId, AlmacenId = AAlmacenId, MonedaId = AMonedaId, TipoDscto = ATipoDscto,
                    Dscto = (decimal)ADscto, OrdenCompra = AOrdenCompra, Descripcion = ADescripcion, VendedorId = AVendedorId,
                    ImpuestoSustituidoId = AImpuestoSustituidoId, ImpuestoSustitutoId = AImpuestoSustitutoId
                };
                if (!DateTime.TryParseExact(AFecha, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out lPedido.Fecha))
                    return Error("Fecha del pedido incorrecta");
                if (!DateTime.TryParseExact(AFechaEntrega, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out lPedido.FechaEntrega))
                    return Error("Fecha de entrega incorrecta");
                if (lPedido.FechaEntrega < lPedido.Fecha)
                    return Error("Fecha de entrega anterior a la fecha del pedido");
                if (Valor("SELECT CLIENTE_ID FROM CLIENTES WHERE CLIENTE_ID = @ID", "@ID", AClienteId) == null)
                    return Error("Cliente inexistente");
                if (Valor("SELECT ALMACEN_ID FROM ALMACENES WHERE ALMACEN_ID = @ID", "@ID", AAlmacenId) == null)
                    return Error("Almacén inexistente");
                object lMoneda = Valor("SELECT MONEDA_ID FROM MONEDAS WHERE MONEDA_ID = @ID", "@ID", AMonedaId);
                if (lMoneda == null)
                    return Error("Moneda inexistente");
                if (ATipoDscto != "P" && ATipoDscto != "I")
                    return Error("Tipo de descuento incorrecto");
                if (ADscto < 0 || (ATipoDscto == "P" && ADscto > 100))
                    return Error("Descuento incorrecto");
                if (AOrdenCompra != null && AOrdenCompra.Length > 35)
                    return Error("La orden de compra excede el valor máximo de caracteres permitido");
                if ((AImpuestoSustituidoId == 0) != (AImpuestoSustitutoId == 0))
                    return Error(AImpuestoSustituidoId == 0 ? "Impuesto sustituido no especificado" : "Impuesto sustituto no especificado");
                if (AImpuestoSustituidoId != 0)
                {
                    if (AImpuestoSustituidoId == AImpuestoSustitutoId)
                        return Error("Impuesto sustituido debe ser diferente al sustituto");
                    string lError = ValidarImpuesto(AImpuestoSustituidoId, "Impuesto sustituido");
                    if (lError == null)
                        lError = ValidarImpuesto(AImpuestoSustitutoId, "Impuesto sustituto");
                    if (lError != null)
                        return Error(lError);
                }

                if (ASerieFolio != null && ASerieFolio.Length == 9)
                {
                    lPedido.Folio = ASerieFolio;
                }
                else
                {
                    string lSerie = (ASerieFolio ?? string.Empty).Trim();
                    if (lSerie.Length == 0)
                        return Error("No se maneja consecutivo de folio sin serie");
                    object lConsecutivo = Valor("SELECT CONSECUTIVO FROM FOLIOS_VENTAS WHERE TIPO_DOCTO = @TIPO AND SERIE = @SERIE", "@TIPO", ATipoDocto, "@SERIE", lSerie);
                    if (lConsecutivo == null)
                        return Error("Serie de folio inexistente");
                    int lSiguiente = Convert.ToInt32(lConsecutivo) + 1;
                    Comando("UPDATE FOLIOS_VENTAS SET CONSECUTIVO = @CONSECUTIVO WHERE TIPO_DOCTO = @TIPO AND SERIE = @SERIE",
                        "@CONSECUTIVO", lSiguiente, "@TIPO", ATipoDocto, "@SERIE", lSerie).ExecuteNonQuery();
                    lPedido.Folio = lSerie + lSiguiente.ToString().PadLeft(9 - lSerie.Length, '0');
                }

                object lTipoCambio = Valor("SELECT TIPO_CAMBIO FROM GET_TIPO_CAMBIO(@ID, @FECHA)", "@ID", AMonedaId, "@FECHA", lPedido.Fecha);
                if (lTipoCambio == null || lTipoCambio == DBNull.Value)
                    return Error("Moneda inexistente");
                lPedido.TipoCambio = Convert.ToDecimal(lTipoCambio);
                lPedido.DoctoId = Convert.ToInt32(Valor("SELECT GEN_ID(ID_DOCTOS, 1) FROM RDB$DATABASE"));
                FPedido = lPedido;
                FUltimoDoctoId = lPedido.DoctoId;
                return 0;
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
        }

        private static string ValidarImpuesto(int AImpuestoId, string ADescripcion)
        {
            object lTipo = Valor("SELECT T.TIPO FROM IMPUESTOS I JOIN TIPOS_IMPUESTOS T ON T.TIPO_IMPTO_ID = I.TIPO_IMPTO_ID WHERE I.IMPUESTO_ID = @ID",
                "@ID", AImpuestoId);
            if (lTipo == null)
                return ADescripcion + " inexistente";
            if (Convert.ToString(lTipo) == "R")
                return ADescripcion + " es una retención";
            return null;
        }

        public static int RenglonPedidoDesctos(int AArticuloId, double AUnidades, double APrecioUnitario, double APctjeDsctoCli,
            double APctjeDsctoVol, double APctjeDsctoPromo, string ANotas)
        {
            if (FPedido == null)
                return Error("No hay pedido en proceso");
            if (AUnidades <= 0)
                return Error("Valor de unidades fuera de rango");
            if (APrecioUnitario < 0)
                return Error("Valor de precio unitario fuera de rango");
            foreach (double lPctje in new[] { APctjeDsctoCli, APctjeDsctoVol, APctjeDsctoPromo })
                if (lPctje < 0 || lPctje > 100)
                    return Error("Valor de porcentaje de descuento fuera de rango");
            try
            {
                object lClave = Valor("SELECT FIRST 1 C.CLAVE_ARTICULO FROM ARTICULOS A LEFT JOIN CLAVES_ARTICULOS C ON C.ARTICULO_ID = A.ARTICULO_ID " +
                    "WHERE A.ARTICULO_ID = @ID ORDER BY C.ROL_CLAVE_ART_ID", "@ID", AArticuloId);
                if (lClave == null)
                    return Error("Artículo inexistente");
                FPedido.Renglones.Add(new TRenglon
                {
                    ArticuloId = AArticuloId, ClaveArticulo = lClave == DBNull.Value ? null : Convert.ToString(lClave),
                    Unidades = (decimal)AUnidades, PrecioUnitario = (decimal)APrecioUnitario, PctjeDsctoCli = (decimal)APctjeDsctoCli,
                    PctjeDsctoVol = (decimal)APctjeDsctoVol, PctjeDsctoPromo = (decimal)APctjeDsctoPromo, Notas = ANotas
                });
                return 0;
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
        }

        //Escribe el pedido y sus renglones, calcula sus totales y confirma la transacción
        public static int AplicaPedido()
        {
            if (FPedido == null)
                return Error("No hay pedido en proceso");
            if (FPedido.Renglones.Count == 0)
                return Error("No se han registrado renglones al pedido");
            try
            {
                Comando("INSERT INTO DOCTOS_VE (DOCTO_VE_ID, TIPO_DOCTO, FOLIO, FECHA, HORA, CLIENTE_ID, ALMACEN_ID, MONEDA_ID, TIPO_CAMBIO, " +
                    "TIPO_DSCTO, DSCTO_PCTJE, DSCTO_IMPORTE, ESTATUS, ORDEN_COMPRA, FECHA_VIGENCIA_ENTREGA, DESCRIPCION, VENDEDOR_ID, " +
                    "IMPUESTO_SUSTITUIDO_ID, IMPUESTO_SUSTITUTO_ID, USUARIO_CREADOR, DIR_CLI_ID) VALUES (@ID, @TIPO, @FOLIO, @FECHA, CURRENT_TIME, @CLIENTE, " +
                    "@ALMACEN, @MONEDA, @TIPO_CAMBIO, @TIPO_DSCTO, @DSCTO_PCTJE, @DSCTO_IMPORTE, @ESTATUS, @ORDEN_COMPRA, @FECHA_ENTREGA, @DESCRIPCION, " +
                    "@VENDEDOR, @SUSTITUIDO, @SUSTITUTO, CURRENT_USER, @DIR_CLI)",
                    "@ID", FPedido.DoctoId, "@TIPO", FPedido.TipoDocto, "@ESTATUS", FPedido.TipoDocto == "F" ? "N" : "P",
                    "@DIR_CLI", FPedido.DirCliId == 0 ? null : FPedido.DirCliId, "@FOLIO", FPedido.Folio, "@FECHA", FPedido.Fecha, "@CLIENTE", FPedido.ClienteId,
                    "@ALMACEN", FPedido.AlmacenId, "@MONEDA", FPedido.MonedaId, "@TIPO_CAMBIO", FPedido.TipoCambio, "@TIPO_DSCTO", FPedido.TipoDscto,
                    "@DSCTO_PCTJE", FPedido.TipoDscto == "P" ? FPedido.Dscto : 0m, "@DSCTO_IMPORTE", FPedido.TipoDscto == "I" ? FPedido.Dscto : 0m,
                    "@ORDEN_COMPRA", FPedido.OrdenCompra, "@FECHA_ENTREGA", FPedido.FechaEntrega, "@DESCRIPCION", FPedido.Descripcion,
                    "@VENDEDOR", FPedido.VendedorId == 0 ? null : FPedido.VendedorId,
                    "@SUSTITUIDO", FPedido.ImpuestoSustituidoId == 0 ? null : FPedido.ImpuestoSustituidoId,
                    "@SUSTITUTO", FPedido.ImpuestoSustitutoId == 0 ? null : FPedido.ImpuestoSustitutoId).ExecuteNonQuery();

                int lPosicion = 1;
                foreach (TRenglon lRenglon in FPedido.Renglones)
                {
                    //Los descuentos se aplican en cascada
                    decimal lFactor = (1 - lRenglon.PctjeDsctoCli / 100) * (1 - lRenglon.PctjeDsctoPromo / 100) * (1 - lRenglon.PctjeDsctoVol / 100);
                    Comando("INSERT INTO DOCTOS_VE_DET (DOCTO_VE_DET_ID, DOCTO_VE_ID, CLAVE_ARTICULO, ARTICULO_ID, UNIDADES, UNIDADES_SURT_DEV, " +
                        "PRECIO_UNITARIO, PCTJE_DSCTO, PCTJE_DSCTO_CLI, PCTJE_DSCTO_VOL, PCTJE_DSCTO_PROMO, PRECIO_TOTAL_NETO, NOTAS, POSICION, ROL) " +
                        "VALUES (GEN_ID(ID_DOCTOS, 1), @ID, @CLAVE, @ARTICULO, @UNIDADES, 0, @PRECIO, @PCTJE, @CLI, @VOL, @PROMO, @NETO, @NOTAS, @POSICION, 'N')",
                        "@ID", FPedido.DoctoId, "@CLAVE", lRenglon.ClaveArticulo, "@ARTICULO", lRenglon.ArticuloId, "@UNIDADES", lRenglon.Unidades,
                        "@PRECIO", lRenglon.PrecioUnitario, "@PCTJE", Math.Round((1 - lFactor) * 100, 6), "@CLI", lRenglon.PctjeDsctoCli,
                        "@VOL", lRenglon.PctjeDsctoVol, "@PROMO", lRenglon.PctjeDsctoPromo,
                        "@NETO", Math.Round(lRenglon.Unidades * lRenglon.PrecioUnitario * lFactor, 2), "@NOTAS", lRenglon.Notas,
                        "@POSICION", lPosicion++).ExecuteNonQuery();
                }
                using (FbCommand lTotales = Comando("SELECT IMPORTE_NETO FROM CALC_TOTALES_DOCTO_VE(@ID, 'S')", "@ID", FPedido.DoctoId))
                    lTotales.ExecuteScalar();
                //La factura genera su cargo en Cuentas por cobrar, con el mismo folio, por el importe con impuestos
                if (FPedido.TipoDocto == "F")
                {
                    int lCargoId = Convert.ToInt32(Valor("SELECT GEN_ID(ID_DOCTOS, 1) FROM RDB$DATABASE"));
                    Comando("INSERT INTO DOCTOS_CC (DOCTO_CC_ID, CONCEPTO_CC_ID, FOLIO, NATURALEZA_CONCEPTO, FECHA, CLIENTE_ID, TIPO_CAMBIO, USUARIO_CREADOR) " +
                        "SELECT @CARGO, (SELECT FIRST 1 CONCEPTO_CC_ID FROM CONCEPTOS_CC WHERE NATURALEZA = 'C' AND ID_INTERNO = 'V'), FOLIO, 'C', FECHA, " +
                        "CLIENTE_ID, TIPO_CAMBIO, CURRENT_USER FROM DOCTOS_VE WHERE DOCTO_VE_ID = @ID", "@CARGO", lCargoId, "@ID", FPedido.DoctoId).ExecuteNonQuery();
                    Comando("INSERT INTO IMPORTES_DOCTOS_CC (IMPTE_DOCTO_CC_ID, DOCTO_CC_ID, DOCTO_CC_ACR_ID, FECHA, TIPO_IMPTE, IMPORTE, IMPUESTO) " +
                        "SELECT GEN_ID(ID_DOCTOS, 1), @CARGO, @CARGO, FECHA, 'C', IMPORTE_NETO, TOTAL_IMPUESTOS FROM DOCTOS_VE WHERE DOCTO_VE_ID = @ID",
                        "@CARGO", lCargoId, "@ID", FPedido.DoctoId).ExecuteNonQuery();
                }
                ApiMspBasicaExt.TerminarTransaccion(FDbVentas, true);
                FPedido = null;
                return 0;
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
        }

        public static int GetDoctoVeId(ref int ADoctoVeId)
        {
            if (FUltimoDoctoId == 0)
                return Error("No hay pedido en proceso");
            ADoctoVeId = FUltimoDoctoId;
            return 0;
        }

        public static int AbortaDoctoVentas()
        {
            FPedido = null;
            ApiMspBasicaExt.TerminarTransaccion(FDbVentas, false);
            return 0;
        }
    }
}
