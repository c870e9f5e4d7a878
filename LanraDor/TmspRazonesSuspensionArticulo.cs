/*
 * Turns an article's Estatus code and its CausaSusp text into readable suspension reasons. The
 * list holds at most one status message, since the three codes are tested against the same field,
 * followed by CausaSusp when it is not null or empty. Any other status with no cause gives an
 * empty list.
 */
namespace LanraDor
{
    using System.Collections.Generic;

    using BrilalinComun;

    public class TmspRazonesSuspensionArticulo
    {
        public List<string> RazonesSuspensionArticulo(DorreRel.TmspBoArticulo ABoArticulo)
        {
            List<string> vLstRazonesSuspension = new List<string>();

            if (ABoArticulo.Estatus == "C")
            {
                vLstRazonesSuspension.Add("Artículo suspendido de compras.");
            }

            if (ABoArticulo.Estatus == "V")
            {
                vLstRazonesSuspension.Add("Artículo suspendido de ventas.");
            }

            if (ABoArticulo.Estatus == "S")
            {
                vLstRazonesSuspension.Add("Artículo suspendido de compras y ventas.");
            }

            if (!string.IsNullOrEmpty(ABoArticulo.CausaSusp))
            {
                vLstRazonesSuspension.Add(ABoArticulo.CausaSusp);
            }

            return vLstRazonesSuspension;
        }
    }
}
