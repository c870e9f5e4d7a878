/*
 * Builds a System.Net.Mail message from a business object and sends it through an SmtpClient set
 * up from the mailSettings configuration section. EnviarObjeto gets the mail from the factory or,
 * when there is none, casts the object itself to ImspCorreoObj. The sender comes from an
 * ImspRemitenteCorreo, which TmspPersRemitenteCorreo fills from CUENTAS_CORREO by account id.
 * After a successful send, attachment files can be deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;

namespace BrilalinComun
{
    /// <summary>
    /// Códigos de error de los módulos.
    /// </summary>
    public enum ECodigoErrorModulo
    {
        eErrorRegNoExiste = 1,
        eErrorDatosIncompletos = 3
    }

    /// <summary>
    /// Correo que se arma a partir de un objeto de negocio.
    /// </summary>
    public interface ImspCorreoObj
    {
        List<string> ArchivosAnexos { get; set; }
        string AsuntoCorreo { get; set; }
        string CuerpoCorreo { get; set; }
        bool IsBodyHtml { get; set; }
        Collection<MailAddress> Destinatarios { get; set; }
        Collection<MailAddress> DestinatariosCC { get; set; }
        Collection<MailAddress> DestinatariosBCC { get; set; }
    }

    /// <summary>
    /// Fábrica del correo de un objeto de negocio.
    /// </summary>
    public interface ImspFactoryCorreoObj
    {
        ImspCorreoObj GetInstancia(object AObj);
    }

    /// <summary>
    /// Envía por System.Net.Mail el correo de un objeto de negocio, con la configuración de correo del
    /// sitio (Web.config) y el remitente dado.
    /// </summary>
    public class TmspSenderCorreoObj
    {
        /// <summary>
        /// Null when the instance is built without a factory; EnviarObjeto checks it to choose
        /// between the factory and a direct cast.
        /// </summary>
        private readonly ImspFactoryCorreoObj FFactory;

        /// <summary>
        /// When true, every attachment path is deleted after sending. A failed send throws before
        /// that point, so the files remain.
        /// </summary>
        public bool BorraArchivosAnexos { get; set; }

        //Sin fábrica: el objeto que se envía ya es el correo
        public TmspSenderCorreoObj()
        {
        }

        public TmspSenderCorreoObj(ImspFactoryCorreoObj AFactory)
        {
            FFactory = AFactory;
        }

        public TmspSenderCorreoObj(ImspFactoryCorreoObj AFactory, int AIdCuentaCorreo) : this(AFactory)
        {
        }

        public void EnviarObjeto<T>(T AObjeto, ImspRemitenteCorreo ARemitente)
        {
            // Without a factory the object must itself implement ImspCorreoObj, or the cast throws
            // InvalidCastException.
            ImspCorreoObj lCorreo = FFactory != null ? FFactory.GetInstancia(AObjeto) : (ImspCorreoObj)AObjeto;
            // Only the To list is required; CC and BCC may be null or empty.
            if (lCorreo.Destinatarios == null || lCorreo.Destinatarios.Count == 0)
                throw new TmspException("No hay una dirección de correo válida para enviar el documento.",
                    (int)ECodigoErrorModulo.eErrorDatosIncompletos, "TmspSenderCorreoObj");
            using (MailMessage lMensaje = new MailMessage())
            {
                // MailAddress throws FormatException if the sender address is empty or malformed.
                lMensaje.From = new MailAddress(ARemitente.SMTPCorreoRemitente, ARemitente.SMTPNombreRemitente);
                AgregarDirecciones(lMensaje.To, lCorreo.Destinatarios);
                AgregarDirecciones(lMensaje.CC, lCorreo.DestinatariosCC);
                AgregarDirecciones(lMensaje.Bcc, lCorreo.DestinatariosBCC);
                lMensaje.Subject = lCorreo.AsuntoCorreo;
                // A null body becomes an empty string; the subject is passed on as it is.
                lMensaje.Body = lCorreo.CuerpoCorreo ?? string.Empty;
                lMensaje.IsBodyHtml = lCorreo.IsBodyHtml;
                if (lCorreo.ArchivosAnexos != null)
                {
                    // Each Attachment opens its file, so a missing path throws before anything is
                    // sent.
                    foreach (string lArchivo in lCorreo.ArchivosAnexos)
                        lMensaje.Attachments.Add(new Attachment(lArchivo));
                }
                // The send happens inside the using block, so the message and the file handles of
                // its attachments are released before the deletion below.
                CrearClienteSmtp().Send(lMensaje);
            }
            if (BorraArchivosAnexos && lCorreo.ArchivosAnexos != null)
            {
                foreach (string lArchivo in lCorreo.ArchivosAnexos)
                    File.Delete(lArchivo);
            }
        }

        //Mono no aplica por sí mismo la sección system.net/mailSettings/smtp al cliente
        private static SmtpClient CrearClienteSmtp()
        {
            SmtpClient lCliente = new SmtpClient();
            SmtpSection lConfig = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            // Without the section, the client keeps its own defaults.
            if (lConfig == null)
                return lCliente;
            lCliente.DeliveryMethod = lConfig.DeliveryMethod;
            lCliente.PickupDirectoryLocation = lConfig.SpecifiedPickupDirectory.PickupDirectoryLocation;
            // Host, port, SSL and credentials are copied only when a host is configured. Default
            // credentials win over a user name, and a blank user name sets no credentials.
            if (!string.IsNullOrEmpty(lConfig.Network.Host))
            {
                lCliente.Host = lConfig.Network.Host;
                lCliente.Port = lConfig.Network.Port;
                lCliente.EnableSsl = lConfig.Network.EnableSsl;
                if (lConfig.Network.DefaultCredentials)
                    lCliente.UseDefaultCredentials = true;
                else if (!string.IsNullOrEmpty(lConfig.Network.UserName))
                    lCliente.Credentials = new NetworkCredential(lConfig.Network.UserName, lConfig.Network.Password);
            }
            return lCliente;
        }

        /// <summary>
        /// A null collection is allowed and adds nothing.
        /// </summary>
        private static void AgregarDirecciones(MailAddressCollection ADestino, Collection<MailAddress> ADirecciones)
        {
            if (ADirecciones == null)
                return;
            foreach (MailAddress lDireccion in ADirecciones)
                ADestino.Add(lDireccion);
        }
    }

    /// <summary>
    /// Cuenta de correo del remitente (tabla CUENTAS_CORREO de la empresa).
    /// </summary>
    public class TmspPersRemitenteCorreo : TmspPersistor
    {
        private readonly ImspRemitenteCorreo FRemitente;

        public TmspPersRemitenteCorreo(ImspRemitenteCorreo ARemitente)
        {
            FRemitente = ARemitente;
            SetSesion("Empresa");
        }

        /// <summary>
        /// Overrides the id-based load. A missing account throws eErrorRegNoExiste instead of
        /// leaving the sender blank.
        /// </summary>
        public override void Recuperar(int AId)
        {
            FSesionBD.SetQuery("SELECT NOMBRE_REMITENTE, CORREO_REMITENTE FROM CUENTAS_CORREO WHERE CUENTA_CORREO_ID = @CUENTA_CORREO_ID");
            FSesionBD.SetQueryParamAsId("CUENTA_CORREO_ID", AId);
            System.Data.DataTable lTabla = FSesionBD.EjecutarQueryVista();
            if (lTabla.Rows.Count == 0)
                throw new TmspException("La cuenta de correo del remitente no está registrada.",
                    (int)ECodigoErrorModulo.eErrorRegNoExiste, "TmspPersRemitenteCorreo");
            FRemitente.SMTPNombreRemitente = lTabla.Rows[0]["NOMBRE_REMITENTE"].ToString();
            FRemitente.SMTPCorreoRemitente = lTabla.Rows[0]["CORREO_REMITENTE"].ToString();
        }
    }
}
