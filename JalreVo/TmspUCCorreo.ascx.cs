/*
 * Acts as a passive view with no logic of its own. It exposes its panels, labels, text boxes and
 * buttons through read-only properties so that the code holding it, for instance through
 * ImspVistaCorreo, can fill and read them. Each server-side click is forwarded to an EventHandler
 * property that the owner assigns. The handler receives this control as sender and
 * EventArgs.Empty, so it cannot tell which button raised the call.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using BrilalinComun;
using CyteMex;

namespace JalreVo
{
   public partial class TmspUCCorreo : System.Web.UI.UserControl, ImspVistaCorreo
   {
      public Button BotonAceptarErrorPreferencias { get { return this.btnAceptarErrorPreferencias; } }
      public Panel PanelControlesCorreo { get { return this.pnlControlesCorreo; } }
      public Panel PanelErrorPreferencias { get { return this.pnlErrorPreferencias; } }
      public Label LabelMensajes { get { return this.lblMensaje; } }
      public TextBox TextBoxPara { get { return this.txtbxPara; } }
      public LinkButton LinkButtonRemitente { get { return this.lnkbtnToggleRemitente; } }
      
      public Label LabelNombreRemitente { get { return this.lblNombreRemitente; } }
      public TextBox TextBoxNombreRemitente { get { return this.txtbxNombreRemitente; } }
      public Label LabelDireccionRemitente { get { return this.lblDireccionRemitente; } }
      public TextBox TextBoxDireccionRemitente { get { return this.txtbxDireccionRemitente; } }

      public TextBox TextBoxAsunto { get { return this.txtbxAsunto; } }
      public Label LabelAdjuntoDesc { get { return this.lblAdjuntoDesc; } }
      public Label LabelAdjunto { get { return this.lblAdjunto; } }
      public TextBox TextBoxCuerpo { get { return this.txtbxCuerpo; } }
      public Button BotonEnviar { get { return this.btnEnviar; } }
      public HtmlInputButton BotonHTMLEnviar { get { return this.htmlBtnEnviar; } }
      public Button Cancelar { get { return this.btnCancelar; } }
      public HtmlInputButton BotonHTMLCancelar { get { return this.htmlBtnCancelar; } }

      /// <summary>
      /// These are plain delegate properties, not events, so assigning one replaces any earlier
      /// handler. A new control instance is built on every request, so the owner must assign them
      /// again on each request before postback events fire, or clicks are ignored.
      /// </summary>
      public EventHandler EvntEnviar { get; set; }
      public EventHandler EvntCancelar { get; set; }
      public EventHandler EvntAceptarErrorPreferencias { get; set; }
      public EventHandler EvntToggleRemitente { get; set; }

      /// <summary>
      /// The null check turns a click with no handler assigned into a silent no-op. The same
      /// pattern holds for the three handlers below.
      /// </summary>
      protected void btnEnviar_Click(object sender, EventArgs e)
      {
         if (EvntEnviar != null)
            EvntEnviar(this, EventArgs.Empty);
      }

      protected void btnCancelar_Click(object sender, EventArgs e)
      {
         if (EvntCancelar != null)
            EvntCancelar(this, EventArgs.Empty);
      }

      protected void btnAceptarErrorPreferencias_Click(object sender, EventArgs e)
      {
         if (EvntAceptarErrorPreferencias != null)
            EvntAceptarErrorPreferencias(this, EventArgs.Empty);
      }

      protected void lnkbtnToggleRemitente_Click(object sender, EventArgs e)
      {
         if (EvntToggleRemitente != null)
            EvntToggleRemitente(this, EventArgs.Empty);
      }
   }
}
