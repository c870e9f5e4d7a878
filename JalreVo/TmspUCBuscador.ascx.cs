/*
 * Runs a search user control that builds a searcher object by reflection from the Type held in
 * ViewState, runs it and shows or hands on its results. On the first load it reads the searcher's
 * key-or-name mode into the radio list and builds a three-column grid. A search click then
 * branches on the row count: several rows open the results grid and hide the master page's
 * navigation link, one row is handed to the host at once through EvntElementoSeleccionado, and
 * none shows the no-match label. Choosing a grid row raises the same event with that row's data
 * keys. The host must set TypeBuscador before the first load, because every path constructs the
 * searcher from it.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrilalinComun;
using CyteMex;
using DorreRel;


namespace JalreVo
{
    public class TmspUCBuscador : UserControl
    {
        protected Label lblOpcion;
        protected TextBox txtbxDescripcion;
        protected Button btnBuscar;
        protected RadioButtonList rdbtnBusqueda;
        protected HtmlGenericControl ResultadosBusqueda;
        protected Label lblNoHayResultados;
        protected GridView grdvwResultados;
        protected Button btnCancelarInferior;

        /// <summary>
        /// Raised with a TmspEventArgs that carries the chosen row's ID, plus CONTENIDO as a second
        /// item for article searchers; the single-result path invokes it directly, while grid
        /// selection checks it for null first.
        /// </summary>
        public EventHandler EvntElementoSeleccionado { get; set; }
        /// <summary>
        /// BuscarElementos invokes this after a multi-row search without a null check, as it does
        /// EvntNoHayCoincidencias and EvntHayErrorEnBusqueda; btnCancelarInferior_Click does the
        /// same with EvntCancelarBusqueda, so a host must assign each one it can reach.
        /// </summary>
        public EventHandler EvntHacerBusqueda { get; set; }
        public EventHandler EvntNoHayCoincidencias { get; set; }
        public EventHandler EvntCancelarBusqueda { get; set; }
        public EventHandler EvntHayErrorEnBusqueda { get; set; }

        /// <summary>
        /// It is kept in ViewState so the type survives postbacks; every search and selection
        /// creates a new instance of it through its parameterless constructor.
        /// </summary>
        public Type TypeBuscador
        {
            get
            {
                return ((Type)(ViewState["TypeBuscador"]));
            }
            set
            {
                ViewState["TypeBuscador"] = value;
            }
        }

        public string Elemento
        {
            set
            {
                lblOpcion.Text = value;
            }
        }

        public string TextoBusqueda
        {
            get
            {
                return txtbxDescripcion.Text;
            }
            set
            {
                txtbxDescripcion.Text = value;
            }
        }

        public string TextoSinCoincidencias
        {
            set
            {
                lblNoHayResultados.Text = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // GetConstructor(new Type[0]) finds the public parameterless constructor and
                // Invoke(null) calls it. After Recuperar, EsBusquedaXClave picks radio index 1
                // when true and index 0 when false, matching the CLAVE and NOMBRE values
                // BuscarElementos reads.
                TmspBuscador Buscador =
                    (TmspBuscador)TypeBuscador.GetConstructor(new Type[0]).Invoke(null);
                Buscador.Recuperar();
                if (Buscador.EsBusquedaXClave)
                {
                    rdbtnBusqueda.SelectedIndex = 1;
                }
                else
                {
                    rdbtnBusqueda.SelectedIndex = 0;
                }
                // Columns are added in code only on the first load, and the grid's view state
                // keeps them across postbacks.
                grdvwResultados.AutoGenerateColumns = false;
                grdvwResultados.Width = Unit.Percentage(100);
                // Botón Seleccionar elemento
                ButtonField ButtonColumnSeleccionar = new ButtonField();
                // The command name must match the check in grdvwResultados_RowCommand.
                ButtonColumnSeleccionar.CommandName = "SELECCIONAR";
                ButtonColumnSeleccionar.Text = "Sel";
                grdvwResultados.Columns.Add(ButtonColumnSeleccionar);

                // Agega la columna Clave
                BoundField ColumnClave = new BoundField();
                ColumnClave.DataField = "CLAVE";
                ColumnClave.HeaderText = "Clave";
                grdvwResultados.Columns.Add(ColumnClave);

                // Agrega la columna Nombre
                BoundField ColumnNombre = new BoundField();
                ColumnNombre.DataField = "NOMBRE";
                ColumnNombre.HeaderText = "Nombre";
                grdvwResultados.Columns.Add(ColumnNombre);

                // Article searches keep CONTENIDO as a second data key, which is read as Values[1]
                // when a row is chosen; other searchers key on ID alone.
                if (Buscador is TmspBuscadorArticulos)
                {
                    grdvwResultados.DataKeyNames = new string[] { "ID", "CONTENIDO" };
                }
                else
                {
                    grdvwResultados.DataKeyNames = new string[] { "ID" };
                }

                // Widths follow the order the columns were added: button 10%, key 30% and name
                // 60%, which totals 100% of the grid width.
                grdvwResultados.Columns[0].ItemStyle.Width = Unit.Percentage(10);
                grdvwResultados.Columns[1].ItemStyle.Width = Unit.Percentage(30);
                grdvwResultados.Columns[2].ItemStyle.Width = Unit.Percentage(60);



            }

        }

        public void SetFocoInicial()
        {
            TmspFocoControl.EstablecerFocoControl(txtbxDescripcion, this.Page);
        }

        /// <summary>
        /// Este método recibe un boolean, que si se envía en estado True, muestra el botón
        /// de navegación de la página maestra (lnkbtnNav); en estado False lo oculta.
        /// </summary>
        /// <param name="AVisibilidad"></param>
        protected void MostrarBotonNavegacion(bool AVisibilidad)
        {
            // This needs a master page that contains a control with this ID, because the result is
            // used without a check.
            Control Control = Page.Master.FindControl("lnkbtnNav");
            Control.Visible = AVisibilidad;
        }

        protected void btnBuscar_Click(object sender, EventArgs e)
        {
            BuscarElementos();
        }

        /// <summary>
        /// Este método usa el Type del buscador para crear el Buscador específico, ejecuta la búsqueda
        /// y muestra los resultados o notifica el elemento encontrado.
        /// </summary>
        private void BuscarElementos()
        {
            // A fresh searcher is built each time, so its mode and text come only from the current
            // radio selection and text box. If neither value is selected, EsBusquedaXClave keeps
            // whatever the constructor set.
            TmspBuscador Buscador = (TmspBuscador)TypeBuscador.GetConstructor(new Type[0]).Invoke(null);
            switch (rdbtnBusqueda.SelectedValue)
            {
                case "CLAVE":
                    Buscador.EsBusquedaXClave = true;
                    break;
                case "NOMBRE":
                    Buscador.EsBusquedaXClave = false;
                    break;
            }
            Buscador.StringBusqueda = txtbxDescripcion.Text;
            try
            {
                // The label is hidden before running, so a no-match message from an earlier search
                // does not stay on screen when this search fails or finds rows.
                lblNoHayResultados.Visible = false;
                Buscador.EjecutarBusqueda();
                // Si hay más de 1 resultado
                if (Buscador.DtblBusqueda.Rows.Count > 1)
                {
                    lblNoHayResultados.Visible = false;
                    grdvwResultados.Visible = true;

                    // The navigation link stays hidden while the results list is open; a single
                    // match or a cancel shows it again.
                    MostrarBotonNavegacion(false);
                    ResultadosBusqueda.Visible = true;

                    grdvwResultados.DataSource = Buscador.DtblBusqueda;
                    grdvwResultados.DataBind();
                    grdvwResultados.PageIndex = 0;
                    
                    // Guardar runs on the multi-row and single-row paths but not when nothing is
                    // found.
                    Buscador.Guardar();
                    TmspFocoControl.EstablecerFocoControl(this.grdvwResultados, this.Page);

                    EvntHacerBusqueda(this, null);

                }
                // Si hay 1 resultado
                else if (Buscador.DtblBusqueda.Rows.Count == 1)
                {
                    // With one row there is no list to choose from: the grid is bound only so
                    // DataKeys[0] can be read, and the results block stays hidden.
                    lblNoHayResultados.Visible = false;
                    grdvwResultados.Visible = true;
                    btnBuscar.Text = "Buscar";
                    ResultadosBusqueda.Visible = false;
                    MostrarBotonNavegacion(true);

                    grdvwResultados.DataSource = Buscador.DtblBusqueda;
                    grdvwResultados.DataBind();
                    grdvwResultados.PageIndex = 0;

                    if (Buscador is TmspBuscadorArticulos)
                    {
                        // Value is the first key name (ID), and Values[1] is CONTENIDO; both are
                        // passed in that order.
                        string lstrIdArticuloEncontrado = grdvwResultados.DataKeys[0].Value.ToString();
                        string lstrIdRegistroCobro = grdvwResultados.DataKeys[0].Values[1].ToString();
                        Buscador.Guardar();
                        EvntElementoSeleccionado(this, new TmspEventArgs(
                            new List<object>() { lstrIdArticuloEncontrado, lstrIdRegistroCobro }));
                        
                    }
                    else
                    {
                        string lstrIdEncontrado = grdvwResultados.DataKeys[0].Value.ToString();
                        Buscador.Guardar();
                        EvntElementoSeleccionado(this, new TmspEventArgs(new List<object>() { lstrIdEncontrado }));
                    }
                }
                // Si no hay resultados
                else if (Buscador.DtblBusqueda.Rows.Count == 0)
                {
                    // With zero rows the no-match label shows inside the results block, the grid
                    // hides and focus returns to the search box.
                    lblNoHayResultados.Visible = true;
                    grdvwResultados.Visible = false;
                    ResultadosBusqueda.Visible = true;
                    MostrarBotonNavegacion(false);
                    this.SetFocoInicial();
                    EvntNoHayCoincidencias(this, null);
                }

            }
            catch (TmspException ex)
            {
                // Only TmspException is handled here; its message is passed as the single item of
                // the event args, and any other exception leaves the click handler.
                List<object> listaParams = new List<object>() { ex.MessageBrilalin };
                EvntHayErrorEnBusqueda(this, new TmspEventArgs(listaParams));
                this.SetFocoInicial();

            }
        }

        protected void grdvwResultados_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "SELECCIONAR")
            {
                // For a ButtonField, CommandArgument holds the row's index within the current
                // page, which indexes DataKeys directly.
                int LintRowIndex = int.Parse(e.CommandArgument.ToString());
                string lstrIdEncontrado = grdvwResultados.DataKeys[LintRowIndex].Value.ToString();
                // The searcher is built only to test its type; no search runs here.
                TmspBuscador buscador = (TmspBuscador)TypeBuscador.GetConstructor(new Type[0]).Invoke(null);
                if (buscador is TmspBuscadorArticulos)
                {
                    string lstrIdRegistroCobro = grdvwResultados.DataKeys[LintRowIndex].Values[1].ToString();
                    if (EvntElementoSeleccionado != null) EvntElementoSeleccionado(this, new TmspEventArgs(new List<object>() 
                        { lstrIdEncontrado, lstrIdRegistroCobro }));
                }
                else
                {
                    if (EvntElementoSeleccionado != null) EvntElementoSeleccionado(this, new TmspEventArgs(
                        new List<object>() { lstrIdEncontrado }));
                }

                btnBuscar.Text = "Buscar";
                ResultadosBusqueda.Visible = false;
                grdvwResultados.Visible = false;
            }
        }

        protected void grdvwResultados_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index is set and the search runs again from the current text box and
            // radio values, which rebinds the grid.
            grdvwResultados.PageIndex = e.NewPageIndex;
            BuscarElementos();
        }

        protected void btnCancelarInferior_Click(object sender, EventArgs e)
        {
            // This closes the results block and restores the navigation link that a multi-row or
            // empty search hid.
            ResultadosBusqueda.Visible = false;
            MostrarBotonNavegacion(true);
            EvntCancelarBusqueda(this, null);
            TmspFocoControl.EstablecerFocoControl(this.txtbxDescripcion, this.Page);
        }
    }
}
