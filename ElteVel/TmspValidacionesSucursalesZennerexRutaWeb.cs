/*
 * Branch validations for the web route module. Each public method checks one rule through the
 * branch-operations object or a persistor. When the rule fails, it creates a
 * TmspExcepcionesSucursalesZennerexRutaWeb for the page given to the constructor and calls the
 * LevantarExcepcion method for that case. The methods share only that page and the
 * branch-operations object, so callers choose which checks to run and in what order.
 * ValidarAgenteTieneSeriePedidosValida is the only method here that writes data: it may assign a
 * series to the agent and save it.
 */
using System;
using BrilalinComun;
using ObdeBex;

namespace ElteVel
{
    /// <summary>
    /// Clase que contiene el conjunto de validaciones para sucursales.
    /// </summary>
    public class TmspValidacionesSucursalesZennerexRutaWeb : TmspValidacionesSucursales
    {
        #region Attributes

        /// <summary>
        /// Page handed to every exception object created here, so each reported failure carries the
        /// place where the validations run.
        /// </summary>
        TmspEnumeraciones.TmspPagina FPaginaDondeSeEjecutaranLasValidaciones;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public TmspValidacionesSucursalesZennerexRutaWeb(TmspEnumeraciones.TmspPagina APaginaDondeSeEjecutaranLasValidaciones)
        {
            FPaginaDondeSeEjecutaranLasValidaciones = APaginaDondeSeEjecutaranLasValidaciones;
            // Sets the branch-operations field inherited from the base class; the validation
            // methods call it without checking it for null.
            FOperacionesSucursales = new TmspOperacionesSucursales();
        }

        /// <summary>
        /// Valida que el almacen del agente esté asignado a una sucursal.
        /// </summary>
        public void ValidarElQueAlmacenEsteAsignadoAUnaSucursal(int AIdDelAlmacen)
        {
            TmspExcepcionesSucursalesZennerexRutaWeb lExcepcionesSucursalesMWeb;

            // Uses the element type "ALMACENES" with the warehouse id; only a negative answer
            // leads to the exception call.
            if (!FOperacionesSucursales.VerificarSiUnElementoEstaAsignadoASucursal(AIdDelAlmacen, "ALMACENES"))
            {
                lExcepcionesSucursalesMWeb = new TmspExcepcionesSucursalesZennerexRutaWeb(FPaginaDondeSeEjecutaranLasValidaciones);
                lExcepcionesSucursalesMWeb.LevantarExcepcionCuandoUnAlmacenNoEstaAsignadoAUnaSucursal();
            }
        }

        /// <summary>
        /// Valida que el agente tenga acceso a la sucursal del almacen con el que trabaja.
        /// </summary>
        public void ValidarQueElAgenteTengaAccesoALaSucursalDelAlmacen(int AIdDelAlmacen, string ANombreDelUsuario)
        {
            TmspExcepcionesSucursalesZennerexRutaWeb lExcepcionesSucursalesMWeb;
            TmspOperacionesSucursales lOperacionesSucursales;

            // The access check is skipped for a null or empty user name and for SYSDBA in any
            // letter case, e.g. "sysdba" passes without any branch query.
            if (!string.IsNullOrEmpty(ANombreDelUsuario) && ANombreDelUsuario.ToUpper() != "SYSDBA")
            {
                if (!FOperacionesSucursales.VerificarSiUsuarioTieneAccesoASucursalDeElemento(AIdDelAlmacen, ANombreDelUsuario, "ALMACENES"))
                {
                    lExcepcionesSucursalesMWeb = new TmspExcepcionesSucursalesZennerexRutaWeb(FPaginaDondeSeEjecutaranLasValidaciones);

                    lOperacionesSucursales = new TmspOperacionesSucursales();
                    // The warehouse's branch name is set on the exception object before its
                    // raising method is called, so the name is available at that point.
                    lExcepcionesSucursalesMWeb.NombreSucursal = lOperacionesSucursales.RecuperarNombreDeSucursalAlaQuePerteneceUnElemento("ALMACENES", AIdDelAlmacen);

                    lExcepcionesSucursalesMWeb.LevantarExcepcionCuandoElAgenteNoTengaAccesoALaSucursalDelAlmacen();
                }
            }
        }

        /// <summary>
        /// Valida que el usuario tenga acceso a la sucursal a la que está intentando acceder.
        /// </summary>
        public void ValidarQueUnUsuarioTengaAccesoAUnaSucursal(string ANombreDelUsuario, int AIdDeLaSucursal)
        {
            TmspExcepcionesSucursalesZennerexRutaWeb lExcepcionesSucursalesMWeb;
            TmspPersistorSucursal lPersistorSucursal;

            if (!FOperacionesSucursales.VerificarSiUsuarioTieneAccesoASucursal(AIdDeLaSucursal, ANombreDelUsuario))
            {
                lExcepcionesSucursalesMWeb = new TmspExcepcionesSucursalesZennerexRutaWeb(FPaginaDondeSeEjecutaranLasValidaciones);

                lPersistorSucursal = new TmspPersistorSucursal("Empresa");
                // Here the branch name is read through a branch persistor on the "Empresa" session
                // from the branch id directly, not from a warehouse.
                lExcepcionesSucursalesMWeb.NombreSucursal = lPersistorSucursal.RecuperarNombreDeSucursal(AIdDeLaSucursal);

                lExcepcionesSucursalesMWeb.LevantarExcepcionCuandoUnAgenteNoTieneAccesoAUnaSucursal();
            }
        }

        /// <summary>
        /// Valida que el agente tenga seriePedidoValida.
        /// </summary>
        public void ValidarAgenteTieneSeriePedidosValida(TmspBoAgente ABoAgente)
        {
            TmspExcepcionesSucursalesZennerexRutaWeb lExcepcionesSucursalesMWeb;
            TmspPersistorSucursal lPersistorSucursal;

            lPersistorSucursal = new TmspPersistorSucursal("Empresa");

            // An agent without a series gets one chosen from its branch's series; an agent that
            // already has a series has it checked against that branch instead.
            if (string.IsNullOrEmpty(ABoAgente.SeriePedidos))
            {
                //Se recuperan las series de pedidos de la sucursal a la que pertenece el agente
                var lLista = lPersistorSucursal.RecuperarListaSeriesPedidosSucursal(ABoAgente.SucursalId);

                //A partir de la lista de series de pedidos de sucursal, se determina qué serie tomará el agente
                if (lLista.Count == 0)
                {
                    lExcepcionesSucursalesMWeb = new TmspExcepcionesSucursalesZennerexRutaWeb(FPaginaDondeSeEjecutaranLasValidaciones);
                    lExcepcionesSucursalesMWeb.LevantarExcepcionUsuarioSinSeriePedidos();
                    return;
                }
                else if (lLista.Count == 1)
                {
                    // With exactly one series in the branch, that series is assigned to the agent
                    // and saved through the agent persistor. For example, a branch whose only
                    // series is "A" leaves the agent stored with SeriePedidos "A".
                    ABoAgente.SeriePedidos = lLista[0];
                    TmspPersistorAgente lPersAgente = new TmspPersistorAgente(ABoAgente);
                    lPersAgente.Guardar();
                    return;
                }
                else if (lLista.Count > 1)
                {
                    // With several series nothing is chosen automatically; the same exception
                    // method as in the empty case is called, and the agent is left unchanged.
                    lExcepcionesSucursalesMWeb = new TmspExcepcionesSucursalesZennerexRutaWeb(FPaginaDondeSeEjecutaranLasValidaciones);
                    lExcepcionesSucursalesMWeb.LevantarExcepcionUsuarioSinSeriePedidos();
                    return;
                }
            }
            else
            {
                // Uses the agent's own SucursalId, so the existing series must belong to the
                // agent's branch.
                if (!lPersistorSucursal.SeriePedidosEstaAsignadaASucursal(ABoAgente.SeriePedidos, ABoAgente.SucursalId))
                {
                    lExcepcionesSucursalesMWeb = new TmspExcepcionesSucursalesZennerexRutaWeb(FPaginaDondeSeEjecutaranLasValidaciones);
                    lExcepcionesSucursalesMWeb.LevantarExcepcionSeriePedidosNoEsValida();
                }
            }
        }

        /// <summary>
        /// Valida que el concepto de cobros que tenga asignado el agente, tenga folio automático.
        /// </summary>
        public void ValidarConceptoCobrosTieneFolioAutomatico(TmspBoAgente ABoAgente)
        {
            TmspExcepcionesSucursalesZennerexRutaWeb lExcepcionesSucursalesMWeb;
            TmspPersistorConceptoCc lPersConcepto;

            lPersConcepto = new TmspPersistorConceptoCc();

            // Checks the agent's collection concept within the agent's branch; the exception
            // method is called only when that concept lacks automatic folios there.
            if (!lPersConcepto.TieneFolioAutomaticoEnSucursal(ABoAgente.ConceptoId, ABoAgente.SucursalId))
            {
                lExcepcionesSucursalesMWeb = new TmspExcepcionesSucursalesZennerexRutaWeb(FPaginaDondeSeEjecutaranLasValidaciones);
                lExcepcionesSucursalesMWeb.LevantarExcepcionConceptoSinFolioAutomatico();
            }
        }
        #endregion
    }
}
