/*
 * Drives the payment screens of the web application end to end through a Navegador, which clicks
 * controls, posts form fields and exposes the rendered page as HTML and as plain text. Each test
 * starts a visit, creates a payment, applies it to charges either oldest first or one charge at a
 * time, and saves it. The tests then check balances on the visit page and in the payment detail.
 * The later tests cancel their payments at the end, so the customer's balance goes back to 750.00.
 * The concurrency test opens two sessions on the same customer, plus a third session that only
 * reads the stored balance.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace WelreRia.Tests
{
    /// <summary>
    /// Cobros a través del sitio, dentro de una visita a Papelería Sur (cliente en dólares): cargos
    /// VT105 de US$ 100.00 vencido y VT104 de US$ 200.00 con 2 % de descuento por pronto pago vigente
    /// (db/demo_empresa.sql). Los importes se calcularon a mano.
    /// </summary>
    public class PruebasCobros
    {
        private static Navegador NuevoCobro()
        {
            // Starts a visit with argument 4, the dollar customer described above, and opens the
            // new-payment form; the assert stops the test early if the form did not appear.
            Navegador lNav = Navegador.EnNuevaVisita(4);
            lNav.PulsarControl("lnkbtnNuevoCobro");
            Assert.Contains("Cobro nuevo", lNav.Texto);
            return lNav;
        }

        //Importes a acreditar de cada cargo, en el orden de la lista
        private static List<string> Acreditados(Navegador ANav)
        {
            List<string> lImportes = new List<string>();
            // Matches only inputs with size="9" whose name ends in txtbxAcreditar, and it expects
            // value to come before size and name; if the attribute order changes, the list comes
            // back empty.
            foreach (Match lCampo in Regex.Matches(ANav.Html, "value=\"([^\"]*)\" size=\"9\" name=\"[^\"]*txtbxAcreditar\""))
                lImportes.Add(lCampo.Groups[1].Value);
            return lImportes;
        }

        private static string Valor(Navegador ANav, string ANombre)
        {
            // The name is inserted into the pattern unescaped, after a literal "$"; a failed match
            // gives an empty string, since Groups[1] of a failed match is empty.
            return Regex.Match(ANav.Html, "value=\"([^\"]*)\"[^>]*name=\"[^\"]*\\$" + ANombre + "\"").Groups[1].Value;
        }

        [Fact]
        public void Cobro_LiquidaPorAntiguedadSeGuardaYBajaElSaldo()
        {
            Navegador lNav = NuevoCobro();
            string[] lBanco = { "txtbxReferencia", "TR-1", "txtbxCuentaOrigen", "1234567890" };
            lNav.PulsarControl("lnkbtnGuardar", "txtbxImporte", "0", "txtbxReferencia", "TR-1", "txtbxCuentaOrigen", "1234567890");
            // Saving with amount 0 and no application chosen must be refused with the
            // not-indicated message.
            Assert.Contains("La aplicación del cobro no ha sido indicada.", lNav.Texto);

            //US$ 250.00: VT105 se liquida (100.00); al VT104 le quedan 150.00, que con el 2 % liquidan
            //150.00 / 0.98 = 153.06 (descuento 3.06)
            lNav.PulsarControl("lnkbtnLiqXAntiguedad", "txtbxImporte", "250", "txtbxReferencia", "TR-1", "txtbxCuentaOrigen", "1234567890");
            // The credited amounts follow the charge list, so VT105 comes before VT104.
            Assert.Equal(new List<string> { "100.00", "150.00" }, Acreditados(lNav));
            Assert.Contains("Descuento 3.06", lNav.Texto);

            lNav.PulsarControl("lnkbtnGuardar", "txtbxImporte", "250", "txtbxReferencia", "TR-1", "txtbxCuentaOrigen", "1234567890");
            // A successful save returns to the visit page.
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            Assert.Matches(@"Cobro (CC\d+) \$250\.00 US\$", lNav.Texto);
            //Saldo: 300.00 - 250.00 - 3.06
            Assert.Contains("Saldo actual $46.94 US$", lNav.Texto);
            // Saving the visit itself must leave the balance at 46.94, so the payment is not
            // applied twice.
            lNav.PulsarControl("lnkbtnGuardar");
            Assert.Contains("Saldo actual $46.94 US$", lNav.Texto);

            lNav.Pulsar("Cobros");
            Assert.Contains("Papelería Sur 1 cobro", lNav.Texto);
            // Clicks the first dd/month/yy date in the list; the lookahead stops the last two
            // digits from being followed by a third digit.
            lNav.Pulsar(Regex.Match(lNav.Texto, @"\d\d/[^/\s]+/\d\d(?!\d)").Value);
            Assert.Contains("Cobro aplicado", lNav.Texto);
            Assert.Contains("Importe $250.00 US$ Descuento 3.06 Referencia TR-1", lNav.Texto);
            // Each row reads charge, date, remaining balance, credited amount: VT105 ends at 0.00
            // after 100.00, and VT104 keeps 46.94 after 150.00, with nothing left unapplied.
            Assert.Matches(@"Venta VT105 \S+ 0\.00 100\.00 Venta VT104", lNav.Texto);
            Assert.Matches(@"Venta VT104 \S+ 46\.94 150\.00 Por acreditar 0\.00", lNav.Texto);
            Assert.Matches(@"Enviado por correo el \S+ \S+ a compras@papeleriasur\.mx", lNav.Texto);
        }

        [Fact]
        public void Cobro_LiquidaUnCargoConfirmaElRestoYSeCancelaEnLaVisita()
        {
            Navegador lNav = Navegador.EnNuevaVisita(2);
            lNav.PulsarControl("lnkbtnNuevoCobro");

            //Farmacia del Centro: VT103 de 750.00; un cobro de 1,000.00 lo liquida y deja 250.00
            lNav.PulsarControl("lnkbtnLiqCargo", "txtbxImporte", "1000");
            // The single charge takes only its 750.00 of the 1,000.00.
            Assert.Equal(new List<string> { "750.00" }, Acreditados(lNav));
            // Resets every credited amount to 0.00, and the next click reapplies the charge.
            lNav.PulsarControl("lnkbtnIniCargos", "txtbxImporte", "1000");
            Assert.Equal(new List<string> { "0.00" }, Acreditados(lNav));
            lNav.PulsarControl("lnkbtnLiqCargo", "txtbxImporte", "1000");

            lNav.PulsarControl("lnkbtnGuardar", "txtbxImporte", "1000");
            Assert.Contains("El cobro tiene 250.00 $ por acreditar. ¿Desea guardar el cobro?", lNav.Texto);
            // The leftover 250.00 makes save ask for confirmation first; the confirm button
            // completes the save.
            lNav.PulsarControl("lnkbtnConfGuardar");
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            Assert.Contains("Saldo actual $0.00", lNav.Texto);

            lNav.Pulsar("Cobro");
            Assert.Contains("Cobro aplicado", lNav.Texto);
            lNav.Pulsar("Cancelar documento");
            Assert.Equal("TmspPageVisita.aspx", lNav.Pagina);
            // Once its only payment is cancelled, the visit shows no document section and the
            // 750.00 balance returns.
            Assert.DoesNotContain("Documentos", lNav.Texto);
            Assert.Contains("Saldo actual $750.00", lNav.Texto);
        }

        [Fact]
        public void Cobro_ModificadoQueElApiRechaza_ConservaElOriginal()
        {
            //Farmacia del Centro: un cobro de 100.00 al VT103 (750.00) se abre para modificarlo
            Navegador lNav = Navegador.EnNuevaVisita(2);
            lNav.PulsarControl("lnkbtnNuevoCobro");
            lNav.PulsarControl("lnkbtnLiqXAntiguedad", "txtbxImporte", "100");
            lNav.PulsarControl("lnkbtnGuardar", "txtbxImporte", "100");
            lNav.Pulsar("Cobro");
            lNav.PulsarControl("lnkbtnModificar");
            //Saldo para este cobro: los 650.00 que quedan más sus 100.00
            Assert.Matches(@"Venta VT103 \S+ 750\.00", lNav.Texto);

            //Mientras, otro cobro liquida los 650.00
            Navegador lOtro = Navegador.EnNuevaVisita(2);
            lOtro.PulsarControl("lnkbtnNuevoCobro");
            lOtro.PulsarControl("lnkbtnLiqXAntiguedad", "txtbxImporte", "650");
            lOtro.PulsarControl("lnkbtnGuardar", "txtbxImporte", "650");
            Assert.Contains("Saldo actual $0.00", lOtro.Texto);

            //A 150.00 ya no cabe: el Api lo rechaza y el cobro de 100.00 sigue aplicado
            lNav.PulsarControl("lnkbtnLiqXAntiguedad", "txtbxImporte", "150");
            lNav.PulsarControl("lnkbtnGuardar", "txtbxImporte", "150");
            // The rejection refers to row 1, the only charge on the payment.
            Assert.Contains("El monto acreditado en el renglón 1 es mayor que el saldo del cargo.", lNav.Texto);
            Navegador lConsulta = new Navegador();
            lConsulta.IniciarSesion("AGENTE1", Navegador.Contrasena);
            // A separate session reloads the customer from the database, which shows the stored
            // balance is still 0.00, with the 100.00 and the 650.00 both applied.
            lConsulta.Abrir("TmspPageCliente.aspx?Id=2&LeerBd=true&Modo=browse");
            Assert.Contains("Saldo actual $0.00", lConsulta.Texto);

            // Drops the failed edit, then cancels both payments so the balance returns to 750.00.
            lNav.PulsarControl("lnkbtnCancelarEdicion");
            lNav.Pulsar("Cancelar documento");
            lOtro.Pulsar("Cobro");
            lOtro.Pulsar("Cancelar documento");
            Assert.Contains("Saldo actual $750.00", lOtro.Texto);
        }

        [Fact]
        public void Cobro_EnPesosAClienteEnDolares_ConvierteAlTipoDeCambio()
        {
            Navegador lNav = NuevoCobro();
            // Selecting the method first posts back the form; the next submit sends the peso
            // amount with the convert button.
            lNav.Cambiar("drpdwnFormaCobro", "drpdwnFormaCobro", lNav.ValorOpcion("Efectivo"));
            //1,750.00 pesos / 17.50 = US$ 100.00
            lNav.Enviar("drpdwnFormaCobro", lNav.ValorOpcion("Efectivo"), "txtbxImporteMonedaFormaCobro", "1750", "btnConvertirImporte", "Convertir");
            // The converted dollar figure is written into the main amount field.
            Assert.Equal("100.00", Valor(lNav, "txtbxImporte"));
        }
    }
}
