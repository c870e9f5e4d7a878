using BrilalinComun;

namespace ObdeBex
{
    /// <summary>
    /// Implementa el visor de clientes.
    /// </summary>
    public class  TmspVisorClientes : TmspVisor
    {
        /// <summary>
        /// Constructor de la clase TmspVisorClientes.
        /// </summary>
        public TmspVisorClientes()
        {
            // The persistor keeps this instance and reads its filters when Recuperar runs. Those
            // filters are created below.
            FPersistor= new TmspPersistorVisorClientes(this);
            NombreElementoPlural = "Clientes";
            NombreElementoSingular = "Cliente";

            CrearObjetosEmbebidos();
        }

        /// <summary>
        /// Crea los objetos propios de la clase
        /// </summary>
        protected override void CrearObjetosEmbebidos()
        {
            base.CrearObjetosEmbebidos();

            string SeccionInfoOpciones;
            // Options are stored per user and per system under the VisorClientes section.
            SeccionInfoOpciones = "\\" + FUsuarioActivo + "\\" + FSistema + "\\VisorClientes";

            //Inicializamos la lista de opciones
            var vOpcion1 = new TmspOpcion(SeccionInfoOpciones, "Principal") {ValorString = "A", GuardarEnRegistry = true};
            FListaOpciones.AddOpcion(vOpcion1);


            var vOpcion5 = new TmspOpcion(SeccionInfoOpciones, "UsuarioActivo") {ValorString = "1", GuardarEnRegistry = true};
            FListaOpciones.AddOpcion(vOpcion5);


            // The description is not saved, so each new viewer starts without a text filter.
            var vOpcion6 = new TmspOpcion(SeccionInfoOpciones, "Descripcion") { ValorString = "", GuardarEnRegistry = false };
            FListaOpciones.AddOpcion(vOpcion6);
        }
    }
}
