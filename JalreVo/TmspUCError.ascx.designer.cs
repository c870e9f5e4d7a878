using System.Web.UI.HtmlControls;

namespace JalreVo
{
   public partial class TmspUCError
   {
      protected HtmlGenericControl hdrNombreSistema;
      protected HtmlGenericControl MensajeError;
      protected HtmlAnchor aRegreso;
   }
}
