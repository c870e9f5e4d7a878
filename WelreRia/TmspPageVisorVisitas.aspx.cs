using System;
using System.Web;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using JalreVo;
using BrilalinComun;
using ElteVel;

namespace WelreRia
{
    /// <summary>
    /// Definición del visor de visita.
    /// </summary>
    public class TmspPageVisorVisitas : CyteMex.Pages.TmspPageVisor
    {

        #region Poner en el Designer/ASPX
        // Estos son los elementos que están en el ASPX y se declararon aquí para evitar error de compilación.
        protected System.Web.UI.WebControls.Label lblMensajes;
        protected TmspUCVisor usrctrlVisor;
        #endregion

        /// <overloads>
        /// Inicializar y configurar los parámetros de los controles del visor.
        /// </overloads>
        /// <summary>
        /// Inicializa y configura los parámetros de los controles del visor de visita.
        /// </summary>
        protected override void SetParamsVisor()
        {
            // Both CfgControlVisorColumnasHook and the RowDataBound subscription below reach the
            // grid through FUCVisor, so it must be assigned first.
            base.FUCVisor = this.usrctrlVisor;
            base.FPageCapturaNombre = "TmspPageVisita.aspx";
            base.FTypeVisor = typeof(TmspVisorVisitas);

            // Each row carries ESTATUS as a key alongside VISITA_ID.
            base.FDataKeyNames = new string[] { "VISITA_ID", "ESTATUS" };

            base.FDescFiltroPpal = "Estatus:";
            base.FHeaderFiltros = "Ver visitas";
            base.FHeaderVisor = "Visitas";

            base.FListaFiltroPpal = new List<TmspValorDescripcion>() 
                { new TmspValorDescripcion("T",  "Todas"), 
                    new TmspValorDescripcion("L",  "Planeadas"),
                    new TmspValorDescripcion("F",  "Efectivas"),
                    new TmspValorDescripcion("I",  "Inefectivas"),
                    new TmspValorDescripcion("N",  "Incumplidas")};

            // The handler is attached every time this method runs. It rewrites the first cell of
            // each data row after binding.
            base.FUCVisor.GridView.RowDataBound += new GridViewRowEventHandler(GridView_RowDataBound);
        }

        /// <summary>
        /// Implementa la creación de las columnas especiales del visor.
        /// </summary>
        protected override void CfgControlVisorColumnasHook()
        {
            ButtonField colCampo = new ButtonField();
            // The time is included so that GridView_RowDataBound can parse the text back. The time
            // is then dropped from what is shown.
            colCampo.DataTextFormatString = "{0: dd/MMM/yy HH:mm}";
            colCampo.DataTextField = "FECHA_HORA_REAL_INI";
            colCampo.CommandName = "VER_ELEMENTO";
            colCampo.HeaderText = "Fecha";
            this.FUCVisor.GridView.Columns.Add(colCampo);

            BoundField col1;
            col1 = new BoundField();
            col1.DataField = "NOMBRE";
            col1.HeaderText = "Cliente"; 
            this.FUCVisor.GridView.Columns.Add(col1);

            this.FUCVisor.GridView.Columns[0].ItemStyle.Width = Unit.Percentage(30);      
            this.FUCVisor.GridView.Columns[1].ItemStyle.Width = Unit.Percentage(70);
        }

        /// <summary>
        /// Modifica el formato de la fecha en el visor.
        /// </summary>
        private void GridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The cast holds only while column 0 is the ButtonField with its default link
                // type. Reordering the columns or changing ButtonType breaks it.
                LinkButton lbtn = (LinkButton)e.Row.Cells[0].Controls[0];
                // Trim removes the space that the format puts at the start of the text. The parser
                // expects the day, month, year, hour and minute layout produced by the column
                // format, so the two must stay in step.
                lbtn.Text = TmspStrings.StrToDateTimeddMMMyyHHmm(lbtn.Text.Trim()).ToString("dd/MMM/yy");
            }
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
                base.TextoPathUbicacion = "Visitas";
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
