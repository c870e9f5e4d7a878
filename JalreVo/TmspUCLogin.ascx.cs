/*
 * Passive view exposing its error label, connection row and drop-down, user and password boxes,
 * hidden field and accept button for code using ImspVistaLogin.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CyteMex;
namespace JalreVo
{
   public partial class TmspUCLogin : System.Web.UI.UserControl, ImspVistaLogin
   {
      public Label LabelError { get { return this.lblError; } }
      public HtmlTableRow TableRowConexiones { get { return this.trConexiones; } }
      public DropDownList DropDownListConexiones { get { return this.drpdnlstConexiones; } }
      public TextBox TextBoxUsuario { get { return this.txtbxUsuario; } }
      public TextBox TextBoxContrasena { get { return this.txtbxContrasena; } }
      public HtmlInputHidden HtmlInputHiddenJsHabilitado { get { return this.JSHabilitado; } }
      public Button ButtonAceptar { get { return this.btnAceptar; } }

      /// <summary>
      /// Must be reassigned on each request. A click with no handler is ignored, and the handler
      /// receives this control as sender.
      /// </summary>
      public EventHandler EvntAceptar
      {
         get;
         set;
      }

      protected void btnAceptar_Click(object sender, EventArgs e)
      {
         if (EvntAceptar != null)
            EvntAceptar(this, EventArgs.Empty);
      }
   }
}
