/*
 * Passive view with two password text boxes, an error label and buttons. It forwards accept and
 * cancel clicks to handler properties that the owner sets, passing itself as sender and
 * EventArgs.Empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BrilalinComun;

namespace JalreVo
{
   public partial class TmspUCReiniciarContrasena : System.Web.UI.UserControl, ImspVistaReiniciarContrasena
   {
      public Button BotonAceptarCambioContrasena { get { return this.btnAceptarCambioContrasena; } }
      public Button BotonCancelarCambioContrasena { get { return this.btnCancelarCambioContrasena; } }
      public HtmlInputButton BotonHtmlAceptarCambioContrasena { get { return this.htmlBtnAceptarCambioContrasena; } }
      public TextBox ConfirmacionContrasena { get { return this.txtbxConfirmacionContrasena; } }
      public TextBox Contrasena { get { return this.txtbxContrasena; } }
      public EventHandler EvntAceptarCambioContrasena { get; set; }
      public EventHandler EvntCancelarCambioContrasena { get; set; }
      public Label LabelError { get { return this.lblError; } }

      /// <summary>
      /// Unlike the cancel handler, this one is public, so it can also be called directly. With no
      /// handler assigned, it does nothing.
      /// </summary>
      public void btnAceptarCambioContrasena_Click(object sender, EventArgs e)
      {
         if (EvntAceptarCambioContrasena != null)
            EvntAceptarCambioContrasena(this, EventArgs.Empty);
      }

      protected void btnCancelarCambioContrasena_Click(object sender, EventArgs e)
      {
         if (EvntCancelarCambioContrasena != null)
            EvntCancelarCambioContrasena(this, EventArgs.Empty);
      }
   }
}
