/*
 * Configures the collection viewer. It creates its persistor and registers the filter options that
 * TmspPersistorVisorCobros reads. The options are stored under a section built from the active
 * user and system, and the constructor calls CrearObjetosEmbebidos after the persistor is set.
 */
using System;
using BrilalinComun;

namespace ObdeBex
{
    public class TmspVisorCobros : TmspVisor
    {
        /// <summary>
        /// Local-currency total, written by the persistor on each Recuperar.
        /// </summary>
        public Decimal TotalImporteCobros { get; set; }

        /// <summary>
        /// Constructor de la clase TmspVisorCobros.
        /// </summary>
        public TmspVisorCobros()
        {
            FPersistor = new TmspPersistorVisorCobros(this);
            NombreElementoPlural = "Cobros";
            NombreElementoSingular = "Cobro";

            CrearObjetosEmbebidos();
        }

        /// <summary>
        /// Crea los objetos propios de la clase.
        /// </summary>
        protected override void CrearObjetosEmbebidos()
        {
            base.CrearObjetosEmbebidos();

            string SeccionInfoOpciones;
            SeccionInfoOpciones = "\\" + FUsuarioActivo + "\\" + FSistema + "\\VisorCobros";

            //Inicializamos la lista de opciones
            var vOpcion1 = new TmspOpcion(SeccionInfoOpciones, "Principal")
                {ValorString = "T", GuardarEnRegistry = true};
            // The default Principal of 'T' makes the persistor list collections of every status.
            FListaOpciones.AddOpcion(vOpcion1);

            // Defaults to a one-day period from today to today on the server clock. TipoPeriodo 2
            // is nonzero, so the persistor adds a date condition.
            var vOpcion2 = new TmspOpcionPeriodo(SeccionInfoOpciones, "Periodo")
            {
                TipoPeriodo = 2,
                Dias = 1,
                FechaIni = TmspInfoServerBd.GetFechaHoraServer().Date,
                FechaFin = TmspInfoServerBd.GetFechaHoraServer().Date,
                GuardarEnRegistry = true
            };
            FListaOpciones.AddOpcion(vOpcion2);

            var vOpcion5 = new TmspOpcion(SeccionInfoOpciones, "UsuarioActivo")
                {ValorString = "1", GuardarEnRegistry = true};
            FListaOpciones.AddOpcion(vOpcion5);

            // The default of '-1' is not above zero, so no customer filter applies. The option
            // isn't saved to the registry.
            var vOpcion6 = new TmspOpcion(SeccionInfoOpciones, "Cliente") { ValorString = "-1", GuardarEnRegistry = false };
            FListaOpciones.AddOpcion(vOpcion6);

            var vOpcion7 = new TmspOpcion(SeccionInfoOpciones, "Visita") { ValorString = "-1", GuardarEnRegistry = false };
            FListaOpciones.AddOpcion(vOpcion7);

        }
    }
}
