/*
 * Static page methods that Ajax clients call to produce text tickets, either for the visit held in
 * session or for an order or a collection loaded by id. Each method first purges old files in the
 * configured temporary folder. It then builds a file name from the current user name and a
 * timestamp, and has the business object write the ticket there. It returns a GenTicketResponse
 * holding either a relative link and download name, or an error message. BorrarArchivosAnteriores
 * is the cleanup shared by all three.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using BrilalinComun;
using System.IO;
using JalreVo;
using ElteVel;
using LanraDor;
using WelreRia.ServiceData;
using ObdeBex;

namespace WelreRia
{
    /// <summary>
    /// Página con métodos Web para uso de Ajax.
    /// </summary>
    public class TmspWebMethodsVisita : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ScriptManager;

        #region Overrides y eventos estándar
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion
        #region Public

        #region Web Methods
        [WebMethod]
        public static GenTicketResponse GeneraTicketVisita()
        {
            // Cleanup runs before the new file exists, so the ticket written by this call cannot
            // be purged by it.
            BorrarArchivosAnteriores();
            string subfolderTemporal =
                ConfigurationManager.AppSettings["Temporal"];
            string serverFolder =
                Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath,
                subfolderTemporal);
            // For example, user ANA at 14:05:09 gives Tkt_ANA_<yy-MM-dd>_14-05-09_V.txt, so names
            // differ only per user and per second.
            string urlTicket =
                "Tkt_"
                + TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre
                + DateTime.Now.ToString("_yy-MM-dd_HH-mm-ss")
                + "_V.txt";
            // From here serverFolder holds the full file path, while urlTicket stays the bare name
            // used for the link.
            serverFolder = Path.Combine(serverFolder, urlTicket);
            
            // Unlike the other two methods, the visit comes from session state, so the method
            // takes no argument.
            object objVisita = HttpContext.Current.Session["BoVisita"];
            
            GenTicketResponse objResponse = new GenTicketResponse();
            if (objVisita != null)
            {
                try
                {
                    // The cast sits inside try, so a session value of another type becomes an
                    // error message instead of an unhandled exception.
                    TmspBoVisita objBO = (TmspBoVisita)objVisita;
                    objBO.GuardarVisitaATicket(serverFolder);
                }
                catch (Exception ex)
                {
                    objResponse.Error = "Ocurrió un error al generar el ticket: " + ex.Message;
                    // The early return leaves Href as "#" and Download null, which marks the
                    // failure alongside Error.
                    return objResponse;
                }
                // The link is relative and uses forward slashes for the browser, while the file
                // itself was written via Path.Combine on the server path.
                objResponse.Href = @"./" + subfolderTemporal + @"/" + urlTicket;
                objResponse.Download = urlTicket;
            }
            else
            {
                objResponse.Error = "Ocurrió un error al generar el ticket: no hay una visita activa.";
            }
            return objResponse;
        }

        [WebMethod]
        public static GenTicketResponse GeneraTicketPedido(RequestDoctoData AData)
        {
            BorrarArchivosAnteriores();
            
            string subfolderTemporal =
                ConfigurationManager.AppSettings["Temporal"];
            
            string serverFolder =
                Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath,
                subfolderTemporal);
            string urlTicket =
                "Tkt_"
                + TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre
                + DateTime.Now.ToString("_yy-MM-dd_HH-mm-ss")
                + "_P.txt";
            serverFolder = Path.Combine(serverFolder, urlTicket);

            GenTicketResponse objResponse = new GenTicketResponse();
            // Zero is the RequestDoctoData default, so it means the client sent no order id.
            if (AData.IdDocto != 0)
            {
                try
                {
                    TmspBoPedido objBO = new TmspBoPedido();
                    objBO.Id = AData.IdDocto;
                    // Recuperar must fill objBO from its Id before the ticket is written, and any
                    // failure there reaches the caller as Error through the catch.
                    new TmspPersistorPedido(objBO).Recuperar();

                    objBO.GuardarPedidoATicket(serverFolder);
                }
                catch (Exception ex)
                {
                    objResponse.Error = "Ocurrió un error al generar el ticket: " + ex.Message;
                    return objResponse;
                }
                objResponse.Href = @"./" + subfolderTemporal + @"/" + urlTicket;
                objResponse.Download = urlTicket;
            }
            else
            {
                objResponse.Error = "Ocurrió un error al generar el ticket: no se indicó el pedido a procesar.";
            }
            return objResponse;
        }

        [WebMethod]
        public static GenTicketResponse GeneraTicketCobro(RequestDoctoData AData)
        {
            BorrarArchivosAnteriores();

            string subfolderTemporal =
                ConfigurationManager.AppSettings["Temporal"];

            string serverFolder =
                Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath,
                subfolderTemporal);
            string urlTicket =
                "Tkt_"
                + TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre
                + DateTime.Now.ToString("_yy-MM-dd_HH-mm-ss")
                + "_C.txt";
            serverFolder = Path.Combine(serverFolder, urlTicket);

            GenTicketResponse objResponse = new GenTicketResponse();
            // As with orders, an id of zero yields the error response without touching storage.
            if (AData.IdDocto != 0)
            {
                try
                {
                    TmspBoCobro objBO = new TmspBoCobro();
                    objBO.Id = AData.IdDocto;
                    new TmspPersistorCobro(objBO).Recuperar();

                    objBO.GuardarPedidoATicket(serverFolder);
                }
                catch (Exception ex)
                {
                    objResponse.Error = "Ocurrió un error al generar el ticket: " + ex.Message;
                    return objResponse;
                }
                objResponse.Href = @"./" + subfolderTemporal + @"/" + urlTicket;
                objResponse.Download = urlTicket;
            }
            else
            {
                objResponse.Error = "Ocurrió un error al generar el ticket: no se indicó el cobro a procesar.";
            }
            return objResponse;
        }

        /// <summary>
        /// Borra los archivos generados hace mas de un día.
        /// </summary>
        public static void BorrarArchivosAnteriores()
        {
            string subfolderTemporal =
                ConfigurationManager.AppSettings["Temporal"];

            string serverFolder =
                Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath,
                subfolderTemporal);
            // Arreglo con los archivos en la carpeta.
            string[] arrfiles = Directory.GetFiles(serverFolder);
            foreach (var file in arrfiles)
            {
                FileInfo fInfo = new FileInfo(file);
                // The cutoff is taken per file. A file last accessed 25 hours ago falls before now
                // minus 24 hours and is deleted, while one accessed 23 hours ago stays.
                DateTime dtMenorAUnDia = DateTime.Now.AddDays(-1);
                // The test uses last access time rather than creation time.
                if (fInfo.LastAccessTime < dtMenorAUnDia)
                {
                    fInfo.Delete();
                }
            }
        }
        #endregion

        #endregion
    }
}
