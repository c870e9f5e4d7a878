using System.Text.RegularExpressions;
using Xunit;

namespace WelreRia.Tests
{
    /// <summary>
    /// Pedidos a través del sitio: captura de un pedido dentro de una visita, con precio de la lista del
    /// cliente, descuento por volumen e impuestos; guardado de la visita, envío por correo y consulta.
    /// </summary>
    public class PruebasPedidos
    {
        /// <summary>
        /// Adds one line to the open order: opens the search, finds the article by name, saves the
        /// quantity and returns to the order page, where the totals are shown.
        /// </summary>
        private static void CapturarPartida(Navegador ANav, string AArticulo, string ACantidad)
        {
            ANav.PulsarControl("lnkbtnAnadirPartida");
            ANav.Enviar("usrctrlBuscador$txtbxDescripcion", AArticulo, "usrctrlBuscador$rdbtnBusqueda", "NOMBRE",
                "usrctrlBuscador$btnBuscar", "Buscar");
            ANav.Enviar("txtbxCantidad", ACantidad, "btnGuardar", "Aceptar");
            ANav.Pulsar("Regresar");
        }

        [Fact]
        public void PedidoEnVisita_SeGuardaEnviaYConsulta()
        {
            Navegador lNav = Navegador.EnNuevaVisita(2);
            lNav.PulsarControl("lnkbtnNuevoPedido");
            Assert.Contains("Pedido nuevo", lNav.Texto);

            //Farmacia del Centro compra con la lista Mayoreo (38.00); 12 botellas alcanzan el 5% por volumen
            CapturarPartida(lNav, "aceite", "12");
            //12 x 38.00 = 456.00; 5% = 22.80; neto 433.20; IVA 16% = 69.31; total 502.51
            Assert.Contains("Subtotal 456.00 Descuento 22.80 $433.20 Impuestos 69.31 Total $502.51", lNav.Texto);
            Assert.Contains("Aceite 1 L 12 38.00 5% 433.20", lNav.Texto);

            lNav.PulsarControl("lnkbtnGuardar");
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            // The folio is taken together with this order's total, so it belongs to this order; if
            // nothing matches it comes out empty, and the next assert fails.
            string lFolio = Regex.Match(lNav.Texto, @"Pedido (CE\d+) \$502\.51").Groups[1].Value;
            Assert.NotEqual(string.Empty, lFolio);
            // The first save stored the order and returned to the visit; this second save stores
            // the visit and goes on to the client page.
            lNav.PulsarControl("lnkbtnGuardar");
            Assert.Equal("TmspPageCliente.aspx", lNav.Pagina);

            //El pedido se envió al correo del cliente al guardar la visita
            lNav.Pulsar("Pedidos");
            lNav.PulsarControl("lnkbtnFiltrosAplicados");
            // The "P" filter over the last 1 day should leave only this client's single order from
            // today.
            lNav.Enviar("usrctrlVisor$drpdwnlstFiltroPrincipal", "P", "usrctrlVisor$Periodo", "rdbtnFiltroDias",
                "usrctrlVisor$txtbxDias", "1", "usrctrlVisor$btnFiltro", "Aceptar");
            Assert.Contains("Farmacia del Centro 1 pedido", lNav.Texto);
            // Opens the first date link on the list, which is this order.
            lNav.Pulsar(Regex.Match(lNav.Texto, @"\d\d/\w+/\d\d").Value);
            Assert.Contains("Pedido pendiente", lNav.Texto);
            Assert.Contains("Folio " + lFolio, lNav.Texto);
            Assert.Contains("Total $502.51", lNav.Texto);
            Assert.Matches(@"Enviado por correo el \S+ \S+ a farmacia@centro\.mx", lNav.Texto);
        }

        [Fact]
        public void PedidoEnDolares_ConvierteElPrecioConElTipoDeCambio()
        {
            Navegador lNav = Navegador.EnNuevaVisita(4);
            lNav.PulsarControl("lnkbtnNuevoPedido");

            //Papelería Sur compra en dólares con la lista (40.00 pesos) al tipo de cambio 17.50
            CapturarPartida(lNav, "aceite", "12");
            //12 x 40 / 17.50 = 27.43; 5% = 1.37; neto 26.06; IVA 16% = 4.17; total 30.23
            Assert.Contains("Subtotal 27.43 Descuento 1.37 $26.06 Impuestos 4.17 Total $30.23 US$", lNav.Texto);
        }

        [Fact]
        public void PedidoConPrecioDeOtraLista_SeModificaSeCancelaYSaleDeLaVisita()
        {
            Navegador lNav = Navegador.EnNuevaVisita(2);
            lNav.PulsarControl("lnkbtnNuevoPedido");
            lNav.PulsarControl("lnkbtnAnadirPartida");
            lNav.Enviar("usrctrlBuscador$txtbxDescripcion", "arroz", "usrctrlBuscador$rdbtnBusqueda", "NOMBRE",
                "usrctrlBuscador$btnBuscar", "Buscar");
            // An empty quantity is rejected before a price is chosen.
            lNav.Enviar("txtbxCantidad", "", "btnGuardar", "Aceptar");
            Assert.Contains("El campo Unidades no ha sido indicado.", lNav.Texto);
            //Se elige el precio de la primera lista (Lista, 25.00) en lugar del de Mayoreo
            lNav.Pulsar("Sel", "txtbxCantidad", "3");
            lNav.Enviar("txtbxCantidad", "3", "btnGuardar", "Aceptar");
            lNav.Pulsar("Regresar");
            // 3 units gets no volume discount: 3 x 25.00 = 75.00.
            Assert.Contains("Arroz 1 kg 3 25.00 0% 75.00", lNav.Texto);
            lNav.PulsarControl("lnkbtnGuardar");
            Assert.Matches(@"Documentos Pedido CE\d+ \$75\.00", lNav.Texto);

            lNav.Pulsar("Pedido");
            Assert.Contains("Pedido pendiente", lNav.Texto);
            //Un pedido recién guardado que se modifica no es un duplicado de sí mismo
            lNav.PulsarControl("lnkbtnModificar");
            // The purchase order number is posted together with the save of the modified order.
            lNav.PulsarControl("lnkbtnGuardar", "txtbxOrdenCompra", "OC-77");
            lNav.Pulsar("Pedido");
            Assert.Contains("Orden de compra OC-77", lNav.Texto);
            // Cancelling the only document leaves the visit with no Documentos section.
            lNav.Pulsar("Cancelar documento");
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            Assert.DoesNotContain("Documentos", lNav.Texto);
        }

        [Fact]
        public void ReemplazarImpuesto_RecalculaLosImpuestosDelPedido()
        {
            Navegador lNav = Navegador.EnNuevaVisita(2);
            lNav.PulsarControl("lnkbtnNuevoPedido");
            CapturarPartida(lNav, "aceite", "10");
            // 10 x 38.00 = 380.00; 5% off = 361.00; IVA 16% = 57.76.
            Assert.Contains("$361.00 Impuestos 57.76", lNav.Texto);

            //IVA 16% por IVA 8% frontera: 361.00 x 8% = 28.88
            lNav.PulsarControl("lnkbtnReemplazarImp");
            // The dropdowns post option values, not labels, so ValorOpcion looks each value up by
            // its text.
            lNav.Enviar("drpdnImpSustituido", lNav.ValorOpcion("IVA 16%"), "drpdnImpSustituto", lNav.ValorOpcion("IVA 8% frontera"),
                "btnAceptar", "Aceptar");
            // 361.00 + 28.88 = 389.88; the net amount does not change.
            Assert.Contains("$361.00 Impuestos 28.88 Total $389.88", lNav.Texto);
        }

        [Fact]
        public void Partida_BuscaPorClaveMuestraExistenciasPorAlmacenYValidaUnidades()
        {
            Navegador lNav = Navegador.EnNuevaVisita(2);
            lNav.PulsarControl("lnkbtnNuevoPedido");
            lNav.PulsarControl("lnkbtnAnadirPartida");
            // Before any search, the no-match message must not appear.
            Assert.DoesNotContain("No hay coincidencias con la búsqueda.", lNav.Texto);
            lNav.Enviar("usrctrlBuscador$txtbxDescripcion", "ZZZ9", "usrctrlBuscador$rdbtnBusqueda", "CLAVE",
                "usrctrlBuscador$btnBuscar", "Buscar");
            Assert.Contains("No hay coincidencias con la búsqueda.", lNav.Texto);

            lNav.Enviar("usrctrlBuscador$txtbxDescripcion", "ARR1", "usrctrlBuscador$rdbtnBusqueda", "CLAVE",
                "usrctrlBuscador$btnBuscar", "Buscar");
            //Arroz: 80 en el almacén del agente (Centro) y 30 en Norte
            Assert.Contains("Arroz 1 kg", lNav.Texto);
            // Only Norte's 30 is fixed; Centro's available amount is left open as \d+.
            Assert.Matches(@"Almacén Centro Disponible: \d+ Bolsa Almacén Existencia Almacén Norte 30 1 almacén", lNav.Texto);

            // Zero is outside the allowed range for Unidades.
            lNav.Enviar("txtbxCantidad", "0", "btnGuardar", "Aceptar");
            Assert.Contains("El campo Unidades debe estar entre", lNav.Texto);
        }
    }
}
