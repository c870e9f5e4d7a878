using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrilalinComun;

namespace CyteMex.Pages
{
    /// <summary>
    /// Base for the application pages. On first load it records the page in the navigation history.
    /// On every load it runs Page_Load_Hook and then applies the master page settings. Render can
    /// also save the output as a standalone HTML file.
    /// </summary>
    public abstract class TmspPage : System.Web.UI.Page 
    {
        protected bool FMostrarBotonNav = true;
        protected bool FMostrarBotonInicio = true;
        protected bool FMostrarLinkArriba = true;

		//Param de ConfigurarMasterPage
		protected string FTextoBotonNav;
		protected string FTituloPagina;
		/// <summary>
		/// These two flags have no initializer, so they start false and both headers are hidden
		/// unless SetParamsMasterPage sets them true.
		/// </summary>
		protected bool FMostrarLogo;
		protected bool FMostrarLogoLogin;

        //Abstract/Virtual---------------------------------------
		protected abstract void SetParamsMasterPage();

        //Propiedades---------------------------------------
		public System.Web.UI.WebControls.Label LabelMensajes { get; set; }

        protected string TextoPathUbicacion
        {
            get
            {
				Label lPath = (Label)Master.FindControl("lblPath");
				if (lPath != null)
				{
					return lPath.Text;
				}
				return string.Empty;
            }
            // The setter requires the master page to contain lblPath. Only the getter tolerates
            // its absence.
            set { ((Label)Master.FindControl("lblPath")).Text = value; }
        }
        protected string TextoUsuarioConectado
        {
			get
			{
				Label lUsuario = (Label)Master.FindControl("lblUsuario");
				if (lUsuario != null)
				{
					return lUsuario.Text;
				}
				return string.Empty;
			}
            // As with TextoPathUbicacion, the setter requires lblUsuario to exist.
            set { ((Label)Master.FindControl("lblUsuario")).Text = value; }
        }

        //Privados---------------------------------------
		private void ConfigurarMasterPage()
		{
			// This must run first so the subclass fields are set before they are copied onto the
			// master page controls.
			SetParamsMasterPage();

			//Boton de navegación. Regresa a html anterior
			LinkButton lBotonNav = (LinkButton)Master.FindControl("lnkbtnNav");
			// ConfigurarMasterPage runs on every request, postbacks included, because handlers
			// added in code are not kept between requests.
			lBotonNav.Click += new System.EventHandler(this.lBotonNav_Click);
			lBotonNav.Visible = FMostrarBotonNav;
			lBotonNav.Text = FTextoBotonNav;

			//Boton inicio
			LinkButton lBotonInicio = (LinkButton)Master.FindControl("lnkbtnInicio");
			lBotonInicio.Click += new System.EventHandler(this.BotonInicio_Click);
			lBotonInicio.Visible = FMostrarBotonInicio;

			Master.Page.Title = FTituloPagina;
			Master.FindControl("divFooter").Visible = FMostrarLinkArriba;

			if (!FMostrarLogo)
			{
				HtmlGenericControl lHgc = (HtmlGenericControl)Master.FindControl("MasterPpalHeader");
				if (lHgc != null)
				{
					lHgc.Visible = false;
				}
			}

			if (!FMostrarLogoLogin)
			{
				HtmlGenericControl lHgc = (HtmlGenericControl)Master.FindControl("MasterPpalHeaderLogin");
				if (lHgc != null)
				{
					lHgc.Visible = false;
				}
			}
		}

        /// <summary>
        /// Only the first load is checked. The accepted values are exactly "alta", "edicion" and
        /// "browse", compared case-sensitively.
        /// </summary>
        protected void ValidarModo()
        {
            //Si es postback, no validar modo
            if (this.Page.IsPostBack)
                return;

            if (Request.QueryString["Modo"] == null)
                throw new TmspException("No se especificó el modo de la página.", 0, "TmspPage.ValidarModo");
            if (Request.QueryString["Modo"] != "alta" && Request.QueryString["Modo"] != "edicion" && Request.QueryString["Modo"] != "browse")
                throw new TmspException("El modo especificado es incorrecto.", 0, "TmspPage.ValidarModo");
        }

        //EVENTOS---------------------------------------
        private void lBotonNav_Click(object sender, EventArgs e)
        {
            RegresarPaginaAnterior();
        }

        //Metodos virtuales------------------------------
        protected virtual void RegresarPaginaAnterior()
        {
			List<string> lList;
            TmspStrgyVarGlobales lStvg = TmspStrgyVarGlobales.GetInstancia();
            if (lStvg.Historial == null)
            {
                lList = new List<string>();
            }
            else
            {
                lList = lStvg.Historial;
            }

			// The last entry is the current page, so the previous page is the second to last. With
			// fewer than two entries nothing happens and no redirect is made.
			if (lList.Count >= 2)
			{
				string lUrl = lList[lList.Count - 2];
				//Si hay parámetros para la página anterior, los anexa en Request.QueryString["retorno"]
				if (Request.QueryString["retorno"] != null && !string.IsNullOrEmpty(Request.QueryString["retorno"]))
				{
					// The "retorno" value is added as a fragment, e.g. "Lista.aspx?p=1" becomes
					// "Lista.aspx?p=1#fila5".
					lUrl += "#" + Request.QueryString["retorno"]; ;
				}

				Response.Redirect(lUrl);
			}
        }

        //Eventos------------------------------
        protected void Page_Load(object sender, System.EventArgs e) 
		{
            //Página inicial / Recarga página
            if (!this.Page.IsPostBack) //Se recargó la página
            {
                // Only the first load is recorded, so postbacks on the same page add no history
                // entries.
                RegistrarEnHistorial();
                CrearObjetosComportamientoPagina();
            }
                
            //HOOK: Establecer eventos de pagina específica
            //De clases que hereden de TmspPage
            Page_Load_Hook(sender, e);

            //Configurar Master Page
            ConfigurarMasterPage();
		}

        //Metodos virtuales------------------------------

        protected virtual void Page_Load_Hook(object sender, System.EventArgs e)
        {
            
        }

        //Mensaje de página
        protected void SetMensajeError(string AMensaje)
        {
            TmspMensajesWeb.Error(LabelMensajes, AMensaje);
        }

        protected void SetMensajeError(Label ALabel, string AMensaje)
        {
            TmspMensajesWeb.Error(ALabel, AMensaje);
        }

        protected void SetMensaje(string AMensaje)
        {
            TmspMensajesWeb.Mensaje(LabelMensajes, AMensaje);
        }

        protected void SetMensaje(Label ALabel, string AMensaje)
        {
            TmspMensajesWeb.Mensaje(ALabel, AMensaje);
        }

        protected void OcultarMensaje()
        {
            TmspMensajesWeb.Ocultar(LabelMensajes);
        }

        protected void OcultarMensaje(Label ALabel)
        {
            TmspMensajesWeb.Ocultar(ALabel);
        }

        //Guarda la página actual en el historial de páginas visitadas
        //El control de navegación utiliza mucho de esta implementación
        private void RegistrarEnHistorial()
        {
			List<string> lList;
            HttpContext context = HttpContext.Current;

            // When the login page is reached with a ReturnUrl, it redirects to itself without the
            // query string. Response.Redirect ends the response, so the rest does not run.
            if (Request.QueryString["ReturnUrl"] != null && 
				Path.GetFileName(context.Request.PhysicalPath).ToLower() == "tmsppagelogin.aspx")
            {
                Response.Redirect("TmspPageLogin.aspx");
            }

            TmspStrgyVarGlobales lStvg = TmspStrgyVarGlobales.GetInstancia();
            
            //Recupera la lista o la crea
            if (lStvg.Historial == null)
                lList = new List<string>();
            else
                lList = lStvg.Historial;

            //Control de navegacion
            if (Path.GetFileName(context.Request.PhysicalPath).ToLower() == "tmsppagelogin.aspx") //Si es página de Login: Limpiar historial
			    lList.Clear();

            //Si ya existe la pagina en la lista (refresh), quitar todas las de adelante
            for (int i = 0; i < lList.Count; i++)
            {
			    // Matching is by containment of the current file name, ignoring case. The first
			    // matching entry and every entry after it are removed. For example, [Menu.aspx,
			    // Lista.aspx?p=1, Detalle.aspx] on visiting Lista.aspx keeps only Menu.aspx before
			    // the new entry is added.
			    if (lList[i].ToLower().IndexOf(Path.GetFileName(context.Request.PhysicalPath).ToLower()) >= 0)
                {
				    for (int j = lList.Count - 1; j >= i; j--)
                    {
                        lList.RemoveAt(j);
                    }
				    break;
                }
            }
			if (context.Request.Url.ToString().LastIndexOf("/") >= 0) 
			{
				// This stores the text after the last '/', i.e. the file name plus its query
				// string. For example, ".../app/Lista.aspx?p=1" is stored as "Lista.aspx?p=1".
				lList.Add(context.Request.Url.ToString().Substring(context.Request.Url.ToString().LastIndexOf("/") + 1));
			}
            // Writing back is needed so that a newly created list gets stored.
            lStvg.Historial = lList;
        }

        public void Page_Error(object sender, EventArgs e) 
		{
            string lArchivo;

			//Recupera excepcion
			HttpContext context = HttpContext.Current;
            
			// GetBaseException returns the innermost exception, not the wrapper ASP.NET puts
			// around unhandled page exceptions.
			Exception lExceptionWithBase = context.Server.GetLastError().GetBaseException();

			//Guarda la excepcion en disco
            GuardarErrorEnDisco(context, lExceptionWithBase, out lArchivo);
			
			//Regresar a página de error
            Response.Redirect("TmspPageError.aspx?IdError=1&ErrorLog=" + HttpUtility.UrlEncode(lArchivo));
        }

		private void GuardarErrorEnDisco(HttpContext AContext, Exception AException, out string ANombreArchivo)
		{
			//Recuperar mensaje de excepción
            string lMensajeExc;
            if (AException is TmspException) //Si es excepcion de aplicacion, desempaquetar el mensaje funcional
                lMensajeExc = ((TmspException)AException).MessageBrilalin;
            else //Si no, el mensaje es el que se regresó
                lMensajeExc = AException.Message;

			DateTime fechaHora = DateTime.Now;
            
            //Recuperar Usuario que genero el error
			string lUsuario;
			lUsuario = this.Page.User.Identity.Name;
			if (string.IsNullOrEmpty(lUsuario))
			{
				lUsuario = "No se pudo recuperar el usuario";
			}

			//Construir cadena con contenido de archivo log
			string lMensajeAGuardar = "Fecha del error: " + fechaHora.ToString("dd-MMM-yyy") + 
				Environment.NewLine + "Hora del error: " + fechaHora.ToString("hh:mm:ss tt") + 
				Environment.NewLine + "URL que generó el error: " + AContext.Request.Url?.ToString() +
				Environment.NewLine + "Fuente: " + AException.Source +
                Environment.NewLine + "Mensaje de error: " + lMensajeExc +
                Environment.NewLine + "Contenido de la pila: " + Environment.NewLine + AException.StackTrace +
				Environment.NewLine + Environment.NewLine + "Usuario: " + lUsuario; 

			string lCarpetaErrores = System.Configuration.ConfigurationManager.AppSettings["CarpetaErrores"];
			lCarpetaErrores = Path.Combine(Request.PhysicalApplicationPath, lCarpetaErrores);

			// The name has a resolution of one second. StreamWriter overwrites an existing file,
			// so two errors in the same second leave only the later log.
			string lArchivo = Path.Combine(lCarpetaErrores, fechaHora.ToString("dd-MMM-yyy_HH-mm-ss") + ".log");

			StreamWriter  lSr = new StreamWriter(lArchivo);
			lSr.WriteLine(lMensajeAGuardar);
			lSr.Flush();
			lSr.Close();

			ANombreArchivo = lArchivo;
		}

		//Eventos
		private void BotonInicio_Click(Object sender, EventArgs e)
		{
			// This clears the paging positions kept in session before going back to the menu.
			Session["PaginaActualVisor"] = null;
			Session["PaginaActualDocto"] = null;
			Session["NumPartidasDocto"] = null;
			Response.Redirect("TmspPageMenuPrincipal.aspx");
		}

        //Deshabilita subcontroles de paginacion de controles
        protected virtual void DeshabilitarPaginacion()
        {
            List<DataPager> lListaPager = new List<DataPager>();
            this.GetControlList<DataPager>(this.Controls, lListaPager);
            foreach (DataPager lPager in lListaPager)
            {
                if (lPager.TotalRowCount > 0)
                {
                    // Setting the page size to the row count puts every row on one page. With zero
                    // rows, 1 is used because PageSize must be at least 1.
                    lPager.PageSize = lPager.TotalRowCount;
                }
                else
                {
                    lPager.PageSize = 1;
                }
                // This starts at row 0 without rebinding the data.
                lPager.SetPageProperties(0, lPager.PageSize, false);
            }
        }

        //Esta funcion busca controles en colección y los coloca en una nueva lista
        protected void GetControlList<T>(ControlCollection AControlCollection, List<T> AResultCollection)
            where T : Control
        {
            // Depth-first search, parent before children. Matching controls nested inside other
            // matches are included too.
            foreach (Control ControlCurrent in AControlCollection)
            {
                if (ControlCurrent is T) AResultCollection.Add((T)(object)ControlCurrent);
                if (ControlCurrent.HasControls()) GetControlList(ControlCurrent.Controls, AResultCollection);
            }
        }

        //HMTL-------------------
        protected virtual void EscribirHTMLPaginaHook1(ref string AHTML)
        {
        }
        
        protected virtual void EscribirHTMLPaginaHook2()
        {
        }

        /// <summary>
        /// The HTML file is produced only when ViewState["EscribirHTMLPagina"] is true.
        /// EscribirHTML clears the flag, so it applies to a single render.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter AWriter)
        {
            //Si no se debe escribir un HTML, crear el render proveniente de la página base
            if (!EscribirHTML())
            {
                base.Render(AWriter);
                return;
            }

            //Escribir HTML de página
            EscribirHTMLPagina(AWriter);
        }

        private void EscribirHTMLPagina(HtmlTextWriter AWriter)
        {
            // Links and buttons are hidden before base.Render, so both the response and the saved
            // file lack them.
            OcultarLigasHtml();
            OcultarBotones();
            //Se escribe en el buffer el HTML de la página, y se regresa al Render en la subclase
            StringBuilder sb = new StringBuilder();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(new StringWriter(sb));
            base.Render(htmlWriter);

            //Cadena guarda HTML inicial de página
            string lHmtl = sb.ToString();

            //Escribir HTML inicial de página en el render
            //En esta forma se garantiza que también se escriba la página
            AWriter.Write(lHmtl);

            //Obtener carpeta temporal de Configuración
            string lCarpTemporal = System.Configuration.ConfigurationManager.AppSettings["Temporal"];
            lCarpTemporal = Path.Combine(Request.PhysicalApplicationPath, lCarpTemporal);

            //Recuperar Contenido CSS y colocar en archivo html
            //Archivo de la app
            string lContenidoCss = File.ReadAllText(Path.Combine(Request.PhysicalApplicationPath + "\\css", "TmspPageMaster-min.css"));
            //Modificar HTML para poner el CSS
            lHmtl = lHmtl.Replace("<!--LINKCSS1-->", @"<style type=""text/css"">" + lContenidoCss + @"</style>");
            // Subclasses may change the saved HTML here, after the CSS has been inlined.
            EscribirHTMLPaginaHook1(ref lHmtl);

            //Guardar HTML en disco
            string lPath = Path.Combine(lCarpTemporal, this.ViewState["NombreArchivoHTML"].ToString());
            File.WriteAllText(lPath, lHmtl, Encoding.UTF8);

            //Guardar la ruta del archivo en la Sesion
            List<string> lListArchivos = new List<string>(){lPath};
            // This replaces any earlier list, so the session holds only this file.
            Session["ArchivosAnexos"] = lListArchivos;

            EscribirHTMLPaginaHook2();
        }
        
        //Oculta las ligas <a> sin comando y deja en blanco el texto de las demás
        private void OcultarLigasHtml()
        {
            List<LinkButton> lListaLiga = new List<LinkButton>();
            this.GetControlList<LinkButton>(this.Page.Controls, lListaLiga);
            foreach (LinkButton lLigaHtml in lListaLiga)
            {
                // Links with a CommandName stay visible with blank text. Links without one are
                // hidden.
                if (lLigaHtml.CommandName != "")
                {
                    lLigaHtml.Text = "&nbsp;";
                }
                else
                {
                    lLigaHtml.Visible = false;
                }
            }
        }

        //Oculta todos los botones de la página
        private void OcultarBotones()
        {
            List<Button> lListaBotones = new List<Button>();
            this.GetControlList<Button>(this.Page.Controls, lListaBotones);
            foreach (Button lBoton in lListaBotones)
            {
                lBoton.Visible = false;
            }
        }

        private bool EscribirHTML()
        {
            const bool DEFAULT_REDIRECT = false;

            // Any value other than a boolean true falls through to the normal render. The flag is
            // reset on both paths.
            if (this.ViewState["EscribirHTMLPagina"] != null && (bool)this.ViewState["EscribirHTMLPagina"])
            {
                this.ViewState["EscribirHTMLPagina"] = null;
                return true;
            }
            this.ViewState["EscribirHTMLPagina"] = null;
            return DEFAULT_REDIRECT;
        }

        //Crea objetos de comportamiento util
        protected virtual void CrearObjetosComportamientoPagina()
        {
        }
    }
}
