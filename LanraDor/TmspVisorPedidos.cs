using BrilalinComun;

namespace LanraDor
{
    #region TmspVisorPedidos

    /// <summary>
    /// Clase que se encarga de manejar información con respecto a los
    /// pedidos ingresados por todos los representantes
    /// </summary>
    public class TmspVisorPedidos : TmspVisor
    {
        #region Propiedades

        /// <summary>
        /// Propiedad que guarda el total de importe de pedidos
        /// </summary>
        public decimal TotalImportePedidos { get; set; }

        #endregion

        /// <summary>
        /// Constructor que le agrega un persistor a la clase
        /// </summary>
        public TmspVisorPedidos()
        {
            // Lo primero que se hace es agregar el persistor
            FPersistor = new TmspPersistorVisorPedidos(this);

            // A continuación colocamos nuestro
            // nombre del objeto de negocio en plural y singular
            base.NombreElementoPlural = "Pedidos";
            // FPersistor and both names are in place before CrearObjetosEmbebidos runs at the end
            // of the constructor.
            base.NombreElementoSingular = "Pedido";

            // A continuación, colocamos cada objeto embebido 
            // que le deseemos proporcionar a nuestro objeto de negocio
            CrearObjetosEmbebidos();
        }


        /// <summary>
        /// Método que se encarga de crear las variables globales en Registry
        /// </summary>
        protected override void CrearObjetosEmbebidos()
        {
            // The base options are created first. This viewer's options then go under
            // \FUsuarioActivo\FSistema\VisorPedidos, with the user before the system. Principal
            // (default "T"), Periodo and UsuarioActivo (default "1") are marked to be saved in the
            // registry. Cliente and Visita are not saved and start at "-1". The period defaults to
            // a single day, with both ends set to the server's current date.
            base.CrearObjetosEmbebidos();

            // Referencia al nombre del usuario
            string lstrUsuario = "\\" + FUsuarioActivo + "\\" + FSistema + @"\VisorPedidos";

            // Opcion que hace referencia al tipo de venta que se haya elegido
            TmspOpcion lOpcPrincipal = new TmspOpcion(lstrUsuario, "Principal")
            {
                ValorString = "T",
                GuardarEnRegistry = true
            };

            // Agrega la OPCION al objeto de lista de opciones
            FListaOpciones.AddOpcion(lOpcPrincipal);

            // Opcion que hace referencia al último período en que se realizó la
            // última consulta del representante seleccionado, por defecto el hoy
            TmspOpcionPeriodo lOpcPeriodo = new TmspOpcionPeriodo(lstrUsuario, "Periodo")
            {
                TipoPeriodo = (int)TmspOpcionPeriodo.TmspTipoPeriodo.tppDia,
                FechaIni = TmspInfoServerBd.GetFechaHoraServer().Date,
                FechaFin = TmspInfoServerBd.GetFechaHoraServer().Date,
                Dias = 1,
                GuardarEnRegistry = true
            };

            // Agrega la OPCION al objeto de lista de opciones
            FListaOpciones.AddOpcion(lOpcPeriodo);

            // Opcion que agrega el último representante activo en el sistema utilizado
            TmspOpcion lOpcUsuarioActivo = new TmspOpcion(lstrUsuario, "UsuarioActivo")
            {
                ValorString = "1",
                GuardarEnRegistry = true
            };

            // Agrega la OPCION al objeto de lista de opciones
            FListaOpciones.AddOpcion(lOpcUsuarioActivo);

            // Opción que agrega el tipo de cliente
            TmspOpcion lOpcCliente = new TmspOpcion(lstrUsuario, "Cliente")
            {
                ValorString = "-1",
                GuardarEnRegistry = false
            };

            // Agrega la OPCION al objeto de lista de opciones
            FListaOpciones.AddOpcion(lOpcCliente);

            // Opción que agrega la visita
            TmspOpcion lOpcVisita = new TmspOpcion(lstrUsuario, "Visita")
            {
                ValorString = "-1",
                GuardarEnRegistry = false
            };

            // Agrega la OPCION al objeto de lista de opciones
            FListaOpciones.AddOpcion(lOpcVisita);
        }
    }

    #endregion
}
