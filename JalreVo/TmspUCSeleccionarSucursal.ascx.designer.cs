using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace JalreVo
{
   public partial class TmspUCSeleccionarSucursal
   {
      protected Label lblError;
      protected Panel pnlSucursal;
      protected ListBox lstbxSucursal;
      protected Button btnAceptarSucursal;
      protected HtmlInputButton htmlBtnAceptarSucursal;
      protected Button btnCancelarSucursal;
   }
}
