using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrilalinComun;
using CyteMex;
using System.Web;
using System.IO;
using System.Globalization;

namespace CyteMex.Pages
{
    /// <summary>
    /// Página Web con la cabecera de documento.
    /// </summary>
    public abstract class TmspPageCRUDDocumento : TmspPage
    {
        /// <summary>
        /// Componente de usuario de capturas de acciones.
        /// </summary>
        protected JalreVo.TmspUCCapturaAcciones FUCCapturaAcciones;

        /// <summary>
        /// Listview de las partidas.
        /// </summary>
        protected ListView FListViewPartidas;

        /// <summary>
        /// Tipo del bo.
        /// </summary>
        protected Type FTypeBo;

        /// <summary>
        /// Nombre de la página de CRUDDetalle.
        /// </summary>
        protected String FPageCRUDDetalleNombre;

        /// <summary>
        /// Nombre del LinkButton de editar partida.
        /// </summary>
        protected String FLnkBtnEditarNombre;

        /// <summary>
        /// Número de páginas de las partidas por grupo de páginas en el pager.
        /// </summary>
        protected decimal FNumPaginasXGpo;

        /// <summary>
        /// Pager de la tabla de las partidas.
        /// </summary>
        protected DataPager FDataPager;
        
        /// <summary>
        /// Configura la página según sus componentes.
        /// </summary>
        protected abstract void ConfigurarPantalla();

        /// <summary>
        /// Devuelva el componente para añadir partida.
        /// </summary>
        /// <returns>Un componente para añadir partida.</returns>
        protected abstract LinkButton GetBtnAddPartida();

        /// <summary>
        /// Cargar los datos en el Bo.
        /// </summary>
        protected abstract void CargarDatosEnBo();

        /// <summary>
        /// Inicio de consulta.
        /// </summary>
        protected abstract void InicioBrowse();

        /// <summary>
        /// Runs on every request before EstablecerBo, so FTypeBo and FPageCRUDDetalleNombre must be
        /// set here before they are used.
        /// </summary>
        protected abstract void SetParamsCRUD();
        /// <summary>
        /// Called on the first load and again when switching to browse from the actions control.
        /// </summary>
        protected abstract void CargarDatosEnPantalla();
        /// <summary>
        /// Called on every request, after the list handlers are attached, so
        /// lstvwPartidas_ItemDataBound can wire each row's edit button.
        /// </summary>
        protected abstract void CargarListaEnPantalla();

        /// <summary>
        /// Evento que se ejecuta cuando se ha cargado la página.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        protected sealed override void Page_Load_Hook(Object sender, EventArgs e)
        {
            ValidarModo();
            SetParamsCRUD();

            if (!Page.IsPostBack)
            {
                // The Bo in Session["Bo"] is created or loaded only on the first request;
                // postbacks keep working on the same session object.
                EstablecerBo();
            }

            // Runs on every request, after the Bo is set up and before the first-load
            // configuration, which is why the IsPostBack check is split in two.
            RegistrarScripts();

            if (!Page.IsPostBack)
            {
                ConfiguraModo();
                ConfigurarOpcionesUsuario();
                ConfigurarPantalla();
                CargarDatosEnPantalla();
                MostrarTotales();
            }

            CfgUserCtrlSinPersistencia();
            CargarListaEnPantalla();
        }

        /// <summary>
        /// Configura el modo que viene por parámetros.
        /// </summary>
        private void ConfiguraModo()
        {
            // EstablecerBo has already run and ignores an unknown mode. This switch throws
            // instead, so a missing or misspelled Modo fails the first load.
            String modo = Request.QueryString["Modo"];
            switch (modo)
            {
                case "alta":
                    InicioAlta();
                    break;
                case "edicion":
                    InicioEdicion();
                    break;
                case "browse":
                    InicioBrowse();
                    break;
                default:
                    throw new Exception("El modo para la forma de captura es incorrecto.");
            }
        }

        /// <summary>
        /// Configurar las opciones de usuario.
        /// </summary>
        protected virtual void ConfigurarOpcionesUsuario()
        {
        }

        /// <summary>
        /// Muestra los totales del documento.
        /// </summary>
        protected virtual void MostrarTotales()
        {
        }

        /// <summary>
        /// Validar si hay que mostrar el mensaje de confirmación al cancelar la edición.
        /// </summary>
        protected virtual void ValidarCancelarEdicionDocumento()
        {
        }

        /// <summary>
        /// Cancela la edición del documento.
        /// </summary>
        protected virtual void CancelarEdicionDocumento()
        {
            // Session["Bo"] must hold a TmspObjetoDeNegocio, otherwise this throws. A new document
            // that was never saved has no browse view to return to, so the page leaves instead.
            if ((Session["Bo"] as TmspObjetoDeNegocio).EsNuevo)
            {
                RegresarPaginaAnterior();
            }
            else
            {
                ModoBrowse();
            }
        }
      
        /// <summary>
        /// Configura el componente de usuario sin persistencia.
        /// </summary>
        private void CfgUserCtrlSinPersistencia()
        {
            // Passes the page's label so the actions control writes its messages there.
            FUCCapturaAcciones.LabelMensajes = LabelMensajes;
            FUCCapturaAcciones.EvntModoBrowse += new EventHandler(usrCtrlAcciones_EvntModoBrowse);
            FUCCapturaAcciones.EvntModoEdicion += new EventHandler(usrCtrlAcciones_EvntModoEdicion);
            FUCCapturaAcciones.EvntInicializarGuardar += new EventHandler(usrCtrlAcciones_EvntInicializarGuardar);
            FUCCapturaAcciones.EvntInicializarCancelarEdicion += new EventHandler(usrCtrlAcciones_EvntInicializarCancelarEdicion);
            FUCCapturaAcciones.EvntFinalizarCancelarEdicion += new EventHandler(usrCtrlAcciones_EvntFinalizarCancelarEdicion);
            FUCCapturaAcciones.EvntFinalizarGuardar += new EventHandler(usrCtrlAcciones_EvntFinalizarGuardar);
            FUCCapturaAcciones.EvntFinalizarEliminar += new EventHandler(usrCtrlAcciones_EvntFinalizarEliminar);
            FUCCapturaAcciones.EvntFinalizarCancelarDocumento += new EventHandler(usrCtrlAcciones_EvntFinalizarCancelarDocumento);

            // GetBtnAddPartida is called on every request and must return the same button each
            // time for its click to be handled.
            GetBtnAddPartida().Click += new EventHandler(lnkbtnAnadirPartida_Click);

            FListViewPartidas.PagePropertiesChanging += new EventHandler<PagePropertiesChangingEventArgs>(lstvwPartidas_PagePropertiesChanging);
            FListViewPartidas.ItemDataBound += new EventHandler<ListViewItemEventArgs>(lstvwPartidas_ItemDataBound);
        }

        /// <summary>
        /// Acción a realizar cuando se inicia el guardar.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrCtrlAcciones_EvntInicializarGuardar(object sender, EventArgs e)
        {
            // Order matters: validate the fields, copy the screen into the Bo, and only then let
            // the implementer act on the loaded Bo.
            ValidarCampos();
            CargarDatosEnBo();
            AccionesInicializarGuardar();
        }

        /// <summary>
        /// Validar los campos del Bo.
        /// </summary>
        protected virtual void ValidarCampos()
        {
        }

        /// <summary>
        /// Acciones a realizar cuando se inicia el guardar.
        /// </summary>
        protected virtual void AccionesInicializarGuardar()
        {
        }

        /// <summary>
        /// Acción a realizar cuando se inicia la cancelación de la edición.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrCtrlAcciones_EvntInicializarCancelarEdicion(object sender, EventArgs e)
        {
            ValidarCancelarEdicionDocumento();
        }

        /// <summary>
        /// Acción a realizar cuando se cancela la edición.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrCtrlAcciones_EvntFinalizarCancelarEdicion(object sender, EventArgs e)
        {
            CancelarEdicionDocumento();
        }

        /// <summary>
        /// Acción a realizar cuando se finaliza la acción de guardar.
        /// </summary>
        protected virtual void FinalizarGuardar()
        {
            RegresarPaginaAnterior();
        }

        /// <summary>
        /// Acción a realizar cuando se finaliza el guardar.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrCtrlAcciones_EvntFinalizarGuardar(object sender, EventArgs e)
        {
            FinalizarGuardar();
        }

        /// <summary>
        /// Acción a realizar cuando se finaliza el eliminar.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrCtrlAcciones_EvntFinalizarEliminar(object sender, EventArgs e)
        {
            FinalizarEliminar();
        }

        /// <summary>
        /// Acciones a realizar cuando se finaliza eliminar.
        /// </summary>
        protected virtual void FinalizarEliminar()
        {
            RegresarPaginaAnterior();
        }

        /// <summary>
        /// Acción a realizar cuando se finaliza el cancelar los cambios del documento.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrCtrlAcciones_EvntFinalizarCancelarDocumento(object sender, EventArgs e)
        {
            FinalizarCancelarDocumento();
        }

        /// <summary>
        /// Acciones a realizar cuando se finaliza cancelar los cambios del documento.
        /// </summary>
        protected virtual void FinalizarCancelarDocumento()
        {
            RegresarPaginaAnterior();
        }

        /// <summary>
        /// Acción a realizar cuando se pasa a modo browse desde el componente de usuario.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrCtrlAcciones_EvntModoBrowse(object sender, EventArgs e)
        {
            CargarDatosEnPantalla();
            ModoBrowse();
        }

        /// <summary>
        /// Acción a realizar cuando se pasa a modo edición desde el componente de usuario.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrCtrlAcciones_EvntModoEdicion(object sender, EventArgs e)
        {
            ModoEdicion();
        }

        /// <summary>
        /// Inicio de alta.
        /// </summary>
        protected virtual void InicioAlta()
        {
        }

        /// <summary>
        /// Inicio de edición.
        /// </summary>
        protected virtual void InicioEdicion()
        {
        }

        /// <summary>
        /// Acción a realizar al entrar en modo edición.
        /// </summary>
        protected virtual void ModoEdicion()
        {
            // LeerBd=false makes RecuperarBo keep the Bo already in session, so editing continues
            // on the in-memory object. Response.Redirect ends the current request.
            Response.Redirect(Path.GetFileName(HttpContext.Current.Request.PhysicalPath) + "?Modo=edicion&LeerBd=false&Id=0");
        }

        /// <summary>
        /// Acción a realizar al entrar en modo browse.
        /// </summary>
        protected virtual void ModoBrowse()
        {
            TmspObjetoDeNegocio Bo;
            Bo = (TmspObjetoDeNegocio)Session["Bo"];
            // Session["Bo"] must be set; LeerBd=false again keeps the session Bo instead of
            // reading it from the database.
            Response.Redirect(Path.GetFileName(HttpContext.Current.Request.PhysicalPath) + "?Id=" + Bo.Id.ToString() + "&Modo=browse&LeerBd=false&Id=0");
        }

        /// <summary>
        /// Recuperar el bo.
        /// </summary>
        protected virtual void EstablecerBo()
        {
            String modo = Request.QueryString["Modo"];
            switch (modo)
            {
                case "alta":
                    // EnSesion=true keeps the Bo already in session. Any other case starts a new
                    // one. Convert.ToBoolean throws on text other than "true" or "false" (in any
                    // letter case).
                    if (Request.QueryString["EnSesion"] == null || !Convert.ToBoolean(Request.QueryString["EnSesion"]))
                    {
                        // FTypeBo needs a public parameterless constructor; otherwise
                        // GetConstructor returns null and Invoke throws.
                        Session["Bo"] = FTypeBo.GetConstructor(new System.Type[] { }).Invoke(new System.Object[] { });
                    }
                    break;
                case "edicion":
                    RecuperarBo();
                    break;
                case "browse":
                    RecuperarBo();
                    break;
            }
        }

        /// <summary>
        /// Recuperar el bo de la bd.
        /// </summary>
        private void RecuperarBo()
        {
            // Without LeerBd=true, the Bo left in session by the previous request is reused
            // unchanged.
            if (Request.QueryString["LeerBd"] != null && Convert.ToBoolean(Request.QueryString["LeerBd"]))
            {
                Int32 Id = Int32.Parse(Request.QueryString["Id"]);
                Session["Bo"] = FTypeBo.GetConstructor(new System.Type[] { }).Invoke(new System.Object[] { });

                // Id 0 leaves a freshly constructed, empty Bo in session.
                if (Id != 0)
                {
                    FUCCapturaAcciones.CargarBo(Id);
                }
            }
        }

        /// <summary>
        /// Registra scripts JavaScript.
        /// </summary>
        protected virtual void RegistrarScripts()
        {
        }

        /// <summary>
        /// Edita o muestra los detalles de una partida.
        /// </summary>
        /// <param name="ANumeroPartida">Número de la partida.</param>
        protected void EditarOVerPartida(int ANumeroPartida)
        {
            // Copies the header fields into the session Bo first, so unsaved edits survive the
            // trip to the detail page.
            CargarDatosEnBo();

            if (Session["PaginaActualDocto"] != null)
            {
                String[] Valores;

                // The value has the form "page/partida". For example, "3/12" becomes "3/7" when
                // partida 7 is opened. A plain page number stored by the pager, such as "3",
                // splits to one element.
                Valores = Session["PaginaActualDocto"].ToString().Split(new Char[] {'/'});
                Session["PaginaActualDocto"] = Valores[0] + "/" + ANumeroPartida.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                Session["PaginaActualDocto"] = "1/" + ANumeroPartida.ToString(CultureInfo.CurrentCulture);
            }

            // The detail page opens in the same mode as the document.
            Response.Redirect(FPageCRUDDetalleNombre + "?Modo=" + Request.QueryString["Modo"] + "&Id=" + ANumeroPartida.ToString());
        }
      
        /// <summary>
        /// Acción cuando se hace clic sobre el botón de la partidas.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        protected void lnkbtnEditar_Click(object sender, System.EventArgs e)
        {
            LinkButton LkBtn = (LinkButton)sender;
            EditarOVerPartida(Int32.Parse(LkBtn.CommandArgument));
        }

        /// <summary>
        /// Acción cuando se hace clic sobre el botón añadir partida.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        protected void lnkbtnAnadirPartida_Click(object sender, EventArgs e)
        {
            CargarDatosEnBo();
            // Stores the row count before the add, so that PosicionarPagina can tell on return
            // that a partida was added.
            Session["NumPartidasDocto"] = FDataPager.TotalRowCount;
            Response.Redirect(FPageCRUDDetalleNombre + "?Modo=alta&Id=0");
        }

        /// <summary>
        /// Evento ocurrido al cambiar la página en el listview de partidas.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        protected void lstvwPartidas_PagePropertiesChanging(Object sender, PagePropertiesChangingEventArgs e)
        {
            // Integer division already truncates, for example StartRowIndex 20 and MaximumRows 10
            // give 20/10+1 = 3. Only the page number is stored, with no partida part.
            ViewState["PaginaActual"] = Decimal.ToInt32(Decimal.Truncate(e.StartRowIndex / e.MaximumRows + 1));
            Session["PaginaActualDocto"] = Decimal.ToInt32(Decimal.Truncate(e.StartRowIndex / e.MaximumRows + 1));
        }

        /// <summary>
        /// Evento ocurrido al actualizar cada uno de los elementos del listview.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        protected virtual void lstvwPartidas_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            ((LinkButton)e.Item.FindControl(FLnkBtnEditarNombre)).Click += new EventHandler(lnkbtnEditar_Click);
        }

        /// <summary>
        /// Configura el pager en modo aspx.
        /// </summary>
        protected void ConfigurarPager()
        {
            // The pager is optional. A group size of zero or less would divide by zero below.
            if ((FDataPager == null) || (FNumPaginasXGpo <= 0))
            {
                return;
            }

            LinkButton LkBtnPaginaAnterior;
            LinkButton LkBtnPaginaSiguiente;
            Int32 pagina_actual;
            decimal TotalPaginas;
            decimal grupo_paginas_actual;
            decimal grupo_ultimas_paginas;

            // Relies on the pager layout: the first field's first control is the previous button
            // and the third field's is the next button. Any other control type gives null.
            LkBtnPaginaAnterior = FDataPager.Controls[0].Controls[0] as LinkButton;
            LkBtnPaginaSiguiente = FDataPager.Controls[2].Controls[0] as LinkButton;

            if (ViewState["PaginaActual"] != null)
            {
                pagina_actual = (int)ViewState["PaginaActual"];
            }
            else
            {
                pagina_actual = 1;
            }

            // With one page of rows or fewer, the pager is hidden and the buttons are left alone.
            if (FDataPager.TotalRowCount <= FDataPager.MaximumRows)
            {
                FDataPager.Visible = false;
                return;
            }
            else
            {
                FDataPager.Visible = true;
            }

            // Rounds up to the 1-based group number. With 5 pages per group, page 7 gives 1.4, so
            // group 2; page 5 gives exactly 1, so group 1.
            grupo_paginas_actual = pagina_actual / FNumPaginasXGpo;
            
            if (grupo_paginas_actual > Decimal.Truncate(grupo_paginas_actual))
            {
                grupo_paginas_actual = Decimal.Truncate(grupo_paginas_actual) + 1;
            }
            
            // For example, 23 rows with PageSize 10 give 3 pages; with 5 pages per group the last
            // group is 1.
            TotalPaginas = Decimal.Ceiling((decimal)FDataPager.TotalRowCount / FDataPager.PageSize);
            
            grupo_ultimas_paginas = TotalPaginas / FNumPaginasXGpo;
            
            if (grupo_ultimas_paginas > Decimal.Truncate(grupo_ultimas_paginas))
            {
                grupo_ultimas_paginas = Decimal.Truncate(grupo_ultimas_paginas) + 1;
            }

            if (grupo_paginas_actual == 1)
            {
                LkBtnPaginaAnterior.Visible = false;
            }
            else
            {
                // Outside the first group, visibility follows whether the pager enabled the
                // button.
                LkBtnPaginaAnterior.Visible = LkBtnPaginaAnterior.Enabled;
            }

            // In the last group there are no later pages, so the next button is hidden.
            if (grupo_paginas_actual == grupo_ultimas_paginas)
            {
                LkBtnPaginaSiguiente.Visible = false;
            }
            else
            {
                LkBtnPaginaSiguiente.Visible = LkBtnPaginaSiguiente.Enabled;
            }
        }

        /// <summary>
        /// Posiciona el pager al último registro añadido.
        /// </summary>
        /// <param name="ANumeroPartidas">Número de partidas en las que se posiciona.</param>
        protected void PosicionarPagina(int ANumeroPartidas)
        {
            if (!Page.IsPostBack)
            {
                // Arriving from anywhere other than a partida starts on page 1 with no remembered
                // count.
                if (Request.QueryString["DesdePartida"] == null || !Boolean.Parse(Request.QueryString["DesdePartida"]))
                {
                    Session["PaginaActualDocto"] = 1;
                    Session["NumPartidasDocto"] = null;
                }
                // The count did not grow (no partida was added), so the saved page is restored.
                // Session["PaginaActualDocto"] must be set by this point.
                if ((Session["NumPartidasDocto"] == null) || ((Session["NumPartidasDocto"] != null)
                    && ((Int32)Session["NumPartidasDocto"] >= ANumeroPartidas)))
                {
                    String[] Valores = Session["PaginaActualDocto"].ToString().Split(new Char[] {'/'});
                    int PaginaActual = int.Parse(Valores[0]);

                    FDataPager.SetPageProperties((PaginaActual - 1) * FDataPager.MaximumRows, FDataPager.MaximumRows, false);
                    if (Valores.Length > 1)
                    {
                        // For "3/7", this shows page 3 and targets anchor "A7".
                        String HashPartida = "A" + Valores[1];

                        // With the same count, the view scrolls to the edited partida. With fewer
                        // rows, for example after a delete, that anchor may be gone, so it scrolls
                        // to the partidas section.
                        if ((Session["NumPartidasDocto"] != null) && ((Int32)Session["NumPartidasDocto"] == ANumeroPartidas))
                        {
                            TmspFocoControl.MoverScroll(this, HashPartida);
                        }
                        else if (Session["NumPartidasDocto"] != null)
                        {
                            TmspFocoControl.MoverScroll(this, "aPartidas");
                        }
                    }
                    else if (Session["NumPartidasDocto"] != null)
                    {
                        TmspFocoControl.MoverScroll(this, "aPartidas");
                    }
                }
                else
                {
                    Int32 Resto;

                    // The count grew, so the view goes to the last page. With 10 rows per page, 23
                    // partidas give 2 rem 3, so start row 20 and page 3; 20 partidas give 2 rem 0,
                    // so page index 1, start row 10 and page 2.
                    Int32 PaginaActual = Math.DivRem(ANumeroPartidas, FDataPager.MaximumRows, out Resto);
                    if (Resto == 0)
                    {
                        PaginaActual--;
                    }
                    FDataPager.SetPageProperties(PaginaActual * FDataPager.MaximumRows, FDataPager.MaximumRows, false);
                    Session["PaginaActualDocto"] = PaginaActual + 1;
                }

                // Kept for the comparison on the next return from a partida.
                Session["NumPartidasDocto"] = ANumeroPartidas;
            }
        }

        /// <summary>
        /// Cambia las propiedades del MasterPage relacionadas con el mapeado web.
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            FTextoBotonNav = "Regresar";
            FMostrarBotonInicio = true;

            // Outside browse, the nav button text is cleared as well as the home button hidden.
            if (Request.QueryString["Modo"] != "browse")
            {
                FTextoBotonNav = string.Empty;
                FMostrarBotonInicio = false;
            }
        }
    }
}
