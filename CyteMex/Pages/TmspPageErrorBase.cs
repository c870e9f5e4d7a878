/*
 * Displays the error page that other pages redirect to, with the text chosen by the IdError query
 * value. It derives from Page rather than TmspPage, so it adds no history entry and does no
 * master-page setup. Page_Load binds the subclass's view and brands it with the NombreApp setting.
 * IdError "1" marks an ASP.NET exception that TmspPage.Page_Error logged to disk. For that case
 * the log file named in ErrorLog is read back from the CarpetaErrores folder and shown, and the
 * server error is cleared. Listed HTTP codes show a fixed description, and a missing IdError shows
 * a generic message.
 */
using System;
using System.IO;
using System.Configuration;
using System.Web;
using System.Web.UI;
using BrilalinComun;

namespace CyteMex.Pages
{
	public abstract class TmspPageErrorBase : System.Web.UI.Page
	{
		protected ImspVistaError FVistaError;

		protected abstract ImspVistaError GetView();
		protected void Page_Load(object sender, System.EventArgs e)
		{
			AttachView();

			// If NombreApp is absent, the view keeps whatever its markup already contains.
			string NombreApp = System.Configuration.ConfigurationManager.AppSettings["NombreApp"];
			//Si existe el AppSettings entonces cambiar las variables
			if (NombreApp != null)
			{
				FVistaError.HtmlGenericControlNombreSistema.InnerHtml = NombreApp;
				FVistaError.HtmlAnchorRegreso.InnerHtml = "Regresar a página principal de " + NombreApp;
			}

			//Mostrar Descripción del error
			if (Request.QueryString["IdError"] != null) 
			{
				// Codes not listed here, such as "500", fall through to "Error no manejado.".
				switch (Request.QueryString["IdError"])
				{
						//Mostrar error de ASP.net
					case "1":
						HttpContext context = HttpContext.Current;
						MostrarErrorAspNet();
						// Runs after the log has been shown, so the pending exception no longer
						// counts as unhandled for this request.
						context.Server.ClearError();
						break;

					case "400":
						MostrarErrorHTTP("No se puede resolver la solicitud."); break;
					case "401":
						MostrarErrorHTTP("No está autorizado a ver esta página."); break;
					case "403":
						MostrarErrorHTTP("No tiene acceso a esta página.<br />Por favor regístrese en la página de inicio."); break;
					case "404":
						MostrarErrorHTTP("No se encontró la página."); break;
					case "405":
						MostrarErrorHTTP("Verbo HTTP utilizado para acceder a esta página no está permitido."); break;
					case "406":
						MostrarErrorHTTP("Navegador del cliente no acepta el tipo MIME de la página solicitada."); break;
					case "407":
						MostrarErrorHTTP("Autenticación de proxy inicial requerida por el servidor Web."); break;
					case "410":
						MostrarErrorHTTP("El archivo ha sido eliminado."); break;
					case "412":
						MostrarErrorHTTP("Requisito establecido por el cliente falló cuando se evaluó en el servidor Web."); break;
					case "414":
						MostrarErrorHTTP("Solicitud de URL es demasiado grande y por lo tanto inaceptable en el servidor Web."); break;
					case "501":
						MostrarErrorHTTP("Los valores del encabezado especifican una configuración que no está implementada."); break;
					case "502":
						MostrarErrorHTTP("El Servidor Web recibió una respuesta no válida mientras actuaba como un gateway o servidor proxy."); break;
					default:
						FVistaError.HtmlGenericControlMensajeError.InnerHtml = "Error no manejado."; break;
				}
			}
			else
			{
				FVistaError.HtmlGenericControlMensajeError.InnerHtml = "No se pudo recuperar una descripción del error.";
			}
		}

        private void AttachView()
        {
            FVistaError = GetView();
        }

		#region Funciones Privadas
		private void MostrarErrorHTTP(string ADescripcion)
		{
			// For example, IdError=404 gives "Código de error HTTP: 404<br />No se encontró la
			// página.".
			FVistaError.HtmlGenericControlMensajeError.InnerHtml = "Código de error HTTP: " +  Request.QueryString["IdError"] + "<br />";
			FVistaError.HtmlGenericControlMensajeError.InnerHtml += ADescripcion;
		}

		private void MostrarErrorAspNet()
		{
			// The log text is HTML-encoded before newlines become "<br />", so its content
			// displays as text while its line breaks are kept.
			string lArchivo = HttpUtility.UrlDecode(Request.QueryString["ErrorLog"]);

			//Recuperar descripcion en el archivo
			FVistaError.HtmlGenericControlMensajeError.InnerHtml = HttpUtility.HtmlEncode(RecuperarDescripcionError(lArchivo)).Replace(System.Environment.NewLine, "<br />");
			FVistaError.HtmlGenericControlMensajeError.InnerHtml += "<br /><br />";
			FVistaError.HtmlGenericControlMensajeError.InnerHtml += "Este error ha sido registrado en: " + HttpUtility.HtmlEncode(lArchivo);
		}

		private string RecuperarDescripcionError(string AArchivo)
		{
			// Reached when the request has no ErrorLog value.
			if (AArchivo == null)
			{
				return "No se pudo recuperar la descripción del error";
			}

			string lCarpetaErrores = System.Configuration.ConfigurationManager.AppSettings["CarpetaErrores"];
			// Only the file-name part of ErrorLog is kept. A full path such as
			// C:\app\Errores\x.log becomes x.log, so the file is always looked up directly inside
			// CarpetaErrores.
			lCarpetaErrores = Path.Combine(Request.PhysicalApplicationPath, lCarpetaErrores);

			//Solo se leen archivos dentro de la carpeta de errores
			StreamReader  lSr = new StreamReader(Path.Combine(lCarpetaErrores, Path.GetFileName(AArchivo)));
			// Reads the whole log that GuardarErrorEnDisco wrote, including date, URL, source,
			// message, stack and user.
			string lDescripcion = lSr.ReadToEnd();
			lSr.Close();

			return lDescripcion;
		}
		#endregion
	}
}
