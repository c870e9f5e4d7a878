/*
 * Base for list viewers: CrearObjetosEmbebidos creates the option list and records the current
 * user's name and the system name from TmspStrgyVarGlobales. The Filtro properties then look
 * options up by fixed names. LlenarVisor hands filling to FPersistor, which the viewer must assign
 * first, while Guardar and Recuperar save or reload the user's options. TmspPersistorVisor selects
 * the Empresa database session and builds the date condition for a period filter.
 */
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Base de los visores (listas de clientes, visitas, pedidos, cobros): los filtros son opciones
    /// del usuario (Principal, Periodo, Cliente, Descripcion, UsuarioActivo) y el persistor llena la tabla.
    /// </summary>
    public abstract class TmspVisor
    {
        protected TmspPersistorVisor FPersistor;
        protected TmspListaOpciones FListaOpciones;
        public string FUsuarioActivo;
        protected string FSistema;

        public string NombreElementoSingular { get; set; }
        public string NombreElementoPlural { get; set; }
        public DataTable DataTableVisor { get; set; }

        public TmspOpcion FiltroPrincipal
        {
            get { return FListaOpciones.GetOpcion("Principal"); }
        }

        public TmspOpcion FiltroCliente
        {
            get { return FListaOpciones.GetOpcion("Cliente"); }
        }

        public TmspOpcion FiltroDescripcion
        {
            get { return FListaOpciones.GetOpcion("Descripcion"); }
        }

        public TmspOpcion FiltroUsuarioActivo
        {
            get { return FListaOpciones.GetOpcion("UsuarioActivo"); }
        }

        public TmspOpcionPeriodo FiltroPeriodo
        {
            // Uses as, so the result is null when the Periodo option is missing or not a
            // TmspOpcionPeriodo.
            get { return FListaOpciones.GetOpcion("Periodo") as TmspOpcionPeriodo; }
        }

        protected virtual void CrearObjetosEmbebidos()
        {
            FListaOpciones = new TmspListaOpciones();
            TmspStrgyVarGlobales lStvg = TmspStrgyVarGlobales.GetInstancia();
            // Needs a logged-in user in the global state; a null Usuario throws here.
            FUsuarioActivo = lStvg.Usuario.Nombre;
            FSistema = lStvg.Sistema;
        }

        public void LlenarVisor()
        {
            FPersistor.Recuperar();
        }

        public void Guardar()
        {
            FListaOpciones.Guardar();
        }

        public void Recuperar(bool ALazyMode)
        {
            FListaOpciones.Recuperar();
        }
    }

    /// <summary>
    /// Base de los persistores de visores.
    /// </summary>
    public abstract class TmspPersistorVisor : TmspPersistor
    {
        public override void Recuperar()
        {
            // Points this persistor's queries at the Empresa database session.
            SetSesion("Empresa");
        }

        //Condición SQL de fechas del periodo sobre AAlias.ACampoFecha
        protected string GetCondicionPeriodo(TmspOpcionPeriodo APeriodo, string ACampoFecha, string ATabla, string AAlias, TmspVisor AVisor)
        {
            System.DateTime lFechaIni, lFechaFin;
            // The period is resolved against the database server's date and time, not the web
            // server's clock.
            APeriodo.GetFechas(TmspInfoServerBd.GetFechaHoraServer(), out lFechaIni, out lFechaFin);
            // The cast to DATE drops the time of day, BETWEEN includes both ends, and the trailing
            // space lets further clauses be appended; alias V and field FECHA give CAST(V.FECHA AS
            // DATE) BETWEEN 'yyyy-MM-dd' AND 'yyyy-MM-dd'.
            return "CAST(" + AAlias + "." + ACampoFecha + " AS DATE) BETWEEN '" + lFechaIni.ToString("yyyy-MM-dd") +
                "' AND '" + lFechaFin.ToString("yyyy-MM-dd") + "' ";
        }
    }
}
