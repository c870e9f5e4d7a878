using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrilalinComun.TmspCommon;

namespace BrilalinComun
{
    /// <summary>
    /// Vista de la página de correo (TmspPageCorreo): los controles que la página llena y lee.
    /// </summary>
    public interface ImspVistaCorreo
    {
        Button BotonAceptarErrorPreferencias { get; }
        Panel PanelControlesCorreo { get; }
        Panel PanelErrorPreferencias { get; }
        Label LabelMensajes { get; }
        TextBox TextBoxPara { get; }
        LinkButton LinkButtonRemitente { get; }
        Label LabelNombreRemitente { get; }
        TextBox TextBoxNombreRemitente { get; }
        Label LabelDireccionRemitente { get; }
        TextBox TextBoxDireccionRemitente { get; }
        TextBox TextBoxAsunto { get; }
        Label LabelAdjuntoDesc { get; }
        Label LabelAdjunto { get; }
        TextBox TextBoxCuerpo { get; }
        Button BotonEnviar { get; }
        /// <summary>
        /// HTML input variants sit alongside the server buttons for sending and cancelling.
        /// </summary>
        HtmlInputButton BotonHTMLEnviar { get; }
        Button Cancelar { get; }
        HtmlInputButton BotonHTMLCancelar { get; }
        /// <summary>
        /// Settable so the page can wire its handlers.
        /// </summary>
        EventHandler EvntEnviar { get; set; }
        EventHandler EvntCancelar { get; set; }
        EventHandler EvntAceptarErrorPreferencias { get; set; }
        EventHandler EvntToggleRemitente { get; set; }
    }

    /// <summary>
    /// Correo ya armado: destinatarios, asunto, cuerpo y anexos.
    /// </summary>
    public class TmspCorreo : ImspCorreoObj
    {
        /// <summary>
        /// TmspPersDatosPageCorreo.Recuperar replaces a null list with an empty one.
        /// </summary>
        public List<string> ArchivosAnexos { get; set; }
        public string AsuntoCorreo { get; set; }
        public string CuerpoCorreo { get; set; }
        public bool IsBodyHtml { get; set; }
        /// <summary>
        /// Recipients are MailAddress objects, so the address format was already checked when they
        /// were built.
        /// </summary>
        public Collection<MailAddress> Destinatarios { get; set; }
        public Collection<MailAddress> DestinatariosCC { get; set; }
        public Collection<MailAddress> DestinatariosBCC { get; set; }
    }

    /// <summary>
    /// Remitente de un correo.
    /// </summary>
    public class TmspRemitenteCorreo : ImspRemitenteCorreo
    {
        public string SMTPNombreRemitente { get; set; }
        public string SMTPCorreoRemitente { get; set; }
    }

    /// <summary>
    /// Correo que la página de correo propone: lo arma la fábrica del objeto que se envía. La página
    /// que abre TmspPageCorreo lo deja en Session["PersDatosCorreo"].
    /// </summary>
    [Serializable]
    public class TmspPersDatosPageCorreo
    {
        /// <summary>
        /// The class is Serializable for Session, so the factory and the object it holds must be
        /// serializable too.
        /// </summary>
        private readonly ImspFactoryCorreoObj FFactory;
        private readonly object FObjeto;
        private ImspCorreoObj FCorreo;

        public TmspPersDatosPageCorreo(ImspFactoryCorreoObj AFactory, object AObjeto)
        {
            FFactory = AFactory;
            FObjeto = AObjeto;
        }

        //El correo se arma una vez: sus anexos se generan al armarlo
        public ImspCorreoObj Recuperar()
        {
            // Later calls return the cached instance even if FObjeto has since changed.
            if (FCorreo == null)
                FCorreo = FFactory.GetInstancia(FObjeto);
            // Callers always get a non-null attachment list.
            if (FCorreo.ArchivosAnexos == null)
                FCorreo.ArchivosAnexos = new List<string>();
            return FCorreo;
        }
    }

    /// <summary>
    /// Remitente que el usuario usó la última vez, en sus opciones (tabla OPCIONES de la empresa):
    /// el nombre en NombreValorRegistry y la dirección en NombreValorRegistry + "Correo".
    /// </summary>
    [Serializable]
    public class TmspPersDatosRemitentePageCorreo
    {
        public TmspSessionType TipoRegistry { get; set; }
        public string LlaveRegistry { get; set; }
        public string NombreValorRegistry { get; set; }

        public TmspRemitenteCorreo Recuperar()
        {
            // Both options are read through the Empresa session.
            TmspPersistorOpcion lPersistor = new TmspPersistorOpcion(TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa"));
            TmspOpcion lNombre = new TmspOpcion(LlaveRegistry, NombreValorRegistry);
            TmspOpcion lDireccion = new TmspOpcion(LlaveRegistry, NombreValorRegistry + "Correo");
            lPersistor.Recuperar(lNombre);
            lPersistor.Recuperar(lDireccion);
            // Missing values become empty strings, so neither field is ever null.
            return new TmspRemitenteCorreo { SMTPNombreRemitente = lNombre.ValorString ?? string.Empty, SMTPCorreoRemitente = lDireccion.ValorString ?? string.Empty };
        }

        /// <summary>
        /// Writes the name and then the address, under the same two option names that Recuperar
        /// reads.
        /// </summary>
        public void Guardar(ImspRemitenteCorreo ARemitente)
        {
            TmspPersistorOpcion lPersistor = new TmspPersistorOpcion(TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa"));
            lPersistor.Guardar(new TmspOpcion(LlaveRegistry, NombreValorRegistry) { ValorString = ARemitente.SMTPNombreRemitente });
            lPersistor.Guardar(new TmspOpcion(LlaveRegistry, NombreValorRegistry + "Correo") { ValorString = ARemitente.SMTPCorreoRemitente });
        }
    }
}
