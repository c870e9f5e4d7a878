/*
 * Guards a server control against a second submit by hiding the real ASP.NET button or link and
 * showing an HTML twin with the same caption, whose client onclick clicks the hidden control found
 * by its ClientID. The button twin disables itself first; the anchor twin marks itself with a data
 * attribute and ignores any later click. A null control on either side leaves both untouched.
 */
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace BrilalinComun
{
    /// <summary>
    /// Evita el doble envío: el botón del servidor queda oculto y su gemelo HTML lo pulsa una sola vez
    /// y se deshabilita.
    /// </summary>
    public static class TmspDeshabilitaDobleClick
    {
        public static void DeshabilitarDobleClickBtn(Button ABoton, HtmlInputButton ABotonHtml)
        {
            if (ABoton == null || ABotonHtml == null)
                return;
            ABoton.Style["display"] = "none";
            ABotonHtml.Value = ABoton.Text;
            ABotonHtml.Attributes["onclick"] = "this.disabled = true; document.getElementById('" + ABoton.ClientID + "').click();";
        }

        public static void DeshabilitarDobleClickBtn(List<Button> ABotones, List<HtmlInputButton> ABotonesHtml)
        {
            // Pairs controls by position and stops at the shorter list, so extra entries in either
            // list are left as they were.
            for (int i = 0; i < ABotones.Count && i < ABotonesHtml.Count; i++)
                DeshabilitarDobleClickBtn(ABotones[i], ABotonesHtml[i]);
        }

        public static void DeshabilitarDobleClickLnkBtn(LinkButton ALinkButton, HtmlAnchor AAnchor)
        {
            if (ALinkButton == null || AAnchor == null)
                return;
            ALinkButton.Style["display"] = "none";
            AAnchor.InnerText = ALinkButton.Text;
            AAnchor.HRef = "#";
            // The trailing return false keeps the "#" href from navigating, and the data-enviado
            // check makes every click after the first do nothing.
            AAnchor.Attributes["onclick"] = "if (this.getAttribute('data-enviado')) return false; this.setAttribute('data-enviado', '1'); document.getElementById('" + ALinkButton.ClientID + "').click(); return false;";
        }
    }
}
