using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WelreRia.Tests
{
    /// <summary>
    /// Cliente HTTP que usa el sitio como un navegador: conserva las cookies y envía de regreso
    /// los campos ocultos de la página junto con los valores de los controles.
    /// </summary>
    public class Navegador
    {
        public static readonly string Sitio = Environment.GetEnvironmentVariable("SITIO") ?? "http://127.0.0.1:8081/";
        public const string Contrasena = "zennerex";
        /// <summary>
        /// ASP.NET names of the controls inside the content placeholder. Enviar, Cambiar and the
        /// Pulsar methods take names without this prefix and add it.
        /// </summary>
        private const string PrefijoContenido = "ctl00$ContentPlaceHolder1$";

        private readonly HttpClient FCliente;
        public string Html { get; private set; }
        public Uri Url { get; private set; }

        public Navegador()
        {
            // The cookie container keeps the session cookie between requests, so one login serves
            // every later page. Redirects are followed, so Url ends on the final page.
            HttpClientHandler lManejador = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true };
            FCliente = new HttpClient(lManejador);
            FCliente.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0");
        }

        public string Pagina
        {
            // Only the last path segment, without the query string, e.g. "TmspPageCliente.aspx".
            get { return Url.Segments.Last(); }
        }

        //Texto visible, sin etiquetas y con un solo espacio entre palabras
        public string Texto
        {
            get
            {
                // Scripts go first so their code is not counted as text. Tags become a space so
                // text in adjacent cells does not run together.
                string lTexto = Regex.Replace(Regex.Replace(Html, "<script.*?</script>", " ", RegexOptions.Singleline), "<[^>]+>", " ");
                return Regex.Replace(HttpUtility.HtmlDecode(lTexto), @"\s+", " ");
            }
        }

        public void Abrir(string APagina)
        {
            Leer(FCliente.GetAsync(Sitio + APagina).Result);
        }

        //Envía el formulario de la página actual: campos ocultos y los valores dados (nombres dentro del contenido)
        public void Enviar(params string[] ANombresYValores)
        {
            EnviarFormulario(Campos(ANombresYValores));
        }

        //Campos ocultos de la página más los valores dados
        private Dictionary<string, string> Campos(string[] ANombresYValores)
        {
            Dictionary<string, string> lCampos = CamposOcultos();
            // Names and values go in pairs, so an odd count throws on the last name. A given value
            // overwrites a hidden field of the same name.
            for (int i = 0; i < ANombresYValores.Length; i += 2)
                lCampos[PrefijoContenido + ANombresYValores[i]] = ANombresYValores[i + 1];
            return lCampos;
        }

        //Pulsa el vínculo con el texto dado (LinkButton o botón de una cuadrícula)
        public void Pulsar(string ATexto, params string[] ANombresYValores)
        {
            // The text is matched as the page renders it, HTML-encoded. The target group stops at
            // an ampersand or quote, which closes the first argument.
            PulsarVinculo(@"[^&']*", @"\s*" + Regex.Escape(HttpUtility.HtmlEncode(ATexto)) + @"\s*", ATexto, ANombresYValores);
        }

        //Pulsa el LinkButton cuyo nombre termina en ANombre, sea cual sea su texto
        public void PulsarControl(string ANombre, params string[] ANombresYValores)
        {
            // The target must end in "$" plus the name, so any naming-container prefix is
            // accepted. The link text may be anything without a tag.
            PulsarVinculo(@"[^&']*\$" + Regex.Escape(ANombre), "[^<]*", ANombre, ANombresYValores);
        }

        //Envía los valores dados como postback automático del control ANombre (lista, casilla)
        public void Cambiar(string ANombre, params string[] ANombresYValores)
        {
            Dictionary<string, string> lCampos = Campos(ANombresYValores);
            lCampos["__EVENTTARGET"] = PrefijoContenido + ANombre;
            lCampos["__EVENTARGUMENT"] = string.Empty;
            EnviarFormulario(lCampos);
        }

        //Envía el __doPostBack del vínculo: objetivo y argumento (el calendario de Mono no codifica las comillas)
        private void PulsarVinculo(string AObjetivo, string ATexto, string ADescripcion, string[] ANombresYValores)
        {
            // Group 1 is the postback target and group 2 its argument.
            Match lVinculo = Regex.Match(Html, @"<a [^>]*href=""javascript:__doPostBack\((?:&#39;|')(" + AObjetivo + @")(?:&#39;|'),(?:&#39;|')([^&']*)(?:&#39;|')\)""[^>]*>" + ATexto + "</a>");
            Xunit.Assert.True(lVinculo.Success, "No está el vínculo " + ADescripcion);
            Dictionary<string, string> lCampos = Campos(ANombresYValores);
            lCampos["__EVENTTARGET"] = lVinculo.Groups[1].Value;
            // The argument is decoded because it is read raw from the attribute.
            lCampos["__EVENTARGUMENT"] = HttpUtility.HtmlDecode(lVinculo.Groups[2].Value);
            EnviarFormulario(lCampos);
        }

        private Dictionary<string, string> CamposOcultos()
        {
            Dictionary<string, string> lCampos = new Dictionary<string, string>();
            // Only inputs written in exactly this attribute order match. A hidden field written
            // differently is not posted back.
            foreach (Match lCampo in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                lCampos[lCampo.Groups[1].Value] = HttpUtility.HtmlDecode(lCampo.Groups[2].Value);
            return lCampos;
        }

        private void EnviarFormulario(Dictionary<string, string> ACampos)
        {
            // The action may hold an encoded query string, so it is decoded and resolved against
            // the current Url. With no form, an empty action posts to the current Url.
            string lAccion = Regex.Match(Html, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value;
            Leer(FCliente.PostAsync(new Uri(Url, HttpUtility.HtmlDecode(lAccion)), new FormUrlEncodedContent(ACampos)).Result);
        }

        //Valor (value) de la opción con el texto dado en una lista
        public string ValorOpcion(string ATexto)
        {
            // The option must have its value right after an optional selected attribute.
            Match lOpcion = Regex.Match(Html, "<option (?:selected=\"selected\" )?value=\"([^\"]*)\">" + Regex.Escape(ATexto) + "</option>");
            Xunit.Assert.True(lOpcion.Success, "No está la opción " + ATexto);
            return lOpcion.Groups[1].Value;
        }

        //AGENTE1 abre una visita nueva desde la ficha del cliente
        public static Navegador EnNuevaVisita(int AClienteId)
        {
            Navegador lNav = new Navegador();
            lNav.IniciarSesion("AGENTE1", Contrasena);
            lNav.Abrir("TmspPageCliente.aspx?Id=" + AClienteId + "&LeerBd=true&Modo=browse");
            lNav.Pulsar("Nueva visita");
            return lNav;
        }

        public void IniciarSesion(string AUsuario, string AContrasena)
        {
            Abrir("TmspPageLogin.aspx");
            Enviar("usrctrlLogin$txtbxUsuario", AUsuario, "usrctrlLogin$txtbxContrasena", AContrasena,
                "usrctrlLogin$JSHabilitado", "1", "usrctrlLogin$btnAceptar", "Aceptar");
        }

        private void Leer(HttpResponseMessage ARespuesta)
        {
            // After redirects this is the final address, which Pagina reads.
            Url = ARespuesta.RequestMessage.RequestUri;
            // The body is always read as UTF-8, whatever charset the response declares.
            Html = Encoding.UTF8.GetString(ARespuesta.Content.ReadAsByteArrayAsync().Result);
        }
    }
}
