/*
 * Drives the site through visits begun with Navegador.EnNuevaVisita and checks each resulting page
 * by its text, page name or raw HTML. One test follows a suspended client: the order link is
 * absent, saving without documents or an ineffective reason is rejected, and the ineffective visit
 * is saved and later found through the visit list filters. The other test shows that ordering for
 * a new client requires the R.F.C. and carries the entered data into the order.
 */
using Xunit;

namespace WelreRia.Tests
{
    /// <summary>
    /// Visitas a través del sitio: captura de una visita inefectiva desde la ficha del cliente, sus
    /// validaciones y la lista de visitas.
    /// </summary>
    public class PruebasVisitas
    {
        [Fact]
        public void VisitaInefectiva_SeGuardaConSuRazonYApareceEnLaLista()
        {
            Navegador lNav = Navegador.EnNuevaVisita(1);
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            Assert.Contains("Visita nueva", lNav.Texto);

            //A un cliente suspendido no se le capturan pedidos
            Assert.Contains("Cliente suspendido", lNav.Texto);
            Assert.Contains("Razones de suspensión Atraso mayor de 10 días.", lNav.Texto);
            // The check runs on the raw HTML because the order link is judged by its href, not by
            // the visible text.
            Assert.DoesNotMatch(@"href=""[^""]*lnkbtnNuevoPedido", lNav.Html);

            //Sin documentos ni razón de inefectiva no se guarda
            lNav.PulsarControl("lnkbtnGuardar", "txtbxObservaciones", "Sin pedido hoy");
            Assert.Contains("La visita debe tener pedidos, cobros o registrarse como inefectiva.", lNav.Texto);

            // The checkbox change is posted on its own first, then sent again together with the
            // save, the reason and the observations.
            lNav.Cambiar("chkbxInefectiva", "chkbxInefectiva", "on");
            lNav.PulsarControl("lnkbtnGuardar", "chkbxInefectiva", "on", "drpdwnInefectiva", lNav.ValorOpcion("Sin presupuesto"),
                "txtbxObservaciones", "Cerrado por inventario");
            Assert.Equal("TmspPageCliente.aspx", lNav.Pagina);

            lNav.Pulsar("Inicio");
            lNav.Pulsar("Visitas");
            Assert.Contains("Abarrotes La Esperanza", lNav.Texto);
            lNav.PulsarControl("lnkbtnFiltrosAplicados");
            lNav.Enviar("usrctrlVisor$drpdwnlstFiltroPrincipal", "F", "usrctrlVisor$Periodo", "rdbtnFiltroDias",
                "usrctrlVisor$txtbxDias", "1", "usrctrlVisor$btnFiltro", "Aceptar");
            // With principal filter "F" over the last 1 day the visit is absent; with "I" it
            // appears with a count of 1 visit.
            Assert.DoesNotContain("Abarrotes La Esperanza", lNav.Texto);
            lNav.PulsarControl("lnkbtnFiltrosAplicados");
            lNav.Enviar("usrctrlVisor$drpdwnlstFiltroPrincipal", "I", "usrctrlVisor$Periodo", "rdbtnFiltroDias",
                "usrctrlVisor$txtbxDias", "1", "usrctrlVisor$btnFiltro", "Aceptar");
            Assert.Contains("Abarrotes La Esperanza 1 visita", lNav.Texto);

            // Opens the visit through the first dd/month/yy date link found in the list text.
            lNav.Pulsar(System.Text.RegularExpressions.Regex.Match(lNav.Texto, @"\d\d/\w+/\d\d").Value);
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            Assert.Contains("Visita inefectiva", lNav.Texto);
            Assert.Contains("Observaciones Cerrado por inventario Razón Sin presupuesto", lNav.Texto);
        }

        [Fact]
        public void VisitaAClienteNuevo_PideSusDatosYLosPasaAlPedido()
        {
            Navegador lNav = Navegador.EnNuevaVisita(5);
            Assert.Contains("Datos del cliente nuevo", lNav.Texto);
            // Alternating field names and values; the last value, the R.F.C., starts empty so the
            // first attempt fails.
            string[] lDatos = { "txtbxNombreCteNvo", "Tortillería Lupita", "txtbxContacto", "Lupita Rdz", "txtbxTelefono", "81 5555 1234",
                "txtbxEmail", "lupita@correo.mx", "txtbxCalle", "Hidalgo 3", "txtbxReferencia", "Frente a la plaza",
                "txtbxCiudad", "Monterrey", "txtbxCP", "64000", "txtbxRfcCurp", "" };

            lNav.PulsarControl("lnkbtnNuevoPedido", lDatos);
            Assert.Contains("El R.F.C. del cliente nuevo no ha sido indicado.", lNav.Texto);

            // Only the last element, the R.F.C., is replaced, so every other field is resent
            // unchanged.
            lDatos[lDatos.Length - 1] = "LUPA800101AB1";
            lNav.PulsarControl("lnkbtnNuevoPedido", lDatos);
            Assert.Equal("TmspPagePedido.aspx", lNav.Pagina);
            Assert.Contains("Cliente nuevo Contacto Tortillería Lupita", lNav.Texto);
        }
    }
}
