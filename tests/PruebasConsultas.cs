/*
 * Runs report queries, business objects and persistors directly against the test database, called
 * the way their pages would call them, and checks the figures they return against the seeded demo
 * data. A static constructor fills the process-wide settings singleton once with a session list,
 * user AGENTE1 and branch 1. The business objects are built with the session name "Empresa". Each
 * test fills a query or business object and hands it to a persistor, sometimes with a strategy
 * object that selects the per-article or per-customer variant. It then calls ObtenerDatos or
 * Recuperar and reads TblTotales, TblDesglose or result properties. The invoice-saving test writes
 * an invoice and its receivable charge, while the period queries end yesterday and so leave out
 * anything dated today.
 */
using System;
using System.Data;
using BrilalinComun;
using DorreRel;
using Xunit;

namespace WelreRia.Tests
{
    /// <summary>
    /// Consultas y facturas que ninguna página usa, llamadas como las llamaría su página, sobre la base de prueba
    /// (DIR_DATOS) con la sesión de AGENTE1. Saldos de inventario de db/demo_empresa.sql: arroz (Granos)
    /// 80 en Centro (100 el mes pasado por 1,800.00, 20 salidas este mes por 360.00) y 30 en Norte (540.00),
    /// costo de las últimas entradas 18.00;
    /// aceite (Aceites) 50 en Centro (1,500.00); refresco (Bebidas) 200 en Norte (2,400.00 - 400.00),
    /// último costo 10.00.
    /// </summary>
    public class PruebasConsultas
    {
        /// <summary>
        /// Runs once, before the first test of the class uses it, so all tests share this one
        /// setup; because the singleton is process-wide, these assignments overwrite whatever
        /// session list, user or branch was stored there before.
        /// </summary>
        static PruebasConsultas()
        {
            // DatabasePath is read from the DIR_DATOS environment variable at this point, so it
            // must be set before the run starts; the password is the same one the web tests log in
            // with through Navegador.
            TmspParametrosDeSesion lParametros = new TmspParametrosDeSesion
            {
                Servidor = "localhost", DatabasePath = Environment.GetEnvironmentVariable("DIR_DATOS"), NombreBD = "Demo",
                Usuario = "AGENTE1", Password = Navegador.Contrasena, RoleName = "USUARIO_ZENNEREX"
            };
            TmspListaSesionesBD lSesiones = new TmspListaSesionesBD();
            // The list is configured from the parameters before it is stored; the raw SQL check in
            // the invoice-saving test later fetches the "Empresa" session back from the singleton.
            lSesiones.ConfigurarSesiones(lParametros);
            TmspStrgyVarGlobales.GetInstancia().ListaSesionesBD = lSesiones;
            // Only the name is set on this user object; nothing else about the user is loaded
            // here.
            TmspStrgyVarGlobales.GetInstancia().Usuario = new TmspBoUsuario { Nombre = "AGENTE1" };
            TmspStrgyVarGlobales.GetInstancia().SucursalId = 1;
            //Con System.Web cargado (las pruebas del sitio) Mono no lee el App.config de las pruebas
            if (System.Configuration.ConfigurationManager.AppSettings["ClaveUsoCFDI"] == null)
                System.Configuration.ConfigurationManager.AppSettings["ClaveUsoCFDI"] = "G03";
        }

        /// <summary>
        /// Reads a cell through Convert.ToDecimal, so integer, double or decimal columns all
        /// compare against decimal literals; a DBNull cell throws InvalidCastException instead of
        /// giving zero.
        /// </summary>
        private static decimal Valor(DataRow ARenglon, string AColumna)
        {
            return Convert.ToDecimal(ARenglon[AColumna]);
        }

        [Fact]
        public void ValorDeInventario_TotalYPorLineaAlUltimoCosto()
        {
            // Without DesglosarResultados only the totals table is checked; the sum traced below
            // is 1,440.00 + 540.00 + 1,500.00 + 2,000.00 = 5,480.00, each unit at its article's
            // last cost.
            TmspConsInvValor lConsulta = new TmspConsInvValor { FechaFinal = DateTime.Today };
            new TmspPersConsInvValor().ObtenerDatos(lConsulta);
            //80 x 18 + 30 x 18 + 50 x 30 + 200 x 10
            Assert.Equal(5480.00m, Valor(lConsulta.TblTotales.Rows[0], "VALOR_TOTAL_INVENTARIO"));

            // A fresh query object with the breakdown switched on, so nothing from the first call
            // carries over.
            lConsulta = new TmspConsInvValor { FechaFinal = DateTime.Today, DesglosarResultados = true };
            new TmspPersConsInvValor().ObtenerDatos(lConsulta);
            // One row per article line, ordered by line name: Aceites, Bebidas, Granos.
            Assert.Equal(3, lConsulta.TblDesglose.Rows.Count);
            Assert.Equal("Aceites", lConsulta.TblDesglose.Rows[0]["DETALLE_NOMBRE"]);
            Assert.Equal(1500.00m, Valor(lConsulta.TblDesglose.Rows[0], "VALOR_TOTAL"));
            Assert.Equal("Bebidas", lConsulta.TblDesglose.Rows[1]["DETALLE_NOMBRE"]);
            // 200 x 10.00 = 2,000.00, which agrees with the stock's 2,400.00 - 400.00.
            Assert.Equal(2000.00m, Valor(lConsulta.TblDesglose.Rows[1], "VALOR_TOTAL"));
            Assert.Equal("Granos", lConsulta.TblDesglose.Rows[2]["DETALLE_NOMBRE"]);
            // Both warehouses together: 80 x 18.00 + 30 x 18.00 = 1,440.00 + 540.00 = 1,980.00.
            Assert.Equal(1980.00m, Valor(lConsulta.TblDesglose.Rows[2], "VALOR_TOTAL"));
            // Asking for the breakdown must leave the grand total unchanged.
            Assert.Equal(5480.00m, Valor(lConsulta.TblTotales.Rows[0], "VALOR_TOTAL_INVENTARIO"));
        }

        [Fact]
        public void ValorDeInventario_UnArticuloEnUnidadesPorAlmacen()
        {
            // ArticuloId with tpcnsltArticulo asks for one article, and tpdtscnsltUnidades makes
            // VALOR_TOTAL a count of units rather than money.
            TmspConsInvValor lConsulta = new TmspConsInvValor
            {
                FechaFinal = DateTime.Today, ArticuloId = 1, DesglosarResultados = true,
                TipoConsulta = TmspTiposComunesInventarios.TmspTipoConsultaInventarios.tpcnsltArticulo,
                TipoDatosConsulta = TmspTiposComunesInventarios.TmspTipoDatosConsulta.tpdtscnsltUnidades
            };
            // The strategy passed to the persistor's constructor selects the per-article query;
            // the parameterless constructor used in the previous test gives the all-articles one.
            new TmspPersConsInvValor(new TmspStrtgyConsInvValorArticulo()).ObtenerDatos(lConsulta);
            // For one article the breakdown is by warehouse: two rows.
            Assert.Equal(2, lConsulta.TblDesglose.Rows.Count);
            Assert.Equal("Almacén Centro", lConsulta.TblDesglose.Rows[0]["DETALLE_NOMBRE"]);
            Assert.Equal(80m, Valor(lConsulta.TblDesglose.Rows[0], "VALOR_TOTAL"));
            Assert.Equal("Almacén Norte", lConsulta.TblDesglose.Rows[1]["DETALLE_NOMBRE"]);
            Assert.Equal(30m, Valor(lConsulta.TblDesglose.Rows[1], "VALOR_TOTAL"));
            // The total is in units too: 80 + 30 = 110.
            Assert.Equal(110m, Valor(lConsulta.TblTotales.Rows[0], "VALOR_TOTAL_INVENTARIO"));
        }

        [Fact]
        public void CarteraDeTodosLosClientes_EnPesosPorPeriodosDe30Dias()
        {
            //Clientes del tipo 1: La Esperanza, 1,000.00 vencido hace 15 días, 290.00 a 10 días y 290.00 a
            //40 días; Farmacia del Centro, 750.00 a 20 días (sus cobros de las pruebas se cancelan)
            ObdeBex.TmspConsCxCCartera lConsulta = new ObdeBex.TmspConsCxCCartera
            {
                FechaFinal = DateTime.Today, MonedaId = 1, DiasPeriodoVencido = 30, DiasPeriodoPorVencer = 30,
                FiltrarConsulta = true, TipoFiltro = ObdeBex.TmspConsCxCCartera.TmspFiltroConsulta.fltrcnsltTipoDeCliente, IdFiltro = 1
            };
            // MonedaId 1 with 30-day periods both ways, filtered to customer type 1 through
            // FiltrarConsulta, TipoFiltro and IdFiltro together.
            new ObdeBex.TmspPersConsCxCCartera().ObtenerDatos(lConsulta);
            DataRow lTotales = lConsulta.TblTotales.Rows[0];
            // Whole balance: 1,000.00 + 290.00 + 290.00 + 750.00 = 2,330.00, of which only the
            // 1,000.00 is overdue.
            Assert.Equal(2330.00m, Valor(lTotales, "SALDO_CXC"));
            Assert.Equal(1000.00m, Valor(lTotales, "SALDO_VENCIDO"));
            // Still to fall due: 290.00 + 290.00 + 750.00 = 1,330.00; the overdue share checked
            // next is 42.918..., rounded to two places as 42.92.
            Assert.Equal(1330.00m, Valor(lTotales, "SALDO_X_VENCER"));
            //1,000.00 x 100 / 2,330.00
            Assert.Equal(42.92m, Math.Round(Valor(lTotales, "PERC_SALDO_VENCIDO"), 2));
            // The first breakdown row mixes both customers: the 1,000.00 overdue by 15 days falls
            // in overdue period 1, the 290.00 due in 10 days plus the 750.00 due in 20 give
            // 1,040.00 in period 1 to fall due, and the 290.00 due in 40 days lands in period 2.
            DataRow lDesglose = lConsulta.TblDesglose.Rows[0];
            Assert.Equal(1000.00m, Valor(lDesglose, "SALDO_VENCIDO_PER1"));
            Assert.Equal(1040.00m, Valor(lDesglose, "SALDO_X_VENCER_PER1"));
            Assert.Equal(290.00m, Valor(lDesglose, "SALDO_X_VENCER_PER2"));
        }

        [Fact]
        public void Factura_ValidaSusDatosConLaRedaccionDeLaFactura()
        {
            LanraDor.TmspBoFactura lFactura = new LanraDor.TmspBoFactura("Empresa");
            // ThrowsAny accepts TmspException or any subclass; ValidarDatos stops at the first
            // missing field, here the customer, and RedactarError turns the exception into the
            // user-facing sentence.
            TmspException lError = Assert.ThrowsAny<TmspException>(() => lFactura.ValidarDatos());
            Assert.Equal("El cliente de la factura no ha sido indicado.", lFactura.RedactarError(lError));

            // Once customer 2 is loaded, validation moves on to the currency, so the customer is
            // checked before the currency and loading the customer does not fill the currency in.
            lFactura.Cliente.Id = 2;
            lFactura.Cliente.Recuperar();
            lError = Assert.ThrowsAny<TmspException>(() => lFactura.ValidarDatos());
            Assert.Equal("La moneda de la factura no ha sido indicada.", lFactura.RedactarError(lError));
        }

        [Fact]
        public void Factura_SeGuardaConSuFolioYSuCargo()
        {
            //Ferretería Norte: 10 bolsas de arroz a 25.00, sin impuestos
            LanraDor.TmspBoFactura lFactura = new LanraDor.TmspBoFactura("Empresa");
            lFactura.Cliente.Id = 3;
            lFactura.Cliente.Recuperar();
            // Series FA followed by a seven-digit number starting at 1 gives the folio FA0000001
            // asserted below, which expects no FA invoice to exist yet in the database.
            lFactura.Serie = "FA";
            lFactura.AlmacenId = 1;
            lFactura.Fecha = DateTime.Today;
            // The line item uses the same session name as the invoice; 10 units at 25.00 with no
            // discount and no taxes.
            LanraDor.TmspBoPartidaVe lPartida = new LanraDor.TmspBoPartidaVe("Empresa");
            lPartida.Articulo.Id = 1;
            lPartida.Unidades = 10;
            lPartida.PrecioUnitario = 25;
            lPartida.PctjeDscto = 0;
            lFactura.AddPartida(lPartida);
            LanraDor.TmspPersFactura lPersistor = new LanraDor.TmspPersFactura(lFactura);
            // Guardar stores the invoice and gives it an Id, which the two lookups then map to the
            // folio and back.
            lPersistor.Guardar();
            Assert.Equal("FA0000001", lPersistor.GetFolioDocto(lFactura.Id));
            Assert.Equal(lFactura.Id, lPersistor.RecuperarIdFactura("FA0000001"));

            //La factura generó su cargo en Cuentas por cobrar por 10 x 25.00
            TmspSesionBD lSesion = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            // Adds amount plus tax over the charge rows (TIPO_IMPTE 'C') of the receivable
            // document with that folio and customer: 10 x 25.00 + 0.00 = 250.00.
            lSesion.SetQuery("SELECT SUM(I.IMPORTE + I.IMPUESTO) FROM DOCTOS_CC D JOIN IMPORTES_DOCTOS_CC I ON I.DOCTO_CC_ID = D.DOCTO_CC_ID " +
                "WHERE D.FOLIO = 'FA0000001' AND D.CLIENTE_ID = 3 AND I.TIPO_IMPTE = 'C'");
            // Rows[0][0] is the SUM; if no row matched it would be DBNull and Convert.ToDecimal
            // would throw.
            Assert.Equal(250.00m, Convert.ToDecimal(lSesion.EjecutarQueryVista().Rows[0][0]));
        }

        [Fact]
        public void VentasPorPeriodo_TotalYPorLineaEnMonedaLocal()
        {
            //FV0000001 (hace 20 días): arroz 500.00 y aceite 380.00; FV0000002 (hace 10 días): refrescos
            //US$ 100.00 x 17.50 = 1,750.00
            LanraDor.TmspConsVentasPorPeriodo lConsulta = new LanraDor.TmspConsVentasPorPeriodo
            {
                TipoFiltroPeriodo = LanraDor.TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtOtro,
                FechaInicial = DateTime.Today.AddDays(-30), FechaFinal = DateTime.Today.AddDays(-1), DesglosarResultados = true
            };
            // prdrprtOtro makes the query use the explicit dates, 30 days ago through yesterday,
            // which takes in the invoices of 20 and 10 days ago and leaves out one dated today,
            // such as the invoice the saving test creates.
            new LanraDor.TmspPersConsVentasPorPeriodo().ObtenerDatos(lConsulta);
            // Local-currency total: 500.00 + 380.00 + 1,750.00 = 2,630.00, with the dollar invoice
            // already converted.
            Assert.Equal(2630.00m, Valor(lConsulta.TblTotales.Rows[0], "VENTA_CANTIDAD_ACTUAL"));
            System.Text.StringBuilder lLineas = new System.Text.StringBuilder();
            // Builds "name=amount;" per row in table order, so the expected string also fixes the
            // order by line name; ToString("0.00") follows the current culture, so the match needs
            // a period as decimal separator.
            foreach (DataRow lRenglon in lConsulta.TblDesglose.Rows)
                lLineas.Append(lRenglon["NOMBRE"] + "=" + Valor(lRenglon, "VENTA_CANTIDAD_ACTUAL").ToString("0.00") + ";");
            Assert.Equal("Aceites=380.00;Bebidas=1750.00;Granos=500.00;", lLineas.ToString());
        }

        [Fact]
        public void VentasMayores_ElClienteQueMasCompro()
        {
            LanraDor.TmspConsVentasMayores lConsulta = new LanraDor.TmspConsVentasMayores
            {
                TipoFiltroPeriodo = LanraDor.TmspConsVentasMayores.TmspPeriodoConsulta.prdcnsltOtro, NumMaximoElementos = 1,
                FechaInicial = DateTime.Today.AddDays(-30), FechaFinal = DateTime.Today.AddDays(-1),
                TipoDesglose = LanraDor.TmspConsVentasMayores.TmspDesgloseConsulta.dsglscnsltCliente
            };
            // NumMaximoElementos = 1 with the customer breakdown keeps only the biggest buyer,
            // while CANTIDAD_TOTAL and PERC still cover all 2,630.00 of sales.
            new LanraDor.TmspPersConsVentasMayores().ObtenerDatos(lConsulta);
            //Papelería Sur 1,750.00 de 2,630.00: 1,750 x 100 / 2,630 = 66.54 %
            Assert.Equal(1, lConsulta.TblDesglose.Rows.Count);
            Assert.Equal("Papelería Sur", lConsulta.TblDesglose.Rows[0]["NOMBRE"]);
            Assert.Equal(1750.00m, Valor(lConsulta.TblDesglose.Rows[0], "VENTA_CANTIDAD"));
            Assert.Equal(2630.00m, Valor(lConsulta.TblTotales.Rows[0], "CANTIDAD_TOTAL"));
            // 1,750 x 100 / 2,630 = 66.539..., rounded to 66.54.
            Assert.Equal(66.54m, Math.Round(Valor(lConsulta.TblTotales.Rows[0], "PERC"), 2));
        }

        [Fact]
        public void ArticuloYCliente_VentasDelPeriodoYValorDelInventario()
        {
            // Same window as the period queries; the 1 given to the constructor is the article Id.
            TmspArticuloVentas lVentasArroz = new TmspArticuloVentas(1) { FechaInicial = DateTime.Today.AddDays(-30), FechaFinal = DateTime.Today.AddDays(-1) };
            new TmspPersArticuloVentas(lVentasArroz).Recuperar();
            // Only the rice line of the first invoice, 500.00, falls in the window.
            Assert.Equal(500.00m, lVentasArroz.ImporteVentas);

            //Papelería Sur: US$ 100.00 x 17.50
            ObdeBex.TmspClienteVentas lVentasCliente = new ObdeBex.TmspClienteVentas(4) { FechaInicial = DateTime.Today.AddDays(-30), FechaFinal = DateTime.Today.AddDays(-1) };
            // The 4 given to the constructor is the customer Id; Recuperar on the persistor fills
            // ImporteVentas.
            new ObdeBex.TmspPersClienteVentas(lVentasCliente).Recuperar();
            Assert.Equal(1750.00m, lVentasCliente.ImporteVentas);

            //Arroz: (80 + 30) x 18.00
            TmspArticuloValorInv lValor = new TmspArticuloValorInv(1);
            new TmspPersArticuloValorInv(lValor).Recuperar();
            // No date is given here; 1,980.00 equals the Granos line of the first test.
            Assert.Equal(1980.00m, lValor.ValorInventario);
        }

        [Fact]
        public void PrecioConImpuestos_DelAceiteConIva()
        {
            // Only the Id is set, so GetPrecioConImpuestos must find article 2's 16 % from that Id
            // and the date; 38.00 x 0.16 = 6.08 is added.
            TmspBoArticulo lAceite = new TmspBoArticulo { Id = 2 };
            //38.00 + 16 % = 44.08
            Assert.Equal(44.08m, new LanraDor.TmspPrecioArticulo(lAceite).GetPrecioConImpuestos(38.00m, DateTime.Today));
        }

        [Fact]
        public void Anticipo_SeparaElIvaSiElClienteCausaImpuestos()
        {
            ObdeBex.TmspBoCliente lCliente = new ObdeBex.TmspBoCliente();
            lCliente.Id = 2;
            // Customer 2 is loaded before the advance is built, since whether the tax is separated
            // depends on the customer.
            lCliente.Recuperar();
            //1,160.00 / 1.16 = 1,000.00 y 160.00 de IVA
            ObdeBex.TmspAnticipo lAnticipo = new ObdeBex.TmspAnticipo(lCliente) { TotalAnticipo = 1160.00m };
            // Importe and Impuesto are read right after TotalAnticipo is set, so both follow from
            // that one value: 1,160.00 - 1,000.00 = 160.00.
            Assert.Equal(1000.00m, lAnticipo.Importe);
            Assert.Equal(160.00m, lAnticipo.Impuesto);
        }

        [Fact]
        public void Articulo_FactorDeVentaYRazonesDeSuspension()
        {
            //El refresco se vende por cajas de 24
            LanraDor.TmspBoPedido lPedido = new LanraDor.TmspBoPedido();
            decimal lFactor;
            string lNivel;
            // Article 3 with 30 units fails because 30 / 24 = 1.25 is not whole; the factor still
            // comes back in the out parameter, and lNivel is not checked.
            Assert.False(lPedido.ValidaFactorVenta(3, 30, out lFactor, out lNivel));
            Assert.Equal(24m, lFactor);
            // 48 = 2 x 24 passes.
            Assert.True(lPedido.ValidaFactorVenta(3, 48, out lFactor, out lNivel));

            TmspBoArticulo lGalletas = new TmspBoArticulo { Id = 4 };
            // Article 4 is loaded so its suspension data is present; the expected list puts the
            // general suspension sentence first and the stored reason text second.
            lGalletas.Recuperar();
            Assert.Equal(new[] { "Artículo suspendido de compras y ventas.", "Producto retirado" },
                new LanraDor.TmspRazonesSuspensionArticulo().RazonesSuspensionArticulo(lGalletas));
        }

        [Fact]
        public void BuscadorDeClientes_PorNombreYPorClave()
        {
            // A lowercase search string finds the capitalised name, so the name search ignores
            // case; exactly one customer matches.
            ObdeBex.TmspBuscadorClientes lBuscador = new ObdeBex.TmspBuscadorClientes { StringBusqueda = "farmacia" };
            lBuscador.EjecutarBusqueda();
            Assert.Equal(1, lBuscador.DtblBusqueda.Rows.Count);
            Assert.Equal("Farmacia del Centro", lBuscador.DtblBusqueda.Rows[0]["NOMBRE"]);

            // EsBusquedaXClave switches to searching by key; only the first row is checked.
            lBuscador = new ObdeBex.TmspBuscadorClientes { StringBusqueda = "C001", EsBusquedaXClave = true };
            lBuscador.EjecutarBusqueda();
            Assert.Equal("Abarrotes La Esperanza", lBuscador.DtblBusqueda.Rows[0]["NOMBRE"]);

            //Los dados de baja no aparecen
            lBuscador = new ObdeBex.TmspBuscadorClientes { StringBusqueda = "tienda" };
            lBuscador.EjecutarBusqueda();
            Assert.Equal(0, lBuscador.DtblBusqueda.Rows.Count);
        }

        [Fact]
        public void VentasPorPeriodo_DeUnArticuloYDeUnClientePorLinea()
        {
            LanraDor.TmspConsVentasPorPeriodo lArroz = new LanraDor.TmspConsVentasPorPeriodo
            {
                TipoFiltroPeriodo = LanraDor.TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtOtro, ArticuloId = 1,
                FechaInicial = DateTime.Today.AddDays(-30), FechaFinal = DateTime.Today.AddDays(-1),
                TipoConsulta = LanraDor.TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltArticulo
            };
            // Per-article strategy with ArticuloId 1 and no breakdown: only the total, 500.00.
            new LanraDor.TmspPersConsVentasPorPeriodo(new LanraDor.TmspStrtgyConsVentasPorPeriodoArticulo()).ObtenerDatos(lArroz);
            Assert.Equal(500.00m, Valor(lArroz.TblTotales.Rows[0], "VENTA_CANTIDAD_ACTUAL"));

            //La Esperanza: arroz (Granos) 500.00 y aceite (Aceites) 380.00
            LanraDor.TmspConsVentasPorPeriodo lCliente = new LanraDor.TmspConsVentasPorPeriodo
            {
                TipoFiltroPeriodo = LanraDor.TmspConsVentasPorPeriodo.TmspPeriodoReporte.prdrprtOtro, ClienteId = 1,
                FechaInicial = DateTime.Today.AddDays(-30), FechaFinal = DateTime.Today.AddDays(-1), DesglosarResultados = true,
                TipoConsulta = LanraDor.TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltCliente
            };
            // Per-customer strategy for customer 1 with the line breakdown: 500.00 + 380.00 =
            // 880.00.
            new LanraDor.TmspPersConsVentasPorPeriodo(new LanraDor.TmspStrtgyConsVentasPorPeriodoCliente()).ObtenerDatos(lCliente);
            Assert.Equal(880.00m, Valor(lCliente.TblTotales.Rows[0], "VENTA_CANTIDAD_ACTUAL"));
            System.Text.StringBuilder lLineas = new System.Text.StringBuilder();
            foreach (DataRow lRenglon in lCliente.TblDesglose.Rows)
                lLineas.Append(lRenglon["NOMBRE"] + "=" + Valor(lRenglon, "VENTA_CANTIDAD_ACTUAL").ToString("0.00") + ";");
            Assert.Equal("Aceites=380.00;Granos=500.00;", lLineas.ToString());
        }

        [Fact]
        public void ValorDeInventarioPorAnio_TodosAlUltimoCostoYUnArticuloEnUnidadesDeUnAlmacen()
        {
            //Con el año del mes pasado (en enero es el año anterior, que se consulta completo)
            DateTime lMesPasado = DateTime.Today.AddMonths(-1);
            // False only in January, when last month belongs to the previous year.
            bool lMismoAnio = lMesPasado.Year == DateTime.Today.Year;
            TmspConsInvValorAnio lTodos = new TmspConsInvValorAnio { Anio = lMesPasado.Year };
            // The yearly query gives one row per month, indexed Month - 1: in the current year it
            // stops at this month, for a past year it has all 12.
            new TmspPersConsInvValorAnio().ObtenerDatos(lTodos);
            //El mes pasado solo había arroz: 100 x 18.00; este mes todo el inventario
            Assert.Equal(1800.00m, Valor(lTodos.TblDesglose.Rows[lMesPasado.Month - 1], "VALOR_ACTUAL"));
            // In March, for example, last month is February, row 1 holds 1,800.00 and there are 3
            // rows; in January last month is December, row 11, and there are 12 rows.
            Assert.Equal(lMismoAnio ? DateTime.Today.Month : 12, lTodos.TblDesglose.Rows.Count);
            // VALOR_TOTAL_ACTUAL is the value at the last month shown, not a sum of months:
            // 5,480.00 now in the same year, or December's 1,800.00 for last year.
            Assert.Equal(lMismoAnio ? 5480.00m : 1800.00m, Valor(lTodos.TblTotales.Rows[0], "VALOR_TOTAL_ACTUAL"));

            TmspConsInvValorAnio lArroz = new TmspConsInvValorAnio
            {
                Anio = lMesPasado.Year, ArticuloId = 1, FiltrarConsulta = true, IdFiltro = 1,
                TipoFiltro = TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltAlmacen,
                TipoConsulta = TmspTiposComunesInventarios.TmspTipoConsultaInventarios.tpcnsltArticulo,
                TipoDatosConsulta = TmspTiposComunesInventarios.TmspTipoDatosConsulta.tpdtscnsltUnidades
            };
            // Article 1 in units, filtered to warehouse 1, with the per-article strategy on the
            // yearly query.
            new TmspPersConsInvValorAnio(new TmspStrtgyConsInvValorAnioArticulo()).ObtenerDatos(lArroz);
            //Centro: 100 el mes pasado, 80 después de las 20 salidas de este mes
            Assert.Equal(100m, Valor(lArroz.TblDesglose.Rows[lMesPasado.Month - 1], "VALOR_ACTUAL"));
            // In the same year the total is this month's 80 units; in January it is December's
            // 100.
            Assert.Equal(lMismoAnio ? 80m : 100m, Valor(lArroz.TblTotales.Rows[0], "VALOR_TOTAL_ACTUAL"));
        }

        [Fact]
        public void ComprasDeUnArticulo_DelPeriodoYSinArticulo()
        {
            //Arroz de este mes: 30 x 18.00 (las 100 bolsas del mes pasado quedan fuera)
            TmspArticuloCompras lCompras = new TmspArticuloCompras(1) { FechaInicial = DateTime.Today.AddDays(1 - DateTime.Today.Day) };
            new TmspPersArticuloCompras(lCompras).Recuperar();
            // Only this month's entry counts: 30 x 18.00 = 540.00.
            Assert.Equal(540.00m, lCompras.ImporteCompras);

            // The lambda covers both the constructor and Recuperar, so the exception may come from
            // either; an article object built without an Id is rejected.
            ApplicationException lError = Assert.Throws<ApplicationException>(() => new TmspPersArticuloCompras(new TmspArticuloCompras()).Recuperar());
            Assert.Contains("no tiene un ID de artículo", lError.Message);
        }

        [Fact]
        public void VentasPorAnio_DeUnTipoDeClienteDeUnArticuloYDeUnCliente()
        {
            //Con el año de cada factura (en enero caen en el año anterior, que se consulta completo)
            DateTime lFecha1 = DateTime.Today.AddDays(-20), lFecha2 = DateTime.Today.AddDays(-10);
            //Clientes del tipo 1: FV0000001 de La Esperanza, 880.00
            LanraDor.TmspConsVentasAnio lTipo = new LanraDor.TmspConsVentasAnio
            {
                Anio = lFecha1.Year, FiltrarConsulta = true, IdFiltro = 1,
                TipoFiltro = LanraDor.TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltTipoDeCliente
            };
            // Anio comes from the invoice's own date and the month row is that date's Month - 1;
            // the filter keeps customer type 1.
            new LanraDor.TmspPersConsVentasAnio().ObtenerDatos(lTipo);
            Assert.Equal(880.00m, Valor(lTipo.TblDesglose.Rows[lFecha1.Month - 1], "VENTA_CANTIDAD_ACTUAL"));
            // The year total equals that month's row, so the other months of the year add nothing.
            Assert.Equal(880.00m, Valor(lTipo.TblTotales.Rows[0], "VENTA_CANTIDAD_ACTUAL"));

            //Refrescos en unidades: 100 en FV0000002
            LanraDor.TmspConsVentasAnio lRefresco = new LanraDor.TmspConsVentasAnio
            {
                Anio = lFecha2.Year, ArticuloId = 3,
                TipoConsulta = LanraDor.TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltArticulo,
                TipoDatosConsulta = LanraDor.TmspTiposComunesVentas.TmspTipoDatosConsulta.tpdtscnsltUnidades
            };
            // Article 3 in units with the per-article strategy: 100 units in the month of the
            // second invoice.
            new LanraDor.TmspPersConsVentasAnio(new LanraDor.TmspStrtgyConsVentasAnioArticulo()).ObtenerDatos(lRefresco);
            Assert.Equal(100m, Valor(lRefresco.TblDesglose.Rows[lFecha2.Month - 1], "VENTA_CANTIDAD_ACTUAL"));

            //La Esperanza, solo la línea Aceites: 380.00
            LanraDor.TmspConsVentasAnio lCliente = new LanraDor.TmspConsVentasAnio
            {
                Anio = lFecha1.Year, ClienteId = 1, FiltrarConsulta = true, IdFiltro = 2,
                TipoFiltro = LanraDor.TmspConsVentasAnio.TmspFiltroConsulta.fltrcnsltLineaDeArticulos,
                TipoConsulta = LanraDor.TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltCliente
            };
            // Customer 1 with IdFiltro 2 on the article-line filter keeps only that line's 380.00,
            // in both the month row and the year total.
            new LanraDor.TmspPersConsVentasAnio(new LanraDor.TmspStrtgyConsVentasAnioCliente()).ObtenerDatos(lCliente);
            Assert.Equal(380.00m, Valor(lCliente.TblDesglose.Rows[lFecha1.Month - 1], "VENTA_CANTIDAD_ACTUAL"));
            Assert.Equal(380.00m, Valor(lCliente.TblTotales.Rows[0], "VENTA_CANTIDAD_ACTUAL"));
        }

        [Fact]
        public void RazonesSuspensionCliente_EnLaRedaccionDeVentas()
        {
            //La Esperanza debe 1,000.00 vencidos hace 15 días (más de 10) y la acción 'C' le vende solo de contado
            Assert.Equal(new[] { "Atraso mayor de 10 días (ventas sólo de contado)." }, RazonesVentas(1));
            //Ferretería Norte está suspendida de ventas
            Assert.Equal(new[] { "Cliente suspendido de ventas." }, RazonesVentas(3));
        }

        //Como el módulo de ventas: el cliente con las preferencias de ventas como políticas de crédito
        private static System.Collections.Generic.List<string> RazonesVentas(int AClienteId)
        {
            // Sales preferences are loaded first because they are handed to the customer as its
            // credit-policy strategy.
            LanraDor.TmspBoPreferenciasVe lPreferencias = new LanraDor.TmspBoPreferenciasVe();
            lPreferencias.Recuperar();
            ObdeBex.TmspBoCliente lCliente = new ObdeBex.TmspBoCliente { Id = AClienteId, StrategyPoliticasCredito = lPreferencias };
            lCliente.Recuperar();
            // Runs after Recuperar so the customer's charges and terms are present for the overdue
            // check; null is passed here.
            lCliente.CargarCargosyPlazos(null);
            // Returns the reasons as sentences, compared in order against the expected arrays.
            return new LanraDor.TmspRazonesSuspensionClienteVentas().RazonesSuspensionCliente(lCliente);
        }

        [Fact]
        public void Factura_LecturasDeLaFacturaYDeSuCfdi()
        {
            LanraDor.TmspBoFactura lFactura = new LanraDor.TmspBoFactura("Empresa");
            // The persistor wraps this invoice, and several lookups below write their results back
            // into it rather than returning them.
            LanraDor.TmspPersFactura lPersistor = new LanraDor.TmspPersFactura(lFactura);
            //FV0000001 de La Esperanza tiene su CFDI en el repositorio; FV0000002 de Papelería Sur no
            var lFacturas = lPersistor.RecuperarFacturasPorUsuario(1);
            // Only invoices with a CFDI in the repository come back: one, for 940.80.
            Assert.Single(lFacturas);
            Assert.Equal("FV0000001.xml", lFacturas[0].NombreArchivo);
            Assert.Equal(940.80m, lFacturas[0].Importe);
            // Id 4's invoice has no CFDI, so the list is empty.
            Assert.Empty(lPersistor.RecuperarFacturasPorUsuario(4));
            Assert.Equal("FV0000001.xml", lPersistor.RecuperarNombreXML("FV0000001"));
            // The XML stream is read to its end and must carry the total 940.80.
            Assert.Contains("Total=\"940.80\"", new System.IO.StreamReader(lPersistor.RecuperarXMLFactura("FV0000001")).ReadToEnd());
            // 9001 is FV0000001's Id, as asserted further down; its CFDI is certified, the one for
            // 9004 is not.
            Assert.True(lPersistor.CfdiCertificado(9001));
            Assert.False(lPersistor.CfdiCertificado(9004));
            Assert.Equal(1, lPersistor.RecuperarIdCliente(9001));

            //Arroz 20 x 25.00 y aceite 10 x 40.00 - 5 %: 900.00 - 20.00 = 880.00; IVA del aceite 380.00 x 16 % = 60.80
            var lTotales = lPersistor.RecuperarTotalesDocto(9001);
            // 20 x 25.00 + 10 x 40.00 = 500.00 + 400.00 = 900.00, and 5 % of 400.00 is the 20.00
            // discount.
            Assert.Equal(900.00m, lTotales["Subtotal"]);
            Assert.Equal(20.00m, lTotales["Descuento"]);
            Assert.Equal(880.00m, lTotales["Importe_Neto"]);
            Assert.Equal(60.80m, lTotales["Impuestos"]);
            // 880.00 + 60.80 = 940.80, the same total as in the XML.
            Assert.Equal(940.80m, lTotales["Total_A_Pagar"]);
            // Looking up by folio fills Id and ImporteNeto on the wrapped invoice.
            lPersistor.RecuperarImporteNetoFactura("FV0000001");
            Assert.Equal(9001, lFactura.Id);
            Assert.Equal(880.00m, lFactura.ImporteNeto);

            //Clave SAT 02: cheque
            lPersistor.RecuperarFormaCobro("02");
            // RecuperarFormaCobro also writes into the wrapped invoice, here payment form Id 2.
            Assert.Equal(2, lFactura.FormaCobroId);
            var lDelMes = new System.Collections.Generic.List<LanraDor.TmspBoFactura>();
            DateTime lFecha = DateTime.Today.AddDays(-20);
            // Fills the given list with that year and month's invoices; lFecha is midnight 20 days
            // back, so the stored date must match it exactly.
            lPersistor.RecuperarFoliosFacturas(lFecha.Year, lFecha.Month, lDelMes);
            Assert.Contains(lDelMes, f => f.FolioJustificado == "FV0000001" && f.Fecha == lFecha);
        }
    }
}
