/*
 * Passive selection view exposing its error label, list box and accept buttons. Accept and cancel
 * clicks go to owner-assigned EventHandler properties, with this control as sender and
 * EventArgs.Empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CyteMex;
using BrilalinComun;

namespace JalreVo
{
   public partial class TmspUCSeleccionarSucursal : System.Web.UI.UserControl, ImspVistaSeleccionarSucursal
   {
      public Label LabelError { get { return this.lblError; } }
      public HtmlInputButton BotonHtmlAceptarSucursal { get { return this.htmlBtnAceptarSucursal; } }
      public Button BotonAceptarSucursal { get { return this.btnAceptarSucursal; } }
      public ListBox ListBoxSucursal { get { return this.lstbxSucursal; } }

      /// <summary>
      /// An unassigned handler makes the matching click a no-op. The value is not kept between
      /// requests, so the owner must set it again on each one.
      /// </summary>
      public EventHandler EvntAceptarSucursal
      {
         get;
         set;
      }

      public EventHandler EvntCancelarSucursal
      {
         get;
         set;
      }

      protected void btnAceptarSucursal_Click(object sender, EventArgs e)
      {
         if (EvntAceptarSucursal != null)
            EvntAceptarSucursal(this, EventArgs.Empty);
      }

      protected void btnCancelarSucursal_Click(object sender, EventArgs e)
      {
         if (EvntCancelarSucursal != null)
            EvntCancelarSucursal(this, EventArgs.Empty);
      }

   }
}
