/*
 * Passive selection view exposing its error label, list box and accept buttons. It forwards accept
 * and cancel clicks to owner-assigned EventHandler properties, with this control as sender.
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
   public partial class TmspUCSeleccionarEmpresa : System.Web.UI.UserControl, ImspVistaSeleccionarEmpresa
   {
      public Label LabelError { get { return this.lblError; } }
      public HtmlInputButton BotonHtmlAceptarEmpresa { get { return this.htmlBtnAceptarEmpresa; } }
      public Button BotonAceptarEmpresa { get { return this.btnAceptarEmpresa; } }
      public ListBox ListBoxEmpresa { get { return this.lstbxEmpresa; } }

      /// <summary>
      /// An unassigned handler makes the matching click a no-op, and the handlers are not kept
      /// between requests.
      /// </summary>
      public EventHandler EvntAceptarEmpresa { get; set; }
      public EventHandler EvntCancelarEmpresa { get; set; }

      protected void btnAceptarEmpresa_Click(object sender, EventArgs e)
      {
         if (EvntAceptarEmpresa != null)
            EvntAceptarEmpresa(this, EventArgs.Empty);
      }

      protected void btnCancelarEmpresa_Click(object sender, EventArgs e)
      {
         if (EvntCancelarEmpresa != null)
            EvntCancelarEmpresa(this, EventArgs.Empty);
      }
   }
}
