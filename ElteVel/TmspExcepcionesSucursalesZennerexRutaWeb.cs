/*
 * Each public method throws a TmspException with a fixed message about the agent's branch,
 * warehouse, order series or collection concept. They all go through one private helper, which
 * appends an action sentence chosen by the page given at construction and then a request to
 * consult the administrator. The page's name also goes into the exception as its third argument.
 * Two of the messages embed NombreSucursal, so it has to be set before those methods are called.
 */
using BrilalinComun;

namespace ElteVel
{
    /// <summary>
    /// Excepciones de las validaciones de sucursales de Zennerex en ruta web. El mensaje
    /// indica la página donde se ejecutó la validación.
    /// </summary>
    public class TmspExcepcionesSucursalesZennerexRutaWeb : TmspExcepcionesSucursales
    {
        private readonly TmspEnumeraciones.TmspPagina FPagina;

        public string NombreSucursal { get; set; }

        public TmspExcepcionesSucursalesZennerexRutaWeb(TmspEnumeraciones.TmspPagina APagina)
        {
            FPagina = APagina;
        }

        /// <summary>
        /// Always throws, so none of the public methods ever returns normally.
        /// </summary>
        private void Levantar(string AMensaje)
        {
            // For example, on any page other than IndexWeb a missing warehouse branch reads "El
            // almacén del agente no está asignado a una sucursal. No es posible continuar con la
            // captura. Consulte al Administrador."
            string lAccion = FPagina == TmspEnumeraciones.TmspPagina.IndexWeb ? " No es posible entrar a Zennerex en ruta." : " No es posible continuar con la captura.";
            throw new TmspException(AMensaje + lAccion + " Consulte al Administrador.", 0, FPagina.ToString());
        }

        public void LevantarExcepcionCuandoUnAlmacenNoEstaAsignadoAUnaSucursal()
        {
            Levantar("El almacén del agente no está asignado a una sucursal.");
        }

        public void LevantarExcepcionCuandoElAgenteNoTengaAccesoALaSucursalDelAlmacen()
        {
            // If NombreSucursal was never set, the concatenation leaves nothing where the branch
            // name goes.
            Levantar("El agente no tiene acceso a la sucursal " + NombreSucursal + " a la que pertenece su almacén.");
        }

        public void LevantarExcepcionCuandoUnAgenteNoTieneAccesoAUnaSucursal()
        {
            Levantar("El agente no tiene acceso a la sucursal " + NombreSucursal + ".");
        }

        public void LevantarExcepcionUsuarioSinSeriePedidos()
        {
            Levantar("El agente no tiene asignada una serie de pedidos válida.");
        }

        public void LevantarExcepcionSeriePedidosNoEsValida()
        {
            Levantar("La serie de pedidos del agente no está asignada a su sucursal.");
        }

        public void LevantarExcepcionConceptoSinFolioAutomatico()
        {
            Levantar("El concepto de cobros del agente no tiene folio automático en su sucursal.");
        }
    }
}
