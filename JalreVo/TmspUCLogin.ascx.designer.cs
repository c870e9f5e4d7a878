using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace JalreVo
{
   public partial class TmspUCLogin
   {
      protected Label lblError;
      protected HtmlInputHidden JSHabilitado;
      protected Panel pnlLogin;
      protected Label lblUsuario;
      protected TextBox txtbxUsuario;
      protected HtmlTableRow trConexiones;
      protected Label lblconexion;
      protected DropDownList drpdnlstConexiones;
      protected Label lblContrasena;
      protected TextBox txtbxContrasena;
      protected Button btnAceptar;
   }
}
