using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace JalreVo
{
   public partial class TmspUCReiniciarContrasena
   {
      protected Label lblError;
      protected HtmlInputHidden JSHabilitado;
      protected Panel pnlLogin;
      protected Label lblContrasena;
      protected TextBox txtbxContrasena;
      protected Label lblConfirmacionContrasena;
      protected TextBox txtbxConfirmacionContrasena;
      protected Button btnAceptarCambioContrasena;
      protected HtmlInputButton htmlBtnAceptarCambioContrasena;
      protected Button btnCancelarCambioContrasena;
   }
}
