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
            Navegador lNav = new Navegador();
            lNav.IniciarSesion("AGENTE1", Navegador.Contrasena);
            lNav.Abrir("TmspPageCliente.aspx?Id=2&LeerBd=true&Modo=browse");
            lNav.Pulsar("Nueva visita");
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            Assert.Contains("Visita nueva", lNav.Texto);

            //Sin documentos ni razón de inefectiva no se guarda
            lNav.PulsarControl("lnkbtnGuardar", "txtbxObservaciones", "Sin pedido hoy");
            Assert.Contains("La visita debe tener pedidos, cobros o registrarse como inefectiva.", lNav.Texto);

            lNav.Cambiar("chkbxInefectiva", "chkbxInefectiva", "on");
            lNav.PulsarControl("lnkbtnGuardar", "chkbxInefectiva", "on", "drpdwnInefectiva", lNav.ValorOpcion("Sin presupuesto"),
                "txtbxObservaciones", "Cerrado por inventario");
            Assert.Equal("TmspPageCliente.aspx", lNav.Pagina);

            lNav.Pulsar("Inicio");
            lNav.Pulsar("Visitas");
            Assert.Contains("Farmacia del Centro", lNav.Texto);
            lNav.PulsarControl("lnkbtnFiltrosAplicados");
            lNav.Enviar("usrctrlVisor$drpdwnlstFiltroPrincipal", "F", "usrctrlVisor$Periodo", "rdbtnFiltroDias",
                "usrctrlVisor$txtbxDias", "1", "usrctrlVisor$btnFiltro", "Aceptar");
            Assert.Contains("0 visitas", lNav.Texto);
            lNav.PulsarControl("lnkbtnFiltrosAplicados");
            lNav.Enviar("usrctrlVisor$drpdwnlstFiltroPrincipal", "I", "usrctrlVisor$Periodo", "rdbtnFiltroDias",
                "usrctrlVisor$txtbxDias", "1", "usrctrlVisor$btnFiltro", "Aceptar");
            Assert.Contains("1 visita", lNav.Texto);

            lNav.Pulsar(System.Text.RegularExpressions.Regex.Match(lNav.Texto, @"\d\d/\w+/\d\d").Value);
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            Assert.Contains("Visita inefectiva", lNav.Texto);
            Assert.Contains("Observaciones Cerrado por inventario Razón Sin presupuesto", lNav.Texto);
        }
    }
}
