using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace JalreVo
{
   public partial class TmspUCSeleccionarEmpresa
   {
      protected Label lblError;
      protected Panel pnlEmpresa;
      protected ListBox lstbxEmpresa;
      protected Button btnAceptarEmpresa;
      protected HtmlInputButton htmlBtnAceptarEmpresa;
      protected Button btnCancelarEmpresa;
   }
}
