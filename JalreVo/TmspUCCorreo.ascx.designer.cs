using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace JalreVo
{
   public partial class TmspUCCorreo
   {
      protected Label lblMensaje;
      protected Panel pnlErrorPreferencias;
      protected Button btnAceptarErrorPreferencias;
      protected Panel pnlControlesCorreo;
      protected Label lblPara;
      protected TextBox txtbxPara;
      protected LinkButton lnkbtnToggleRemitente;
      protected Label lblNombreRemitente;
      protected TextBox txtbxNombreRemitente;
      protected Label lblDireccionRemitente;
      protected TextBox txtbxDireccionRemitente;
      protected Label lblAsunto;
      protected TextBox txtbxAsunto;
      protected Label lblCuerpo;
      protected TextBox txtbxCuerpo;
      protected Label lblAdjuntoDesc;
      protected Label lblAdjunto;
      protected HtmlGenericControl divBotones;
      protected Button btnEnviar;
      protected HtmlInputButton htmlBtnEnviar;
      protected Button btnCancelar;
      protected HtmlInputButton htmlBtnCancelar;
   }
}
