/*
 * Base class for pages that send a mail message through a view that a subclass supplies. Each load
 * gets the view, subscribes to its events and guards both send and cancel buttons against double
 * clicks. The first request checks that the company's SMTP host preference exists; if it does not,
 * only the error panel is shown. Otherwise the fields are filled from the mail data and sender
 * data kept in session. Sending validates and normalises addresses, sends, saves the sender
 * details, deletes the attachment files, clears the session entries and returns to the previous
 * page; cancelling does the same cleanup without sending.
 */
using System;
using System.Net.Mail;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrilalinComun;

namespace CyteMex.Pages
{
	public abstract class TmspPageCorreo : TmspPage
	{
		/// <summary>
		/// Assigned by AttachView at the start of every load; every other member reads it.
		/// </summary>
		protected ImspVistaCorreo FVistaCorreo;

		protected abstract ImspVistaCorreo GetView();

		protected override void Page_Load_Hook(object sender, EventArgs e)
		{
			// Must run first, because everything after it reads FVistaCorreo.
			AttachView();

			var LBotonesConClick = new List<Button>{
													FVistaCorreo.BotonEnviar,
													FVistaCorreo.Cancelar
												};

			var LBotonesHtmlConClick = new List<HtmlInputButton>{
															FVistaCorreo.BotonHTMLEnviar,
															FVistaCorreo.BotonHTMLCancelar
														};

			TmspDeshabilitaDobleClick.DeshabilitarDobleClickBtn(LBotonesConClick,
				LBotonesHtmlConClick);

			// Fields are filled only on the first request; on postbacks the handlers work with
			// whatever the user typed.
			if (!IsPostBack) {
				if (!ExistenPreferenciasCorreo()) {
					MostrarPanelErrorPreferencias();
					// Returning here leaves the mail controls panel hidden.
					return;
				}

				MostrarPanelControlesCorreo();
				LlenarControles();
				TmspFocoControl.EstablecerFocoControl(FVistaCorreo.TextBoxPara, Page);
			}
		}

		private void MostrarPanelErrorPreferencias()
		{
			FVistaCorreo.PanelErrorPreferencias.Visible = true;
			FVistaCorreo.PanelControlesCorreo.Visible = false;
			SetMensajeError(FVistaCorreo.LabelMensajes, "No se ha indicado la conexión al "
				+ "servidor de correo de la empresa. Indíquela en la Administración del "
				+ "sistema.");
		}

		private void MostrarPanelControlesCorreo()
		{
			FVistaCorreo.PanelErrorPreferencias.Visible = false;
			FVistaCorreo.PanelControlesCorreo.Visible = true;
		}

		private bool ExistenPreferenciasCorreo()
		{
			// Reads the SMTP_HOST option under \PreferenciasEmpresa for the company held in
			// session.
			var LOpcion = new TmspOpcion("\\PreferenciasEmpresa", "SMTP_HOST");
			var LPersistorOpcion = new TmspPersistorOpcion(TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa"));
			try {
				LPersistorOpcion.Recuperar(LOpcion);
				// An empty value and a TmspException both count as "not configured".
				if (String.IsNullOrEmpty(LOpcion.ValorString)) {
					return false;
				}
			} catch (TmspException) {
				return false;
			}
			return true;
		}

		private void LlenarControles()
		{
			var LDatosDestinatario = GetPersDatosRemitentePageCorreo().Recuperar();
			var LCorreo = GetPersDatosPageCorreo().Recuperar();

			string LDestinatarios = String.Empty;
			// Addresses are joined with ";" and the trailing separator is removed: two addresses
			// give "a@x;b@y".
			if ((LCorreo.Destinatarios != null) && (LCorreo.Destinatarios.Count > 0)) {
				foreach (MailAddress LDestinatario in LCorreo.Destinatarios) {
					LDestinatarios += LDestinatario + ";";
				}
				FVistaCorreo.TextBoxPara.Text = LDestinatarios.Substring(0, LDestinatarios.Length - 1);
			}

			FVistaCorreo.TextBoxNombreRemitente.Text = LDatosDestinatario.SMTPNombreRemitente;
			FVistaCorreo.TextBoxDireccionRemitente.Text = LDatosDestinatario.SMTPCorreoRemitente;
			FVistaCorreo.TextBoxAsunto.Text = LCorreo.AsuntoCorreo;
			FVistaCorreo.TextBoxCuerpo.Text = LCorreo.CuerpoCorreo;
			if ((LCorreo.ArchivosAnexos != null) && (LCorreo.ArchivosAnexos.Count > 0)) {
				// Only the first attachment is shown, by file name without its path.
				FVistaCorreo.LabelAdjunto.Text = Path.GetFileName(LCorreo.ArchivosAnexos[0]);
			}

			// When a sender address is already known, the sender fields start collapsed.
			if (!String.IsNullOrEmpty(FVistaCorreo.TextBoxDireccionRemitente.Text.Trim())) {
				OcultarDatosRemitente();
			}

			if (String.IsNullOrEmpty(FVistaCorreo.LabelAdjunto.Text.Trim())) {
				FVistaCorreo.LabelAdjuntoDesc.Visible = false;
				FVistaCorreo.LabelAdjunto.Visible = false;
			} else {
				FVistaCorreo.LabelAdjuntoDesc.Visible = true;
				FVistaCorreo.LabelAdjunto.Visible = true;
			}
		}

		private void GuardarPreferencias()
		{
			var LDatosRemitente = new TmspRemitenteCorreo {
				SMTPNombreRemitente = FVistaCorreo.TextBoxNombreRemitente.Text,
				SMTPCorreoRemitente = FVistaCorreo.TextBoxDireccionRemitente.Text
			};
			// Sender name and address are stored through the same persistor that LlenarControles
			// reads from.
			GetPersDatosRemitentePageCorreo().Guardar(LDatosRemitente);

			var LCorreoOrig = new TmspCorreo {
				Destinatarios = StringAListaDirecciones(FVistaCorreo.TextBoxPara),
				AsuntoCorreo = FVistaCorreo.TextBoxAsunto.Text,
				CuerpoCorreo = FVistaCorreo.TextBoxCuerpo.Text,
				ArchivosAnexos = GetPersDatosPageCorreo().Recuperar().ArchivosAnexos
			};
		}

		private Collection<MailAddress> StringAListaDirecciones(TextBox ATextBox)
		{
			Collection<MailAddress> LMailAddressColl = new Collection<MailAddress>();
			// Each ";" piece becomes a MailAddress, whose constructor throws on empty or malformed
			// text; EnviarCorreo calls this only after ValidarDatos has cleaned the field.
			foreach (string LDestinatario in ATextBox.Text.Trim().Split(';')) {
				LMailAddressColl.Add(new MailAddress(LDestinatario));
			}
			return LMailAddressColl;
		}

		private bool ValidarDatos()
		{
			OcultarMensaje(FVistaCorreo.LabelMensajes);

			// Trimmed and lowercased values are written back, so the user sees the normalised
			// text.
			FVistaCorreo.TextBoxPara.Text = FVistaCorreo.TextBoxPara.Text.Trim().ToLower();
			FVistaCorreo.TextBoxDireccionRemitente.Text = FVistaCorreo.TextBoxDireccionRemitente.Text.Trim().ToLower();

			// Empty entries are dropped before the empty check; ";;" becomes empty and is rejected
			// as missing.
			FVistaCorreo.TextBoxPara.Text = DepurarDireccionesEmail(FVistaCorreo.TextBoxPara.Text);
			if(String.IsNullOrEmpty(FVistaCorreo.TextBoxPara.Text.Trim())) {
				TmspMensajesWeb.Error(FVistaCorreo.LabelMensajes,
								  "La dirección del destinatario no ha sido indicada.");
				TmspFocoControl.EstablecerFocoControl(FVistaCorreo.TextBoxPara, Page);
				return false;
			}
			string[] LDireccionesPara = FVistaCorreo.TextBoxPara.Text.Trim().Split(';');
			if(!ValidarFormatoDirEmail(LDireccionesPara )) {
				TmspMensajesWeb.Error(FVistaCorreo.LabelMensajes,
								  "La dirección del destinatario no es válida.");
				TmspFocoControl.EstablecerFocoControl(FVistaCorreo.TextBoxPara, Page);
				return false;
			}

			// The sender field goes through the same cleaning, and each of its ";" pieces is
			// validated separately.
			FVistaCorreo.TextBoxDireccionRemitente.Text = DepurarDireccionesEmail(FVistaCorreo.TextBoxDireccionRemitente.Text);
			if(String.IsNullOrEmpty(FVistaCorreo.TextBoxDireccionRemitente.Text.Trim())) {
				TmspMensajesWeb.Error(FVistaCorreo.LabelMensajes,
								   "La dirección del remitente no ha sido indicada.");
				TmspFocoControl.EstablecerFocoControl(FVistaCorreo.TextBoxDireccionRemitente, Page);
				return false;
			}
			string[] LDireccionRemitente = FVistaCorreo.TextBoxDireccionRemitente.Text.Trim().Split(';');

			if(!ValidarFormatoDirEmail(LDireccionRemitente)) {
				TmspMensajesWeb.Error(FVistaCorreo.LabelMensajes,
								      "La dirección del remitente no es válida.");
				TmspFocoControl.EstablecerFocoControl(FVistaCorreo.TextBoxDireccionRemitente, Page);
				return false;
			}
			return true;
		}

		private string DepurarDireccionesEmail(string ADirecciones)
		{
			// Example: "a@x;;b@y;" gives "a@x;b@y". Only empty pieces are dropped, so a piece of
			// spaces stays and later fails the format check.
			var LDirecciones = ADirecciones.Trim().Split(';');
			var LDireccionesDepurado = String.Empty;
			foreach(string LDireccion in LDirecciones) {
				if(!String.IsNullOrEmpty(LDireccion)) {
					LDireccionesDepurado += LDireccion + ";";
				}
			}
            if (!String.IsNullOrEmpty(LDireccionesDepurado)) {
				LDireccionesDepurado = LDireccionesDepurado.Substring(0, LDireccionesDepurado.Length - 1);
            }
			return LDireccionesDepurado;
		}

		private bool ValidarFormatoDirEmail(IEnumerable<string> ADirecciones)
		{
			// Returns false at the first address that MailAddress rejects; callers pass Split
			// results, which always have at least one element.
			foreach(string LDireccion in ADirecciones) {
				try {
					var address = new MailAddress(LDireccion);
				} catch(Exception) {
					return false;
				}
			}
			return true;
		}

		private void AttachView()
		{
			// Each load asks the subclass for the view again before subscribing to its events.
			FVistaCorreo = GetView();
			FVistaCorreo.EvntEnviar =
				(EventHandler)Delegate.Combine(FVistaCorreo.EvntEnviar,
					new EventHandler(EnviarSelected));
			FVistaCorreo.EvntCancelar =
				(EventHandler)Delegate.Combine(FVistaCorreo.EvntCancelar,
					new EventHandler(CancelarSelected));
			FVistaCorreo.EvntAceptarErrorPreferencias =
				(EventHandler)Delegate.Combine(FVistaCorreo.EvntAceptarErrorPreferencias,
					new EventHandler(AceptarErrorPreferenciasSelected));
			FVistaCorreo.EvntToggleRemitente =
				(EventHandler)Delegate.Combine(FVistaCorreo.EvntToggleRemitente,
					new EventHandler(ToggleRemitenteSelected));
		}

		protected virtual TmspPersDatosPageCorreo GetPersDatosPageCorreo()
		{
			// The cast yields null when the session entry is absent; BorrarArchivosAnexos checks
			// for that.
			return (TmspPersDatosPageCorreo)Session["PersDatosCorreo"];
		}

		protected virtual TmspPersDatosRemitentePageCorreo GetPersDatosRemitentePageCorreo()
		{
			// The session persistor is used only when the query string has paramremitente and the
			// session holds one. Otherwise the sender data comes from HKCU under a key built from
			// system and user name, value "NombreRemitente".
			if((Request.QueryString["paramremitente"] != null) && (Session["PersDatosRemitente"] != null)) {
				return (TmspPersDatosRemitentePageCorreo)Session["PersDatosRemitente"];
			}
			return new TmspPersDatosRemitentePageCorreo {
				TipoRegistry = TmspCommon.TmspSessionType.Hkcu,
				LlaveRegistry = "\\" + TmspStrgyVarGlobales.GetInstancia().Sistema + "\\" +
				TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre + "\\PreferenciasCorreo",
				NombreValorRegistry = "NombreRemitente",
			};
		}

		protected override void SetParamsMasterPage()
		{
			FMostrarBotonNav = false;
			FMostrarBotonInicio = false;

			FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema + " - " +
							TmspStrgyVarGlobales.GetInstancia().Empresa;
			FMostrarLogo = false;
			TextoPathUbicacion = "Enviar correo";

			// Names longer than 9 characters are cut: a 12-character name shows 9 characters plus
			// "...".
			if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9) {
				TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
			} else {
				TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
			}
		}

		protected void EnviarSelected(object sender, EventArgs e)
		{
			// On failure the page stays with its error message, and no cleanup happens.
			if (!EnviarCorreo()) {
				return;
			}
			BorrarArchivosAnexos();
			BorrarVariablesSesion();
			RegresarPaginaAnterior();
		}

		protected void CancelarSelected(object sender, EventArgs e)
		{
			// Send is disabled before the attachments and session data are removed.
			FVistaCorreo.BotonEnviar.Enabled = false;
			BorrarArchivosAnexos();
			BorrarVariablesSesion();
			RegresarPaginaAnterior();
		}

		private bool EnviarCorreo()
		{
			OcultarMensaje(FVistaCorreo.LabelMensajes);

			if (!ValidarDatos()) {
				return false;
			}

			var LRemitenteCorreo = new TmspRemitenteCorreo {
				SMTPNombreRemitente = FVistaCorreo.TextBoxNombreRemitente.Text,
				SMTPCorreoRemitente = FVistaCorreo.TextBoxDireccionRemitente.Text
			};
			var LCorreo = new TmspCorreo {
				Destinatarios = StringAListaDirecciones(FVistaCorreo.TextBoxPara),
				AsuntoCorreo = FVistaCorreo.TextBoxAsunto.Text,
				CuerpoCorreo = FVistaCorreo.TextBoxCuerpo.Text,
				ArchivosAnexos = GetPersDatosPageCorreo().Recuperar().ArchivosAnexos
			};
			var LSenderCorreoObj = new TmspSenderCorreoObj {
				BorraArchivosAnexos = false,
			};

			try {
				LSenderCorreoObj.EnviarObjeto(LCorreo, LRemitenteCorreo);
			} catch (TmspException ex) {
				SetMensajeError(FVistaCorreo.LabelMensajes, ex.MessageBrilalin);
				return false;
			}
			// Sender preferences are saved only after a successful send.
			GuardarPreferencias();
			return true;
		}

		private void BorrarArchivosAnexos()
		{
			if (GetPersDatosPageCorreo() == null) {
				return;
			}
			// Deletes each attachment file from disk, using the paths held in the session mail
			// data.
			foreach (string LArchivo in GetPersDatosPageCorreo().Recuperar().ArchivosAnexos) {
				File.Delete(LArchivo);
			}
		}

		private void BorrarVariablesSesion()
		{
			// Both entries are cleared, so the page needs fresh session data the next time it
			// opens.
			Session["PersDatosCorreo"] = null;
			Session["PersDatosRemitente"] = null;
		}

		protected void AceptarErrorPreferenciasSelected(object sender, EventArgs e)
		{
			RegresarPaginaAnterior();
		}

		protected void ToggleRemitenteSelected(object sender, EventArgs e)
		{
			// The link text's last character is the toggle marker: "+" means collapsed. Expanding
			// shows the fields and replaces that character with "-".
			if (FVistaCorreo.LinkButtonRemitente.Text.IndexOf("+", StringComparison.CurrentCulture) >= 0) {
				FVistaCorreo.TextBoxNombreRemitente.Visible = true;
				FVistaCorreo.TextBoxDireccionRemitente.Visible = true;
				FVistaCorreo.LabelNombreRemitente.Visible = true;
				FVistaCorreo.LabelDireccionRemitente.Visible = true;

				FVistaCorreo.LinkButtonRemitente.Text =
					FVistaCorreo.LinkButtonRemitente.Text.Substring(0,
						FVistaCorreo.LinkButtonRemitente.Text.Length - 1) + "-";
			} else {
				OcultarDatosRemitente();
			}
		}

		private void OcultarDatosRemitente()
		{
			FVistaCorreo.TextBoxNombreRemitente.Visible = false;
			FVistaCorreo.TextBoxDireccionRemitente.Visible = false;
			FVistaCorreo.LabelNombreRemitente.Visible = false;
			FVistaCorreo.LabelDireccionRemitente.Visible = false;

			// Replaces the last character with "+", the marker for collapsed.
			FVistaCorreo.LinkButtonRemitente.Text =
				FVistaCorreo.LinkButtonRemitente.Text.Substring(0, FVistaCorreo.LinkButtonRemitente.Text.Length - 1) + "+";
		}
	}
}
