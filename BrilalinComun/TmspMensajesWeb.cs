/*
 * Shows a message in a Label by setting its CSS class to "MensajeError" or "Mensaje", its text,
 * and making it visible, or empties and hides it; a null label is ignored. FormatearLista builds
 * an HTML bullet list, encoding each item.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

namespace BrilalinComun
{
    /// <summary>
    /// Muestra u oculta los mensajes de las páginas en una etiqueta.
    /// </summary>
    public static class TmspMensajesWeb
    {
        public static void Error(Label ALabel, string AMensaje)
        {
            if (ALabel == null)
                return;
            ALabel.CssClass = "MensajeError";
            // Label renders Text without encoding, which is what lets markup from FormatearLista
            // display as a list.
            ALabel.Text = AMensaje;
            ALabel.Visible = true;
        }

        public static void Mensaje(Label ALabel, string AMensaje)
        {
            if (ALabel == null)
                return;
            ALabel.CssClass = "Mensaje";
            ALabel.Text = AMensaje;
            ALabel.Visible = true;
        }

        public static void Ocultar(Label ALabel)
        {
            if (ALabel == null)
                return;
            ALabel.Text = string.Empty;
            ALabel.Visible = false;
        }

        /// <summary>
        /// An empty list gives "&lt;ul&gt;&lt;/ul&gt;"; a null list throws when enumerated.
        /// </summary>
        public static string FormatearLista(List<string> ALista)
        {
            StringBuilder lSb = new StringBuilder("<ul>");
            foreach (string lElemento in ALista)
                lSb.Append("<li>").Append(HttpUtility.HtmlEncode(lElemento)).Append("</li>");
            return lSb.Append("</ul>").ToString();
        }
    }
}
