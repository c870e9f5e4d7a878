/*
 * Drives the site's entry pages through the Navegador helper and checks which page each step lands
 * on and which messages it shows. Each test creates its own Navegador, so session and current page
 * start fresh. Outcomes rest on the seeded users: AGENTE1 goes straight to the menu, AGENTE2 must
 * pick company and branch, NUEVO must change its password, and VENDEDOR lacks the needed
 * privilege. Pagina gives the current page name and Texto the visible text.
 */
using Xunit;

namespace WelreRia.Tests
{
    /// <summary>
    /// El inicio del programa a través del sitio: login, contraseña nueva, empresa, sucursal,
    /// acerca de y página de error.
    /// </summary>
    public class PruebasEntrada
    {
        [Fact]
        public void Login_CamposVacios_MuestraElMensajeDeCadaCampo()
        {
            Navegador lNav = new Navegador();
            // An empty user name is rejected with that field's message whatever the password.
            lNav.IniciarSesion("", "algo");
            Assert.Contains("El usuario no ha sido indicado.", lNav.Texto);

            // The same browser tries again with an empty password; both failures leave it on the
            // login page.
            lNav.IniciarSesion("AGENTE1", "");
            Assert.Contains("La contraseña no ha sido indicada.", lNav.Texto);
            Assert.Equal("TmspPageLogin.aspx", lNav.Pagina);
        }

        [Fact]
        public void Login_ContrasenaIncorrecta_MuestraErrorYNoEntra()
        {
            Navegador lNav = new Navegador();
            lNav.IniciarSesion("AGENTE1", "equivocada");
            Assert.Contains("El usuario o la contraseña no son correctos.", lNav.Texto);

            // A protected page opened after the failed login redirects back to the login, so no
            // session was started.
            lNav.Abrir("TmspPageAcercaDe.aspx");
            Assert.Equal("TmspPageLogin.aspx", lNav.Pagina);
        }

        [Fact]
        public void Login_AgenteConSucursalAsignada_EntraSinElegirEmpresaNiSucursal()
        {
            Navegador lNav = new Navegador();
            // The lowercase name is accepted, and the menu shows AGENTE1 and company Demo with no
            // company or branch page in between.
            lNav.IniciarSesion("agente1", Navegador.Contrasena);
            Assert.Equal("TmspPageMenuPrincipal.aspx", lNav.Pagina);
            Assert.Contains("Empresa: Demo", lNav.Texto);
            Assert.Contains("AGENTE1", lNav.Texto);
        }

        [Fact]
        public void MenuPrincipal_AcercaDeRegresaYSalirCierraLaSesion()
        {
            Navegador lNav = new Navegador();
            lNav.IniciarSesion("AGENTE1", Navegador.Contrasena);
            lNav.Pulsar("Acerca de");
            Assert.Equal("TmspPageAcercaDe.aspx", lNav.Pagina);
            lNav.Pulsar("Regresar");
            Assert.Equal("TmspPageMenuPrincipal.aspx", lNav.Pagina);

            lNav.Pulsar("Salir");
            Assert.Equal("TmspPageLogin.aspx", lNav.Pagina);
            // Reopening the menu right after Salir redirects to the login, so the session is gone.
            lNav.Abrir("TmspPageMenuPrincipal.aspx");
            Assert.Equal("TmspPageLogin.aspx", lNav.Pagina);
        }

        [Fact]
        public void Login_UsuarioSinPrivilegioB60_RegresaAlLoginConElMotivo()
        {
            Navegador lNav = new Navegador();
            // The password is right, yet the browser stays on the login page with the reason
            // shown.
            lNav.IniciarSesion("VENDEDOR", Navegador.Contrasena);
            Assert.Equal("TmspPageLogin.aspx", lNav.Pagina);
            Assert.Contains("no está habilitado para el manejo de Zennerex en ruta", lNav.Texto);
        }

        [Fact]
        public void ReiniciarContrasena_ValidaLaConfirmacionYGuardaLaNueva()
        {
            Navegador lNav = new Navegador();
            // Once this test stores Nueva2026, the initial password no longer works for NUEVO, so
            // the test passes only once per fresh database.
            lNav.IniciarSesion("NUEVO", Navegador.Contrasena);
            Assert.Equal("TmspPageReiniciarContrasena.aspx", lNav.Pagina);

            lNav.Enviar("usrctrlReiniciarContrasena$txtbxContrasena", "Nueva2026",
                "usrctrlReiniciarContrasena$txtbxConfirmacionContrasena", "Distinta",
                "usrctrlReiniciarContrasena$btnAceptarCambioContrasena", "Aceptar");
            Assert.Contains("La contraseña y su confirmación no son iguales.", lNav.Texto);

            lNav.Enviar("usrctrlReiniciarContrasena$txtbxContrasena", "Nueva2026",
                "usrctrlReiniciarContrasena$txtbxConfirmacionContrasena", "Nueva2026",
                "usrctrlReiniciarContrasena$btnAceptarCambioContrasena", "Aceptar");
            Assert.Equal("TmspPageMenuPrincipal.aspx", lNav.Pagina);

            //La contraseña anterior ya no sirve y la nueva no vuelve a pedir cambio
            Navegador lOtro = new Navegador();
            // A second, independent browser checks what was stored.
            lOtro.IniciarSesion("NUEVO", Navegador.Contrasena);
            Assert.Contains("El usuario o la contraseña no son correctos.", lOtro.Texto);
            lOtro.IniciarSesion("NUEVO", "Nueva2026");
            Assert.Equal("TmspPageMenuPrincipal.aspx", lOtro.Pagina);
        }

        [Fact]
        public void SeleccionarEmpresaYSucursal_ElAgenteEligeDeLasListas()
        {
            Navegador lNav = new Navegador();
            // AGENTE2 has no fixed branch, so the company list comes first and includes one named
            // Vacia.
            lNav.IniciarSesion("AGENTE2", Navegador.Contrasena);
            Assert.Equal("TmspPageSeleccionarEmpresa.aspx", lNav.Pagina);
            Assert.Contains("Vacia", lNav.Texto);

            // ValorOpcion finds an option's value by its visible text, so the test does not depend
            // on company or branch Ids.
            lNav.Enviar("usrctrlSeleccionarEmpresa$lstbxEmpresa", lNav.ValorOpcion("Demo"),
                "usrctrlSeleccionarEmpresa$btnAceptarEmpresa", "Aceptar");
            Assert.Equal("TmspPageSeleccionarSucursal.aspx", lNav.Pagina);
            Assert.Contains("Centro", lNav.Texto);

            lNav.Enviar("usrctrlSeleccionarSucursal$lstbxSucursal", lNav.ValorOpcion("Norte"),
                "usrctrlSeleccionarSucursal$btnAceptarSucursal", "Aceptar");
            Assert.Equal("TmspPageMenuPrincipal.aspx", lNav.Pagina);
            Assert.Contains("Empresa: Demo", lNav.Texto);
        }

        [Fact]
        public void SeleccionarEmpresa_EmpresaSinSucursalesDelUsuario_RegresaAlLoginConError()
        {
            Navegador lNav = new Navegador();
            lNav.IniciarSesion("AGENTE2", Navegador.Contrasena);
            // Choosing Vacia, where this user has no branch, ends back at the login with the
            // reason.
            lNav.Enviar("usrctrlSeleccionarEmpresa$lstbxEmpresa", lNav.ValorOpcion("Vacia"),
                "usrctrlSeleccionarEmpresa$btnAceptarEmpresa", "Aceptar");
            Assert.Equal("TmspPageLogin.aspx", lNav.Pagina);
            Assert.Contains("no está autorizado para operar en alguna sucursal", lNav.Texto);
        }

        [Fact]
        public void AcercaDe_MuestraLaVersionYLaLicenciaRechazada()
        {
            Navegador lNav = new Navegador();
            lNav.IniciarSesion("AGENTE1", Navegador.Contrasena);
            lNav.Abrir("TmspPageAcercaDe.aspx");
            Assert.Contains("7.17.8", lNav.Texto);
            //El servidor de licencias no otorga ninguna: 0 licencias, sin serie, instalación física
            Assert.Matches(@"Licencias\s+0 \(\)", lNav.Texto);
            // \s+ accepts any whitespace between each label and its value.
            Assert.Matches(@"Tipo de instalación\s+Físico", lNav.Texto);
        }

        [Fact]
        public void PaginaDeError_ErrorNoManejadoSeRegistraYErrorHttp()
        {
            //Sin pasar por el login la página de empresa no tiene controlador: el error se registra
            Navegador lNav = new Navegador();
            // Opened with no login, the company page fails and lands on the error page, which
            // reports that the error was logged.
            lNav.Abrir("TmspPageSeleccionarEmpresa.aspx");
            Assert.Equal("TmspPageError.aspx", lNav.Pagina);
            Assert.Contains("Zennerex en ruta", lNav.Texto);
            Assert.Contains("URL que generó el error", lNav.Texto);
            Assert.Contains("Este error ha sido registrado en", lNav.Texto);

            lNav.IniciarSesion("AGENTE1", Navegador.Contrasena);
            // After logging in, a page that does not exist shows the HTTP 404 message on the same
            // error page.
            lNav.Abrir("NoExiste.aspx");
            Assert.Equal("TmspPageError.aspx", lNav.Pagina);
            Assert.Contains("Código de error HTTP: 404", lNav.Texto);
            Assert.Contains("No se encontró la página.", lNav.Texto);
        }
    }
}
