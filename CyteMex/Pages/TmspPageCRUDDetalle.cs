using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrilalinComun;
using CyteMex;
using JalreVo;
using System.Collections.Generic;

namespace CyteMex.Pages
{
    /// <summary>
    /// Página Web de detalle de un documento.
    /// </summary>
    public abstract class TmspPageCRUDDetalle : TmspPage
    {
        /// <summary>
        /// Identificador de la partida.
        /// </summary>
        protected Int32 FIdPartida;

        /// <summary>
        /// Nombre de la página del documento.
        /// </summary>
        protected String FPageDocumentoNombre;

        /// <summary>
        /// Componente de usuario con el buscador.
        /// </summary>
        protected TmspUCBuscador FUCBuscador;

        /// <summary>
        /// Lee los permisos que tiene el usuario que se ha conectado en la página.
        /// </summary>
        protected abstract void LeerPermisosUsuario();

        /// <summary>
        /// Rellena los parámetros del crud del detalle de documento
        /// </summary>
        protected abstract void SetParamsCRUDDetalle();

        /// <summary>
        /// Personaliza la pantalla en el inicio de edición.
        /// </summary>
        protected abstract void InicioEdicion();

        /// <summary>
        /// Personaliza la pantalla en el inicio de consulta.
        /// </summary>
        protected abstract void InicioBrowse();

        /// <summary>
        /// Personaliza la pantalla en el inicio de altas.
        /// </summary>
        protected abstract void InicioAlta();

        /// <summary>
        /// Rellena el título de la página, los mensajes de error de todos los campos del BO,
        /// inicializa los grids si los hubiera y pone el foco en la primera componente editable de la pantalla.
        /// </summary>
        protected abstract void ConfiguracionInicialPagina();

        /// <summary>
        /// Fija el foco en la componente ui que el implementador elija.
        /// </summary>
        protected abstract void EstableceFocoInicialAlta();

        /// <summary>
        /// Fija el foco en la componente ui que el implementador elija.
        /// </summary>
        protected abstract void EstableceFocoInicialEdicion();

        /// <summary>
        /// Acción a hacer cuando el usuario selecciona un elemento de los encontrados en la búsqueda.
        /// </summary>
        /// <param name="Args">Valores de las columnas correspondientes a la fila que ha seleccionado el usuario.</param>
        protected abstract void ElementoBusquedaSeleccionado(List<Object> Args);

        /// <summary>
        /// Acción a realizar cuando el usuario cancela la búsqueda.
        /// </summary>
        protected abstract void CancelarBusquedaElemento();

        /// <summary>
        /// Muestra los elementos encontrados en la búsqueda.
        /// </summary>
        protected abstract void MostrarResultadosBusqueda();

        /// <summary>
        /// Borra los cambios realizados en una partida aún no guardada.
        /// </summary>
        protected abstract void BorrarDetalle(int APartida);

        /// <summary>
        /// Muestra valores por defecto en página en alta.
        /// </summary>
        protected abstract void MostrarValoresInicialesAlta();

        /// <summary>
        /// Muestra valores por defecto en página en consulta.
        /// </summary>
        protected abstract void MostrarValoresInicialesBrowse();

        /// <summary>
        /// Muestra valores por defecto en página en edición.
        /// </summary>
        protected abstract void MostrarValoresInicialesEdicion();

        /// <summary>
        /// Evento que se ejecuta cuando se ha cargado la página.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        protected sealed override void Page_Load_Hook(Object sender, EventArgs e)
        {
            // Runs on every request, including postbacks, before any of the initial setup.
            ValidarModo();
            SetParamsCRUDDetalle();
            RecuperaIdPartida();
            // The first request configures the screen by mode; postbacks skip this and keep the
            // state the controls already hold.
            if (!Page.IsPostBack)
            {
                LeerPermisosUsuario();
                ConfiguraModo();
                ConfiguracionInicialPagina();
                MostrarValoresIniciales();
                EstableceFocoInicial();
            }
            // Event subscriptions live only on the current page instance, so they are attached
            // again on every request. Without this, a postback from the search control would reach
            // no handler.
            ConfigurarUserControlSinPersistencia();
        }

        /// <summary>
        /// Cogemos el Id que nos ha pasado la página de documento.
        /// </summary>
        private void RecuperaIdPartida()
        {
            // Without an Id in the query string, FIdPartida keeps its default of 0.
            if (Request.QueryString["Id"] != null)
            {
                try
                {
                    // int.Parse throws on text that is not a number or does not fit an Int32, for
                    // example "abc" or "99999999999".
                    FIdPartida = int.Parse(Request.QueryString["Id"]);
                }
                catch (Exception)
                {
                    // The page keeps loading after this error, with FIdPartida still 0.
                    this.SetMensajeError("No se pudo recuperar el identificador de la partida.");
                }
            }
        }

        /// <summary>
        /// Configura el modo que viene por parámetros.
        /// </summary>
        private void ConfiguraModo()
        {
            // Modo is compared case-sensitively. A missing or unknown value runs no initialization
            // here, whereas the document page throws in that case.
            String modo = Request.QueryString["Modo"];
            switch (modo)
            {
                case "alta":
                    InicioAlta();
                    break;
                case "edicion":
                    InicioEdicion();
                    break;
                case "browse":
                    InicioBrowse();
                    break;
            }
        }

        /// <summary>
        /// Pone el foco inicial según el modo de la página.
        /// </summary>
        private void EstableceFocoInicial()
        {
            // Browse and any other mode set no initial focus.
            if (Request.QueryString["Modo"] == "alta")
            {
                EstableceFocoInicialAlta();
            }
            else if (Request.QueryString["Modo"] == "edicion")
            {
                EstableceFocoInicialEdicion();
            }
        }

        /// <summary>
        /// Configura el componente de usuario sin persistencia.
        /// </summary>
        protected virtual void ConfigurarUserControlSinPersistencia()
        {
            // A new page instance is built for each request, so adding these handlers on every
            // load does not subscribe them twice.
            FUCBuscador.EvntElementoSeleccionado += new EventHandler(usrctrlBuscador_EvntElementoSeleccionado);
            FUCBuscador.EvntHacerBusqueda += new EventHandler(usrctrlBuscador_EvntHacerBusqueda);
            FUCBuscador.EvntNoHayCoincidencias += new EventHandler(usrctrlBuscador_EvntNoHayCoincidencias);
            FUCBuscador.EvntCancelarBusqueda += new EventHandler(usrctrlBuscador_EvntCancelarBusqueda);
            FUCBuscador.EvntHayErrorEnBusqueda += new EventHandler(usrctrlBuscador_EvntHayErrorEnBusqueda);
        }

        /// <summary>
        /// Acción a realiar cuando el usuario selecciona un elemento de los encontrados en la búsqueda.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrctrlBuscador_EvntElementoSeleccionado(object sender, System.EventArgs e)
        {
            // The search control must raise this event with a TmspEventArgs; any other EventArgs
            // type throws InvalidCastException here.
            TmspEventArgs TmspE = (TmspEventArgs)e;
            ElementoBusquedaSeleccionado(TmspE.Datos);
        }

        /// <summary>
        /// Acción a realizar cuando el usuario cancela la búsqueda.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrctrlBuscador_EvntCancelarBusqueda(object sender, EventArgs e)
        {
            CancelarBusquedaElemento();
        }

        /// <summary>
        /// Acción para el fin de cuando el usuario realiza una búsqueda.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrctrlBuscador_EvntHacerBusqueda(object sender, EventArgs e)
        {
            MostrarResultadosBusqueda();
        }

        /// <summary>
        /// Acción para el fin de cuando el usuario realiza una búsqueda y no hay coincidencias.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrctrlBuscador_EvntNoHayCoincidencias(object sender, System.EventArgs e)
        {
            // The no-match case goes to the same method, so MostrarResultadosBusqueda has to
            // handle an empty result.
            MostrarResultadosBusqueda();
        }

        /// <summary>
        /// Acción para el fin de cuando hay error en la búsqueda.
        /// </summary>
        /// <param name="sender">Objeto que lanza este evento.</param>
        /// <param name="e">Parámetros de entrada.</param>
        void usrctrlBuscador_EvntHayErrorEnBusqueda(object sender, System.EventArgs e)
        {
            TmspEventArgs TmspE = (TmspEventArgs)e;
            // The first element of Datos holds the error text; an empty Datos list throws.
            TmspMensajesWeb.Error(LabelMensajes, TmspE.Datos[0].ToString());
        }

        /// <summary>
        /// Pone los valores iniciales del documento en la página.
        /// </summary>
        private void MostrarValoresIniciales()
        {
            // Same mode values as ConfiguraModo; a missing or unknown mode shows no initial
            // values.
            String modo = Request.QueryString["Modo"];
            switch (modo)
            {
                case "alta":
                    MostrarValoresInicialesAlta();
                    break;
                case "edicion":
                    MostrarValoresInicialesEdicion();
                    break;
                case "browse":
                    MostrarValoresInicialesBrowse();
                    break;
            }
        }

        /// <summary>
        /// Cambia las propiedades del MasterPage relacionadas con el mapeado web.
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            FTextoBotonNav = "Regresar";
            FMostrarBotonInicio = true;

            // The nav text stays "Regresar" in every mode; only the home button is limited to
            // browse.
            if (Request.QueryString["Modo"] != "browse")
            {
                FMostrarBotonInicio = false;
            }
        }
    }
}
