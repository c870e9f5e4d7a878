/*
 * Drives the site end to end through Navegador, logged in as AGENTE1, and checks the customer list
 * with its filters, the customer card and the portfolio page against the rendered text. Each test
 * builds its own Navegador, so each has its own cookie container and session. Every assertion on
 * Texto matches a substring of the page with tags removed and whitespace collapsed, so expected
 * strings use single spaces between the visible pieces. Amounts and percentages are checked as the
 * page formats them, with currency sign and thousands separators.
 */
using Xunit;

namespace WelreRia.Tests
{
    /// <summary>
    /// Clientes a través del sitio: lista de clientes con sus filtros, ficha del cliente y cartera.
    /// Los importes se calcularon a mano de los datos de demostración (db/demo_empresa.sql).
    /// </summary>
    public class PruebasClientes
    {
        /// <summary>
        /// Names of fields inside the viewer user control; Navegador puts its content-placeholder
        /// prefix in front, so "usrctrlVisor$txtbxFiltroTexto" is posted as
        /// "ctl00$ContentPlaceHolder1$usrctrlVisor$txtbxFiltroTexto".
        /// </summary>
        private const string Visor = "usrctrlVisor$";

        /// <summary>
        /// Fresh navigator logged in; it ends on whatever page the login post leads to, which must
        /// contain the "Clientes" link the tests press next.
        /// </summary>
        private static Navegador Entrar()
        {
            Navegador lNav = new Navegador();
            lNav.IniciarSesion("AGENTE1", Navegador.Contrasena);
            return lNav;
        }

        /// <summary>
        /// Two postbacks in order: the first opens the filter panel, and the second posts the group
        /// code, the text and the Aceptar button along with the hidden fields of that new page. The
        /// group codes are passed as they stand, and an empty text filters by group alone.
        /// </summary>
        private static void Filtrar(Navegador ANav, string AGrupo, string ATexto)
        {
            ANav.PulsarControl("lnkbtnFiltrosAplicados");
            ANav.Enviar(Visor + "drpdwnlstFiltroPrincipal", AGrupo, Visor + "txtbxFiltroTexto", ATexto, Visor + "btnFiltro", "Aceptar");
        }

        [Fact]
        public void VisorClientes_FiltrosDelAgenteRutasPlanYTexto()
        {
            Navegador lNav = Entrar();
            lNav.Pulsar("Clientes");
            Assert.Equal("TmspPageVisorClientes.aspx", lNav.Pagina);
            //Del agente (vendedor 1), sin los dados de baja; el cliente nuevo siempre aparece
            Assert.Contains("Abarrotes La Esperanza", lNav.Texto);
            Assert.DoesNotContain("Ferretería Norte", lNav.Texto);
            Assert.DoesNotContain("Tienda dada de baja", lNav.Texto);
            // The count line is the only check of how many rows the viewer shows.
            Assert.Contains("4 clientes", lNav.Texto);

            Filtrar(lNav, "R", "");
            Assert.Contains("Ferretería Norte", lNav.Texto);
            Assert.DoesNotContain("Abarrotes La Esperanza", lNav.Texto);
            Assert.Contains("3 clientes", lNav.Texto);

            Filtrar(lNav, "P", "");
            Assert.Contains("Papelería Sur", lNav.Texto);
            Assert.Contains("2 clientes", lNav.Texto);

            // A text filter matches part of the name regardless of case here: "farm" finds
            // "Farmacia del Centro".
            Filtrar(lNav, "A", "farm");
            Assert.Contains("Farmacia del Centro", lNav.Texto);
            Assert.Contains("1 cliente", lNav.Texto);

            // A text with no match still leaves the viewer page in place and reports zero.
            Filtrar(lNav, "A", "zzz");
            Assert.Contains("0 clientes", lNav.Texto);
            Assert.Equal("TmspPageVisorClientes.aspx", lNav.Pagina);
        }

        [Fact]
        public void Cliente_MuestraDireccionPrincipalSaldoCreditoYSuspension()
        {
            Navegador lNav = Entrar();
            lNav.Pulsar("Clientes");
            lNav.Pulsar("Abarrotes La Esperanza");
            Assert.Equal("TmspPageCliente.aspx", lNav.Pagina);
            Assert.Contains("Lucía Garza", lNav.Texto);
            //La dirección principal, no la de la bodega
            Assert.Contains("Av. Hidalgo 120, Centro Monterrey, N.L., México CP: 64000", lNav.Texto);
            //Saldo: 1,160.00 - 160.00 + 580.00; crédito: 5,000.00 - 1,580.00
            Assert.Contains("Saldo actual $1,580.00", lNav.Texto);
            Assert.Contains("Crédito disponible $3,420.00", lNav.Texto);
            Assert.Contains("Atraso mayor de 10 días.", lNav.Texto);
            // The links are checked in the raw Html, because Texto drops the anchor tags and could
            // not tell a link from plain text.
            foreach (string lVinculo in new[] { "Nueva visita", "Cartera", "Visitas", "Pedidos", "Cobros" })
                Assert.Contains(">" + lVinculo + "</a>", lNav.Html);

            // Opening by URL skips the list and loads the card straight from the database for the
            // given Id.
            lNav.Abrir("TmspPageCliente.aspx?Id=3&LeerBd=true&Modo=browse");
            Assert.Contains("Cliente suspendido de ventas.", lNav.Texto);
            lNav.Abrir("TmspPageCliente.aspx?Id=2&LeerBd=true&Modo=browse");
            Assert.DoesNotContain("Razones de suspensión", lNav.Texto);
            Assert.Contains("Saldo actual $750.00", lNav.Texto);
        }

        [Fact]
        public void Cartera_AntiguedadPorPeriodoPlazosYCobrosPorDepositar()
        {
            Navegador lNav = Entrar();
            lNav.Abrir("TmspPageCliente.aspx?Id=1&LeerBd=true&Modo=browse");
            lNav.Pulsar("Cartera");
            Assert.Equal("TmspPageCartera.aspx", lNav.Pagina);
            Assert.Contains("Saldo actual $1,580.00", lNav.Texto);
            Assert.Contains("Por acreditar $200.00", lNav.Texto);
            Assert.Contains("Anticipos $250.00", lNav.Texto);
            Assert.Contains("Por depositar $50.00", lNav.Texto);
            //Vencido: 1,000.00 con 15 días de atraso (63.29 %); por vencer: dos plazos de 290.00 a 10 y 40 días
            Assert.Contains("Vencido $1,000.00 63.29%", lNav.Texto);
            Assert.Contains("1 a 30 días: $1,000.00 63.29%", lNav.Texto);
            Assert.Contains("1 a 30 días: $290.00 18.35% 31 a 60 días: $290.00 18.35%", lNav.Texto);
            Assert.Contains("DEP-77 50.00", lNav.Texto);

            //Un periodo fuera de rango se rechaza; uno de 10 días cambia los rangos y se guarda
            lNav.Enviar("txtbxPeriodoVencido", "0", "btnPeriodoVencido", "Cambiar");
            // Zero is outside the accepted 1 to 365 range, so the page shows the message and keeps
            // the earlier ranges.
            Assert.Contains("debe estar entre 1 y 365", lNav.Texto);
            lNav.Enviar("txtbxPeriodoVencido", "10", "btnPeriodoVencido", "Cambiar");
            // With 10-day ranges, the charge 15 days overdue moves from the first range to the
            // second one.
            Assert.Contains("1 a 10 días: $0.00 0.00% 11 a 20 días: $1,000.00 63.29%", lNav.Texto);
            // Reloading the page shows that the new period was stored and not just kept in the
            // postback.
            lNav.Abrir("TmspPageCartera.aspx?Id=1");
            Assert.Contains("11 a 20 días: $1,000.00", lNav.Texto);

            lNav.Pulsar("Plazos");
            // The two instalments of 290.00 add up to the 580.00 that is not yet due.
            Assert.Contains("2 plazos $580.00", lNav.Texto);

            //Farmacia del Centro no tiene nada vencido
            lNav.Abrir("TmspPageCartera.aspx?Id=2");
            Assert.Contains("Vencido $0.00", lNav.Texto);
            Assert.Contains("Por vencer $750.00 100.00%", lNav.Texto);
        }
    }
}
