/*
 * Visit viewer whose constructor wires in TmspPersistorVisorVisitas and then registers the
 * viewer's filter options. CrearObjetosEmbebidos adds the options under a key built from the
 * active user and system, so each user keeps separate settings. The defaults are every status,
 * today's period, the current-user filter on and no client.
 */
using BrilalinComun;

namespace ElteVel
{
    /// <summary>
    /// Descripción breve de TmspVisorVisitasMer.
    /// Clase que se encarga remplazar al visor de visitas del standard donde se guardan sus preferencias.
    /// </summary>
    public class TmspVisorVisitas : TmspVisor
    {
        public TmspVisorVisitas()
        {
            // Receives this viewer, whose filter options it reads and whose DataTableVisor it
            // fills when it retrieves data.
            FPersistor = new TmspPersistorVisorVisitas(this);

            NombreElementoPlural = "Visitas";
            NombreElementoSingular = "Visita";

            CrearObjetosEmbebidos();
        }

        protected override void CrearObjetosEmbebidos()
        {
            base.CrearObjetosEmbebidos();

            string lClave = "\\" + FUsuarioActivo + "\\" + FSistema + "\\VisorVisitas";

            TmspOpcion lOpcionPrincipal = new TmspOpcion(lClave, "Principal");
            lOpcionPrincipal.ValorString = "T";
            lOpcionPrincipal.GuardarEnRegistry = true;
            FListaOpciones.AddOpcion(lOpcionPrincipal);

            TmspOpcionPeriodo lOpcionPeriodo = new TmspOpcionPeriodo(lClave, "Periodo");
            lOpcionPeriodo.TipoPeriodo = TmspEnumeraciones.TmspTipoPeriodo.PerHoy;
            lOpcionPeriodo.Dias = 1;
            // Both dates use the database server's date rather than the local clock.
            lOpcionPeriodo.FechaIni = TmspInfoServerBd.GetFechaHoraServer().Date;
            lOpcionPeriodo.FechaFin = TmspInfoServerBd.GetFechaHoraServer().Date;
            lOpcionPeriodo.GuardarEnRegistry = true;
            FListaOpciones.AddOpcion(lOpcionPeriodo);

            TmspOpcion lOpcionUsuarioActivo = new TmspOpcion(lClave, "UsuarioActivo");
            lOpcionUsuarioActivo.ValorString = "1";
            lOpcionUsuarioActivo.GuardarEnRegistry = true;
            FListaOpciones.AddOpcion(lOpcionUsuarioActivo);

            TmspOpcion lOpcionfiltroCliente = new TmspOpcion(lClave, "Cliente");
            // The default of -1 means no client filter, because the persistor filters only by ids
            // above 0; this option is also not saved to the registry.
            lOpcionfiltroCliente.ValorString = "-1";
            lOpcionfiltroCliente.GuardarEnRegistry = false;
            FListaOpciones.AddOpcion(lOpcionfiltroCliente);
        }
    }
}
