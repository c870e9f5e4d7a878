/*
 * Provides the labels of an about box (version, licences, serial and type) to outside code so it
 * can fill them, and the type label is reachable only through the ImspVistaAcercaDe interface.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using BrilalinComun;
using System.Web.UI.HtmlControls;
using CyteMex;

namespace JalreVo
{
    public class TmspUCAcercaDe : UserControl, ImspVistaAcercaDe
    {

        protected HtmlTable Table1;
        protected Label lblVersionDesc;
        protected Label lblVersion;
        protected Label lblLicenciasDesc;
        protected Label lblLicencias;
        protected Label lblSerieDesc;
        protected Label lblSerie;
        protected Label lblTipoDesc;
        protected Label lblTipo;


        public Label LabelLicencias
        {
            get { return lblLicencias; }
        }

        public Label LabelSerie
        {
            get { return lblSerie; }
        }

        public Label LabelVersion
        {
            get { return lblVersion; }
        }

        /// <summary>
        /// This is an explicit implementation, so callers must cast the control to
        /// ImspVistaAcercaDe to reach this label, unlike the three public Label properties above.
        /// </summary>
        Label ImspVistaAcercaDe.LabelTipo
        {
            get { return lblTipo; }
        }
    }
}
