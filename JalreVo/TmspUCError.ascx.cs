/*
 * Passive view that exposes its return link, error-message element and system-name header as
 * read-only properties for code working through ImspVistaError to fill; it has no logic.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CyteMex;

namespace JalreVo
{
   public partial class TmspUCError : System.Web.UI.UserControl, ImspVistaError
   {
      public HtmlAnchor HtmlAnchorRegreso { get { return this.aRegreso; } }
      public HtmlGenericControl HtmlGenericControlMensajeError { get { return this.MensajeError; } }
      public HtmlGenericControl HtmlGenericControlNombreSistema { get { return this.hdrNombreSistema; } }
   }
}
