using System;
using System.IO;
using System.Linq;
using Xunit;

namespace WelreRia.Tests
{
    /// <summary>
    /// Los controles que ninguna página del sitio usa (calendario, lista, spin box y correo con la página de
    /// correo TmspPageCorreo), hospedados en PaginaControles.aspx, que la prueba copia al sitio y borra al terminar.
    /// </summary>
    public class PruebasControles
    {
        /// <summary>
        /// Goes up four levels from the test output folder to the repository root. If the output
        /// path gets deeper or shallower, the "web" and "tests" folders will not be found.
        /// </summary>
        private static readonly string Raiz = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        [Fact]
        public void ControlesSinPagina_SeHospedanYHacenSuTrabajo()
        {
            string lWeb = Path.Combine(Raiz, "web");
            string lPagina = Path.Combine(lWeb, "PaginaControles.aspx");
            // Overwrite is on, so a page left behind by an interrupted run does not make the copy
            // throw.
            File.Copy(Path.Combine(Raiz, "tests", "PaginaControles.aspx"), lPagina, true);
            try
            {
                Navegador lNav = new Navegador();
                lNav.IniciarSesion("AGENTE1", Navegador.Contrasena);
                lNav.Abrir("PaginaControles.aspx");
                //El correo que propone quien abre la página y el valor inicial del spin box
                Assert.Contains("value=\"compras@papeleriasur.mx\"", lNav.Html);
                Assert.Contains("value=\"5\"", lNav.Html);

                //Spin box de 1 a 10
                lNav.Enviar("usrctrlSpinBox$txtbxSpinControl", "12", "btnValidar", "Validar");
                Assert.Contains("El valor debe debe ser menor al valor máximo definido.", lNav.Texto);

                //Lista de enteros: un texto no entra, un número sí
                lNav.Enviar("usrctrlLista$txtbxItem", "doce", "usrctrlLista$btnAdicionar", "Agregar");
                Assert.Contains("El campo piezas debe ser un número entero.", lNav.Texto);
                lNav.Enviar("usrctrlLista$txtbxItem", "12", "usrctrlLista$btnAdicionar", "Agregar");
                Assert.Contains("<option value=\"12\">12</option>", lNav.Html);

                //Calendario: se abre en la fecha escrita y deshabilita lo de detrás; el día elegido pasa a la fecha
                lNav.Enviar("usrctrlCalendario$txtbxFecha", "15/01/2027", "usrctrlCalendario$btnFecha", "...");
                Assert.Contains("Controles deshabilitados", lNav.Texto);
                // The calendar opened on January 2027 from the typed date, so choosing day 20
                // should write back 20/01/2027.
                lNav.Pulsar("20");
                Assert.Contains("value=\"20/01/2027\"", lNav.Html);
                Assert.Contains("Controles habilitados", lNav.Texto);

                //Correo: sin destinatario no se envía; con él queda en la carpeta de recogida y se regresa a la página anterior
                string[] lCorreo = { "usrctrlCorreo$txtbxNombreRemitente", "Agente Uno", "usrctrlCorreo$txtbxDireccionRemitente", "agente1@zennerex.mx",
                    "usrctrlCorreo$txtbxAsunto", "Prueba de controles", "usrctrlCorreo$txtbxCuerpo", "Controles hospedados.", "usrctrlCorreo$btnEnviar", "Enviar" };
                // The recipient is a single space rather than empty, so blank text must also count
                // as no recipient.
                lNav.Enviar(lCorreo.Concat(new[] { "usrctrlCorreo$txtbxPara", " " }).ToArray());
                Assert.Contains("La dirección del destinatario no ha sido indicada.", lNav.Texto);
                // The cutoff is one second early to allow for file time rounding. Mail files from
                // earlier runs stay excluded because they are older.
                DateTime lAntes = DateTime.Now.AddSeconds(-1);
                lNav.Enviar(lCorreo.Concat(new[] { "usrctrlCorreo$txtbxPara", "compras@papeleriasur.mx" }).ToArray());
                Assert.NotEqual("PaginaControles.aspx", lNav.Pagina);
                Assert.Contains(new DirectoryInfo(Path.Combine(lWeb, "Correo")).GetFiles("*.eml").Where(f => f.LastWriteTime >= lAntes),
                    f => File.ReadAllText(f.FullName).Contains("Subject: Prueba de controles"));
            }
            finally
            {
                // This runs in finally so the hosted page is removed even when an assertion fails.
                File.Delete(lPagina);
            }
        }
    }
}
