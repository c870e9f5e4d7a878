/*
 * Base class for catalogue pages that create, edit or browse one business object, chosen by the
 * "Modo" query value ("alta", "edicion" or "browse"). The object lives in Session["Bo"]: it is
 * built or loaded only on the first request, and postbacks keep using it. Permission checks, mode
 * start-up, screen setup and data loading also run only on the first request. Lists, scripts and
 * the handlers for the actions control and the optional search control are set up on every
 * request, and they forward to virtual hooks. A grouped pager hides its previous/next buttons
 * using the page stored per anchor name in Session["PaginaActual"].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrilalinComun;
using JalreVo;

namespace CyteMex.Pages
{
	public abstract class TmspPageCRUDCatalogo : TmspPage
	{
		/// <summary>
		/// Actions control; it is dereferenced on every load and in RecuperarBo, so a subclass has
		/// to assign it before those run.
		/// </summary>
		protected TmspUCCapturaAcciones FUCCapturaAcciones;
		/// <summary>
		/// Optional search control; when null, none of its events are wired.
		/// </summary>
		protected TmspUCBuscador FUCBuscador;
		/// <summary>
		/// Business-object type, built through its public parameterless constructor; it has to be
		/// set in SetParamsCRUD, which runs before EstablecerBo.
		/// </summary>
		protected Type FTypeBo;
		/// <summary>
		/// Pages per pager group; zero or less makes ConfigurarPager return without touching the
		/// pager.
		/// </summary>
		protected Decimal FNumPaginasXGpo = 0;

		protected abstract void SetParamsCRUD();
		protected abstract void InicioBrowse();
		protected abstract void ConfigurarPantalla();
		protected abstract void CargarDatosEnPantalla();
		protected abstract void CargarDatosEnBo();

		/// <summary>
		/// No usar este método (hook), se debe usar el método ConfigurarPantalla
		/// </summary>
		protected sealed override void Page_Load_Hook(object sender, EventArgs e)
		{
			ValidarModo();
			// Must precede EstablecerBo, because that method reads FTypeBo.
			SetParamsCRUD();
			// Postbacks keep the object already held in Session["Bo"].
			if (!Page.IsPostBack) {
				EstablecerBo();
			}
			RegistrarScripts();
			if (!Page.IsPostBack) {
				ValidarPermisos();
				ConfiguraModo();
				ConfigurarPantalla();
				CargarDatosEnPantalla();
			}
			// Runs on postbacks too, so lists are refilled on every request.
			CargarListasEnPantalla();
			// A new page instance serves each request, so handlers bound to this instance are
			// attached again every time.
			CfgUserCtrlSinPersistencia();
		}

		protected virtual void ValidarPermisos()
		{
		}

		private void ConfiguraModo()
		{
			// A missing or unknown mode throws here on the first request, even though EstablecerBo
			// ignores such values.
			switch (Request.QueryString["Modo"]){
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

		protected virtual void InicioEdicion()
		{
		}

        protected virtual void InicioAlta() {
        }

		protected virtual void ModoEdicion()
		{
		}

		protected virtual void ModoBrowse()
		{
			var LContext = HttpContext.Current;
			var LBoOrig = (TmspObjetoDeNegocio)Session["Bo"];
			// Returns to this same page in browse mode with LeerBd=false, so RecuperarBo keeps the
			// session object instead of rebuilding it.
			Response.Redirect(Path.GetFileName(LContext.Request.PhysicalPath) + "?Id=" +
				LBoOrig.Id + "&Modo=browse&LeerBd=false");
		}

		protected virtual void CargarListasEnPantalla()
		{
		}

		protected virtual void RegistrarScripts()
		{
		}

		private void EstablecerBo()
		{
			switch (Request.QueryString["Modo"]) {
				case "alta":
					// Creation mode starts from a fresh, empty instance.
					Session["Bo"] = FTypeBo.GetConstructor(new Type[] {}).Invoke(new object[] {});
					break;
				case "edicion":
				case "browse":
					// Any other mode value leaves Session["Bo"] as it is.
					RecuperarBo();
					break;
			}
		}

		private void RecuperarBo()
		{
			// Only LeerBd=true (case-insensitive) replaces the session object; a missing or false
			// value keeps it. Boolean.Parse throws on any other text.
			if ((Request.QueryString["LeerBd"] != null) && Boolean.Parse(Request.QueryString["LeerBd"])) {
				var LId = Int32.Parse(Request.QueryString["Id"]);
				Session["Bo"] = FTypeBo.GetConstructor(new Type[] {}).Invoke(new object[] {});
				// Id 0 leaves a blank object, and only a non-zero Id is loaded through the actions
				// control. Int32.Parse throws if Id is missing or not numeric.
				if (LId != 0) {
					FUCCapturaAcciones.CargarBo(LId);
				}
			}
		}

		private void CfgUserCtrlSinPersistencia()
		{
			FUCCapturaAcciones.LabelMensajes = LabelMensajes;
	
			// Delegate.Combine appends the handler and also works when the current value is null.
			FUCCapturaAcciones.EvntModoBrowse =
				(EventHandler)Delegate.Combine(FUCCapturaAcciones.EvntModoBrowse,
					new EventHandler(usrCtrlAcciones_EvntModoBrowse));
			FUCCapturaAcciones.EvntModoEdicion =
				(EventHandler)Delegate.Combine(FUCCapturaAcciones.EvntModoEdicion,
					new EventHandler(usrCtrlAcciones_EvntModoEdicion));
			FUCCapturaAcciones.EvntInicializarGuardar =
				(EventHandler)Delegate.Combine(FUCCapturaAcciones.EvntInicializarGuardar,
					new EventHandler(usrCtrlAcciones_EvntInicializarGuardar));
			FUCCapturaAcciones.EvntInicializarCancelarEdicion =
				(EventHandler)Delegate.Combine(FUCCapturaAcciones.EvntInicializarCancelarEdicion,
					new EventHandler(usrCtrlAcciones_EvntInicializarCancelarEdicion));
			FUCCapturaAcciones.EvntFinalizarCancelarEdicion =
				(EventHandler)Delegate.Combine(FUCCapturaAcciones.EvntFinalizarCancelarEdicion,
					new EventHandler(usrCtrlAcciones_EvntFinalizarCancelarEdicion));
			FUCCapturaAcciones.EvntFinalizarGuardar =
				(EventHandler)Delegate.Combine(FUCCapturaAcciones.EvntFinalizarGuardar,
					new EventHandler(usrCtrlAcciones_EvntFinalizarGuardar));
			FUCCapturaAcciones.EvntFinalizarEliminar =
				(EventHandler)Delegate.Combine(FUCCapturaAcciones.EvntFinalizarEliminar,
					new EventHandler(usrCtrlAcciones_EvntFinalizarEliminar));

			if (FUCBuscador != null) {
				FUCBuscador.EvntElementoSeleccionado =
					(EventHandler)Delegate.Combine(FUCBuscador.EvntElementoSeleccionado,
						new EventHandler(usrctrlBuscador_EvntElementoSeleccionado));
				FUCBuscador.EvntHacerBusqueda =
					(EventHandler)Delegate.Combine(FUCBuscador.EvntHacerBusqueda,
						new EventHandler(usrctrlBuscador_EvntHacerBusqueda));
				FUCBuscador.EvntNoHayCoincidencias =
					(EventHandler)Delegate.Combine(FUCBuscador.EvntNoHayCoincidencias,
						new EventHandler(usrctrlBuscador_EvntNoHayCoincidencias));
				FUCBuscador.EvntCancelarBusqueda =
					(EventHandler)Delegate.Combine(FUCBuscador.EvntCancelarBusqueda,
						new EventHandler(usrctrlBuscador_EvntCancelarBusqueda));
				FUCBuscador.EvntHayErrorEnBusqueda =
					(EventHandler)Delegate.Combine(FUCBuscador.EvntHayErrorEnBusqueda,
						new EventHandler(usrctrlBuscador_EvntHayErrorEnBusqueda));
			}

			// Subclasses wire extra events here, after the base subscriptions.
			CfgUserCtrlSinPersistenciaEvntAdicionalesHook();
		}

		private void usrctrlBuscador_EvntElementoSeleccionado(object sender, EventArgs e)
		{
			var LEvntArgs = (TmspEventArgs)e;
			// The first datum carries the selected element's id, passed on as text.
			ElementoBusquedaSeleccionado(LEvntArgs.Datos[0].ToString());
		}

		protected virtual void ElementoBusquedaSeleccionado(string AId)
		{
		}

		private void usrctrlBuscador_EvntCancelarBusqueda(object sender, EventArgs e)
		{
			CancelarBusquedaElemento();
		}

		protected virtual void CancelarBusquedaElemento()
		{
		}

		private void usrctrlBuscador_EvntHacerBusqueda(object sender, EventArgs e)
		{
			// Running a search and finding no matches both lead to the same display hook.
			MostrarResultadosBusqueda();
		}

		private void usrctrlBuscador_EvntNoHayCoincidencias(object sender, EventArgs e)
		{
			MostrarResultadosBusqueda();
		}

		protected virtual void MostrarResultadosBusqueda()
		{
		}

		private void usrctrlBuscador_EvntHayErrorEnBusqueda(object sender, EventArgs e)
		{
			var LEvntArgs = (TmspEventArgs)e;
			// The first datum is the error text shown in the page's message label.
			TmspMensajesWeb.Error(LabelMensajes, LEvntArgs.Datos[0].ToString());
		}

		protected virtual void CfgUserCtrlSinPersistenciaEvntAdicionalesHook()
		{
		}

		private void usrCtrlAcciones_EvntInicializarGuardar(object sender, EventArgs e)
		{
		}

		private void usrCtrlAcciones_EvntInicializarCancelarEdicion(object sender, EventArgs e)
		{
		}

		private void usrCtrlAcciones_EvntFinalizarCancelarEdicion(object sender, EventArgs e)
		{
		}

		private void usrCtrlAcciones_EvntModoBrowse(object sender, EventArgs e)
		{
		}

		private void usrCtrlAcciones_EvntModoEdicion(object sender, EventArgs e)
		{
		}

		private void usrCtrlAcciones_EvntFinalizarGuardar(object sender, EventArgs e)
		{
		}

		private void usrCtrlAcciones_EvntFinalizarEliminar(object sender, EventArgs e)
		{
		}

		protected override void SetParamsMasterPage()
		{
			FTextoBotonNav = "Regresar";
			FMostrarBotonInicio = true;

			// The "Regresar" text is kept only in browse mode.
			if (Request.QueryString["Modo"] != "browse"){
				FTextoBotonNav = String.Empty;
			}
		}

		protected virtual void InicializarPaginaActListViews()
        {
		}

		protected void ActualizaPaginaActual(string ANombreAncla, Decimal APagina)
		{
			// Expects Session["PaginaActual"] to already hold the list; setting through the
			// indexer adds the anchor if it is absent.
			var LPaginaActual = Session["PaginaActual"] as SortedList<string, Decimal>;
			LPaginaActual[ANombreAncla] = APagina;
		}

		protected Decimal GetPaginaActual(string ANombreAncla)
		{
			var LPaginaActual = Session["PaginaActual"] as SortedList<string, Decimal>;
			// Reading an anchor that was never stored throws KeyNotFoundException.
			return LPaginaActual[ANombreAncla];
		}
		
		protected void PagerCambioPagina(object ASender, string ANombreAncla)
		{
			// The list view is rebound first, and the pager counts are read after that.
			ListViewDataBind(ANombreAncla);
			ConfigurarPager(ASender, ANombreAncla);
			// Scrolls only when this anchor was flagged in the session; the flag is cleared so the
			// scroll happens once.
			if (Session["LstvwCambioPaginaAncla"] != null && Session["LstvwCambioPaginaAncla"].ToString() == ANombreAncla) {
				TmspFocoControl.MoverScroll(Page, ANombreAncla);
				Session["LstvwCambioPaginaAncla"] = null;
			}
		}

		protected virtual void ListViewDataBind(string ANombreAncla)
		{
		}

		private void ConfigurarPager(object ASender, string ANombreAncla)
		{
			var LDataPager = ASender as DataPager;
			 if(LDataPager == null || FNumPaginasXGpo <= 0) {
			 	return;
			 }			
			LinkButton LLinkButtonAnt = null;
			LinkButton LLinkButtonDesp = null;
			Decimal LPaginaActual;
			Decimal LPaginaActualSobPagerGrupo;
            Decimal LPagTotalSobPagerGrupo;

            // Relies on the pager's first and third fields each holding their link button as the
            // first child.
            LLinkButtonAnt = LDataPager.Controls[0].Controls[0] as LinkButton;
            LLinkButtonDesp = LDataPager.Controls[2].Controls[0] as LinkButton;

            // A stored page of 0 is treated as page 1.
            if (GetPaginaActual(ANombreAncla) != 0) {
			   LPaginaActual = GetPaginaActual(ANombreAncla);
			} else {
			   LPaginaActual = 1;
			}

			// When all rows fit on one page, the whole pager is hidden.
			if (LDataPager.TotalRowCount <= LDataPager.MaximumRows) {
				LDataPager.Visible = false;
				return;
			}

			LDataPager.Visible = true;
			// Ceiling of page divided by group size, giving the current group: page 7 with groups
			// of 5 gives 1.4, rounded up to group 2.
			LPaginaActualSobPagerGrupo = LPaginaActual/FNumPaginasXGpo;
			if (LPaginaActualSobPagerGrupo > Decimal.Truncate(LPaginaActualSobPagerGrupo)) {
				LPaginaActualSobPagerGrupo = Decimal.Truncate(LPaginaActualSobPagerGrupo) + 1;
			}

			// Ceiling of total pages divided by group size: 230 rows, PageSize 10 and groups of 5
			// give 4.6, rounded up to 5 groups.
			LPagTotalSobPagerGrupo = (Decimal)LDataPager.TotalRowCount/LDataPager.PageSize/FNumPaginasXGpo;
			if (LPagTotalSobPagerGrupo > Decimal.Truncate(LPagTotalSobPagerGrupo)) {
				LPagTotalSobPagerGrupo = Decimal.Truncate(LPagTotalSobPagerGrupo) + 1;
			}

            // Previous-group button is hidden in the first group.
            if (LPaginaActualSobPagerGrupo == 1) {
                LLinkButtonAnt.Visible = false;
			} else {
				LLinkButtonAnt.Visible = true;
			}

            // Next-group button is hidden in the last group.
            if (LPaginaActualSobPagerGrupo == LPagTotalSobPagerGrupo) {
				LLinkButtonDesp.Visible = false;
			} else {
                LLinkButtonDesp.Visible = true;
			}
		}

		protected override void EscribirHTMLPaginaHook2()
		{
			RedirigirAPaginaEnvioCorreo();
		}

		private void RedirigirAPaginaEnvioCorreo()
		{
			// Sends the browser to the mail page whenever the base class calls this hook.
			Response.Redirect("TmspPageCorreoCEO.aspx");
		}
	}
}
