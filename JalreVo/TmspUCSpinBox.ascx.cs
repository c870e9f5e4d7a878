/*
 * Numeric entry box whose starting value, bounds and maximum length are kept in ViewState under
 * keys prefixed with the control's ID. On the first request Page_Load copies the starting value
 * and length into the text box. On every request it registers a client-side digit check, once per
 * page however many instances exist. Server code calls Validar to parse the text and enforce the
 * bounds, which throws TmspException on failure.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BrilalinComun;
namespace JalreVo
{
   public partial class TmspUCSpinBox : System.Web.UI.UserControl
   {
      public string Texto
      {
         get { return this.txtbxSpinControl.Text; }
         set { this.txtbxSpinControl.Text = value; }
      }

      public string ValorInicial
      {
         get
         {
            try
            {
               return ViewState[ID + "ValorInicial"].ToString();
            }
            catch (Exception)
            {
               return string.Empty;
            }
         }
         // Also writes the text box, so setting it after the first load overwrites what the user
         // typed.
         set
         {
            ViewState[ID + "ValorInicial"] = value;
            txtbxSpinControl.Text = value;
         }
      }

      /// <summary>
      /// 0 is both the default and the value that Validar reads as no lower limit.
      /// </summary>
      public int ValorMinimo
      {
         get
         {
            try
            {
               return Int32.Parse(ViewState[ID + "ValorMinimo"].ToString());
            }
            catch (Exception)
            {
               return 0;
            }
         }
         set
         {
            ViewState[ID + "ValorMinimo"] = value;
         }
      }

      public int ValorMaximo
      {
         get
         {
            try
            {
               return Int32.Parse(ViewState[ID + "ValorMaximo"].ToString());
            }
            catch (Exception)
            {
               return 0;
            }
         }
         set
         {
            ViewState[ID + "ValorMaximo"] = value;
         }
      }

      public int CantidadMaximaDigitos
      {
         get
         {
            try
            {
               return Int32.Parse(ViewState[ID + "CantidadMaximaDigitos"].ToString());
            }
            catch (Exception)
            {
               return 10;
            }
         }
         // Applies MaxLength at once as well as storing it, so the limit takes effect even when
         // set after Page_Load.
         set
         {
            this.txtbxSpinControl.MaxLength = value;
            ViewState[ID + "CantidadMaximaDigitos"] = value;
         }
      }

      protected void Page_Load(object sender, EventArgs e)
      {
         // On postbacks the text box keeps the posted value, so the starting value is applied only
         // on the first request.
         if (!Page.IsPostBack)
         {
            this.txtbxSpinControl.Text = ValorInicial;
            this.txtbxSpinControl.MaxLength = CantidadMaximaDigitos;
         }
         RegistrarScripts();
      }

      private void RegistrarScripts()
      {
         // The key is per control type, so several spin boxes on one page share one script block.
         // Registration is repeated on each request because script blocks are not kept across
         // postbacks.
         if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType(), "ScriptUCSpinBoxValidar"))
         {
            StringBuilder cadenaB = new StringBuilder();

            cadenaB.Append("function ValidarNumeros(ACadena) { ");
            // Accepts one or more ASCII digits only, so an empty string, a minus sign or a decimal
            // point returns false.
            cadenaB.Append("\tif (ACadena.match(/^[0-9]+$/) != null)");
            cadenaB.Append("\t{ ");
            cadenaB.Append("\t\treturn true;");
            cadenaB.Append("\t}");
            cadenaB.Append("\telse");
            cadenaB.Append("\t{ ");
            cadenaB.Append("\t\treturn false;");
            cadenaB.Append("\t}");
            cadenaB.Append("} ");
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ScriptUCSpinBoxValidar", cadenaB.ToString(), true);
         }
      }

      /// <summary>
      /// The client ID includes any naming-container prefixes, unlike the server-side ID.
      /// </summary>
      protected String GetIdTextBox()
      {
         return txtbxSpinControl.ClientID;
      }

      protected String GetValorInicial()
      {
         if (String.IsNullOrEmpty(ValorInicial))
            return "0";
         else
            return ValorInicial;
      }

      public void Validar()
      {
         int x;
         // Empty, non-numeric or out-of-Int32-range text fails here with code 0.
         if (!Int32.TryParse(this.txtbxSpinControl.Text, out x))
            throw new TmspException("El valor debe de ser numérico.",
                                    0,
                                    "TmspUCSpinBox.Validar");
         // A bound of 0 counts as unset: with ValorMinimo 0 and ValorMaximo 5, "-3" passes. With
         // bounds 10 and 20, "5" throws code 1 and "25" throws code 2.
         if (ValorMinimo != 0)
            if (x < ValorMinimo)
               throw new TmspException("El valor debe debe ser mayor al valor mínimo definido.",
                                       1,
                                       "TmspUCSpinBox.Validar");
         if (ValorMaximo != 0)
            if (x > ValorMaximo)
               throw new TmspException("El valor debe debe ser menor al valor máximo definido.",
                                       2,
                                       "TmspUCSpinBox.Validar");
      }
   }
}
