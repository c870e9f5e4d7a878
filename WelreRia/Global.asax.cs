using System;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Runtime.InteropServices;
using System.Text;
using BrilalinComun;
using CyteMex;

namespace WelreRia {
    /// <summary>
    /// Permite configurar todo lo que se quiera ejecutar en el momento que el
    /// website comienza, finaliza, ocurre un error, un usuario se conecta 
    /// o desconecta.
    /// </summary>
    public class Global : System.Web.HttpApplication {
        /// <summary>
        /// The StringBuilder is marshalled as a writable buffer the native Logout can fill.
        /// </summary>
        [DllImport("ApiMspLicWeb.dll", EntryPoint = "Logout", SetLastError = true)]
        public static extern int Logout(string AUsuario, StringBuilder AError);

        protected void Application_Start(object sender, EventArgs e) {
        }

        protected void Session_Start(object sender, EventArgs e) {
        }

        protected void Application_BeginRequest(object sender, EventArgs e) {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e) {
        }

        /// <summary>
        /// Removes the filter stream from the response.
        /// </summary>
        /// <param name="sender">Object que manda a llamar.</param>
        /// <param name="e">Eventual arguments.</param>
        protected void Application_Error(object sender, EventArgs e) {
            // Drops the compression filter so error output is not written through the deflate or
            // gzip stream installed in Application_PreRequestHandlerExecute.
            HttpApplication appInContext = sender as HttpApplication;

            if (appInContext.Response != null) {
                appInContext.Response.Filter = null;
            }
        }

        protected void Application_Disposed(object sender, EventArgs e) {
        }        

        /// <summary>
        /// Session_End is raised only with in-process session state. In other modes this cleanup
        /// does not run.
        /// </summary>
        protected void Session_End(object sender, EventArgs e) {
            // The capacity of 250 sets the size of the buffer handed to the native call.
            StringBuilder lError = new StringBuilder(250);

            // Si el usuario existe, efectúa el logout.
            // Se encarga de liberar las licencias que el Usuario estaba usando.
            if (Session["Usuario"] != null) {
                Logout((Session["Usuario"] as TmspBoUsuario).Nombre, lError);
            }

            // Limpia la lista de bds
            if (Session["ListaBDs"] != null) {
                (Session["ListaBDs"] as TmspListaSesionesBD).DesconectarSesiones();
            }
        }

        protected void Application_End(object sender, EventArgs e) {
        }

        /// <summary>
        /// Enables response compression if is posible.
        /// </summary>
        /// <param name="sender">Caller object.</param>
        /// <param name="e">Eventual arguments.</param>
        private void Application_PreRequestHandlerExecute(object sender, EventArgs e) {
            // Configura la compresión del response
            HttpApplication app = sender as HttpApplication;
            string acceptEncoding = app.Request.Headers["Accept-Encoding"];
            // The compressor wraps the filter already installed, so output still passes through
            // it.
            Stream prevUncompressedStream = app.Response.Filter;
            // Only pages and SyncSessionlessHandler responses are compressed. ASP.NET AJAX
            // requests, marked by the X-MicrosoftAjax header, are always left uncompressed.
            if (!(app.Context.CurrentHandler is System.Web.UI.Page ||
                app.Context.CurrentHandler.GetType().Name == "SyncSessionlessHandler")
                || app.Request["HTTP_X_MICROSOFTAJAX"] != null)
                return;
            if (string.IsNullOrEmpty(acceptEncoding))
                return;
            // Lowercased so the "deflate" and "gzip" checks ignore case.
            acceptEncoding = acceptEncoding.ToLower();
            // Deflate wins when both encodings are offered. "*" accepts any encoding and gets
            // deflate.
            if (acceptEncoding.Contains("deflate") || acceptEncoding == "*") {
                // deflate
                app.Response.Filter = new
                    System.IO.Compression.DeflateStream(
                 prevUncompressedStream,
                  System.IO.Compression.CompressionMode.Compress);
                // The header must match the filter chosen above, or the client cannot decode the
                // body.
                app.Response.AppendHeader(
                   "Content-Encoding", "deflate");
            }
            else if (acceptEncoding.Contains("gzip")) {
                // gzip
                app.Response.Filter = new
                  System.IO.Compression.GZipStream(
                   prevUncompressedStream,
                    System.IO.Compression.CompressionMode.Compress);
                app.Response.AppendHeader(
                   "Content-Encoding", "gzip");
            }
        }
    }
}
