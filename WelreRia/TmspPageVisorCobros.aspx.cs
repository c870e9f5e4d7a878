using System.Web;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using JalreVo;
using BrilalinComun;
using ObdeBex;

namespace WelreRia
{
    /// <summary>
    /// Definición del visor de cobros.
    /// </summary>
    public class TmspPageVisorCobros : CyteMex.Pages.TmspPageVisor
    {

        #region Poner en el ASPX
        // Estos son los elementos que están en el ASPX y se declararon aquí para evitar error de compilación.
        protected System.Web.UI.WebControls.Label lblMensajes;
        protected TmspUCVisor usrctrlVisor;
        #endregion

        /// <overloads>
        /// Inicializar y configurar los parámetros de los controles del visor.
        /// </overloads>
        /// <summary>
        /// Inicializa y configura los parámetros de los controles del visor de cobros.
        /// </summary>
        /// <remarks>
        /// En los hooks de este grupo solo deben configurarse los controles del visor, 
        /// en las clases descendientes se debe implementar el código específico a un 
        /// tipo de visor, el grueso del procesamiento debe mantenerse en la clase 
        /// TmspPageVisor.
        /// </remarks>
        protected override void SetParamsVisor()
        {
            // CfgControlVisorColumnasHook reaches the grid through FUCVisor, so it must point to
            // the visor control declared in the ASPX.
            base.FUCVisor = this.usrctrlVisor;
            base.FPageCapturaNombre = "TmspPageCobro.aspx";
            base.FTypeVisor = typeof(TmspVisorCobros);

            // The key column name must exist in the rows bound to the grid.
            base.FDataKeyNames = new string[] { "DOCTO_CC_ID" };

            base.FDescFiltroPpal = "Estatus:";
            base.FHeaderFiltros = "Ver cobros";
            base.FHeaderVisor = "Cobros";

            // "T", "N", "P" and "C" are the main filter values. "T" is the entry that stands for
            // all cobros.
            base.FListaFiltroPpal = new List<TmspValorDescripcion>() 
                { new TmspValorDescripcion("T",  "Todos"), 
                    new TmspValorDescripcion("N",  "Aplicados"),
                    new TmspValorDescripcion("P",  "Por depositar"),
                    new TmspValorDescripcion("C",  "Cancelados")};
        }

        /// <summary>
        /// Implementa la creación de las columnas especiales del visor.
        /// </summary>
        /// <remarks>
        /// Los elementos del visor que se indican aquí son agregados a lo indicado 
        /// en el aspx.
        /// </remarks>
        protected override void CfgControlVisorColumnasHook()
        {
            ButtonField colCampo = new ButtonField();
            // Everything after the colon is the format, including the leading space, so the text
            // begins with a space. MMM gives the abbreviated month name of the current culture.
            colCampo.DataTextFormatString = "{0: dd/MMM/yy}";
            colCampo.DataTextField = "FECHA";
            colCampo.CommandName = "VER_ELEMENTO";
            colCampo.HeaderText = "Fecha";
            this.FUCVisor.GridView.Columns.Add(colCampo);

            BoundField col1;
            col1 = new BoundField();
            col1.DataField = "NOMBRE";
            col1.HeaderText = "Cliente"; 
            this.FUCVisor.GridView.Columns.Add(col1);

            // Indexes 0 and 1 are the two columns added above only when the ASPX declares no
            // columns. Their widths of 30% and 70% add up to 100%.
            this.FUCVisor.GridView.Columns[0].ItemStyle.Width = Unit.Percentage(30);      
            this.FUCVisor.GridView.Columns[1].ItemStyle.Width = Unit.Percentage(70);
        }

        /// <summary>
        /// Asigna a los controles de la página maestra los parámetros
        /// correspondientes a la página actual.
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            // The base runs first, so the values assigned below take precedence over any it sets.
            base.SetParamsMasterPage();
            if (!this.Page.IsPostBack)
                base.TextoPathUbicacion = "Cobros";
            // Names longer than 9 characters show their first 9 characters plus "...". For
            // example, a 12-character name becomes 12 characters in total. Shorter names are shown
            // whole.
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
                base.TextoUsuarioConectado = 
                    TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9)
                    + "...";
            else
                base.TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            base.FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema 
                + " - " 
                + TmspStrgyVarGlobales.GetInstancia().Empresa;
        }
    }
}
