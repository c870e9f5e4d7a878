using System;
using BrilalinComun;

namespace ElteVel
{
    /// <summary>
    /// Strategy para realizar la validación del usuario en el sistema.
    /// </summary>
    public class TmspValLoginMerWeb : ImspValLogin
    {
        //Se dejan como atributos internos el usuario y el agente
        //por si se necesitan en otros métodos. Debían haber sido argumentos de
        //entrada de los métodos pero como es una interfaz, no se pueden agregar
        //argumentos más que los que implementa la misma.
        private TmspBoAgente FAgente = null;
        private TmspBoUsuario FUsuario = null;

        /// <summary>
        /// Ejecuta la validación correspondiente
        /// </summary>
        public void EjecutarValidacion()
        {
            // Every check below runs inside this try, so any failure aborts the login and reaches
            // the handler that rewrites the no-branch-access message.
            try
            {
                #region versiones compatibles

                // Version compatibility is checked before the user and agent are loaded, so an
                // incompatible database fails before any business lookup.
                TmspStrgyVarGlobales lStrgyVarGlobales = TmspStrgyVarGlobales.GetInstancia();
                TmspSesionBD lSesionConfig = TmspStrgyVarGlobales.GetInstancia().GetSesion("Config");
                TmspSesionBD lSesionMetadatos = TmspStrgyVarGlobales.GetInstancia().GetSesion("Metadatos");
                TmspSesionBD lSesionEmpMer = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");

                TmspCtrlVersionesBrilalin lCtrlVersiones = new TmspCtrlVersionesBrilalin();
                // The same compatibility check runs twice against the Metadatos session: once for
                // the Config session and once for the Empresa session.
                lCtrlVersiones.ChecaCompatiblidad("W1",
                                                  TmspVersionesSis.VersionMR(), 0, lSesionMetadatos,
                                                  lSesionConfig);
                lCtrlVersiones.ChecaCompatiblidad("W1",
                                                  TmspVersionesSis.VersionMR(), 0, lSesionMetadatos,
                                                  lSesionEmpMer);

                TmspCompatibilidadAPI lCompatibilidadAPIs = new TmspCompatibilidadAPI();
                lCompatibilidadAPIs.ChecaCompatibilidadCxc();
                lCompatibilidadAPIs.ChecaCompatibilidadVentas();
                #endregion

                // Must run before VerificarAgente and every later step, because they read FAgente
                // and FUsuario, which start as null.
                RecuperarDatosDelUsuarioYDelAgente();
                VerificarAgente();
                VerificarPermisoDispMovil();

                TmspOperacionesSucursales lOperacionesSucursales;
                lOperacionesSucursales = new TmspOperacionesSucursales();

                // Branch checks apply only under the branch scheme; otherwise login continues
                // straight to updating missed visits.
                if (lOperacionesSucursales.VerificarSiSeEstaTrabajandoBajoElEsquemaDeSucursales())
                {
                    // Agents who register orders get the full cascade of warehouse, branch and
                    // series checks. Other agents only need access to the branch held in the
                    // global session.
                    if (FAgente.RegistraPedidos)
                    {
                        EjecutarValidacionesParaSucursales();
                    }
                    else
                    {
                        TmspStrgyVarGlobales lStrgyVarGlobalesPedidos = TmspStrgyVarGlobales.GetInstancia();
                        TmspValidacionesSucursales lValidacionesSucursales = new TmspValidacionesSucursales();
                        lValidacionesSucursales.ValidarQueElUsuarioTengaAccesoASucursal(lStrgyVarGlobalesPedidos.Usuario.Nombre,
                                                                                             lStrgyVarGlobalesPedidos.SucursalId);
                    }

                    // Collection checks are independent of the order branch, so an agent can go
                    // through both.
                    if (FAgente.RegistraCobros)
                    {
                        EjecutarValidacionesCobros();
                    }
                }

                // Runs only after every validation above has passed.
                TmspActVisitasIncumplidas.Actualizar();
            }
            catch (Exception e)
            {
                // Matched by lowercase text, so this literal must stay in sync with the message
                // that the branch validation throws.
                if (e.Message.ToLower().Contains("el usuario no está autorizado para operar en alguna sucursal"))
                {
                    TmspExcepcionesSucursales lExcepcionesSucursales = new TmspExcepcionesSucursales();
                    lExcepcionesSucursales.LevantarExcepcionCuandoUnUsuarioNoTieneAccesoANingunaSucursal();
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Valida varias cosas del agente y sus series de pedidos
        /// <list>
        /// <item>Verifica que su almacén esté asignado a una sucursal.</item>
        /// <item>Verifica que tenga acceso a la sucursal del almacén para el que trabaja.</item>
        /// <item>Verifica que tenga series de pedidos válidas</item>
        /// </list>
        /// </summary>
        public void EjecutarValidacionesParaSucursales()
        {
            TmspValidacionesSucursalesZennerexRutaWeb lValidacionesSucursalesWeb;
            lValidacionesSucursalesWeb = new TmspValidacionesSucursalesZennerexRutaWeb(TmspEnumeraciones.TmspPagina.IndexWeb);

            //Valida que el agente tenga asignado un almacén, y que este almacén esté asignado a una sucursal
            lValidacionesSucursalesWeb.ValidarElQueAlmacenEsteAsignadoAUnaSucursal(FAgente.AlmacenId);
            // Assumes the previous call already threw if the warehouse has no branch.
            lValidacionesSucursalesWeb.ValidarQueElAgenteTengaAccesoALaSucursalDelAlmacen(FAgente.AlmacenId, FUsuario.Nombre);
            //** LAS VALIDACIONES SE REALIZAN EN CASCADA, ASÍ QUE SE ASUME QUE EL AGENTE TIENE UN ALMACÉN ASIGNADO Y QUE EL MISMO ESTÁ ASIGNADO A UNA SUCURSAL ***/

            //Verifica que tenga una serie de pedidos válida; si la sucursal tiene una sola serie, se la asigna.
            lValidacionesSucursalesWeb.ValidarAgenteTieneSeriePedidosValida(FAgente);
        }

        /// <summary>
        /// Valida que el concepto de ningún sistema esté asignado con folio manual, si ese fuera el caso
        /// el agente podrá hacer su captura de cobros, pero no podrá realizar la transmisión de los mismos. Este procedimiento 
        /// solo aplica para agentes que registren cobros, se seguirá tomando la serie de la sucursal para efectos de control
        /// de sucursales.
        /// </summary>
        public void EjecutarValidacionesCobros()
        {
            TmspValidacionesSucursalesZennerexRutaWeb lValidacionesSucursalesWeb;
            lValidacionesSucursalesWeb = new TmspValidacionesSucursalesZennerexRutaWeb(TmspEnumeraciones.TmspPagina.IndexWeb);
            lValidacionesSucursalesWeb.ValidarConceptoCobrosTieneFolioAutomatico(FAgente);
        }

        /// <summary>
        /// Verifica la existencia del agente.
        /// </summary>
        private void VerificarAgente()
        {
            // An agent with Id 0 after the lookup is treated as not registered for this user.
            if (FAgente.Id == 0)
            {
                throw new TmspException("El usuario " + FUsuario.Nombre + " no está registrado como agente.",
                                       0, String.Empty);
            }
        }

        /// <summary>
        /// Recupera el usuario y el agente a partir del strategy de variables globales.
        /// </summary>
        public void RecuperarDatosDelUsuarioYDelAgente()
        {
            FUsuario = TmspStrgyVarGlobales.GetInstancia().Usuario;

            FAgente = new TmspBoAgente();
            FAgente.RecuperarPorUsuarioBrilalin(FUsuario.Nombre, false);
        }

        /// <summary>
        /// Verifica que el usuario tenga los permisos correspondientes para el manejo de Zennerex en ruta
        /// </summary>
        /// <exception cref="TmspException">
        /// Si el usuario actual no tiene el privilegio para Zennerex en ruta
        /// </exception>
        private void VerificarPermisoDispMovil()
        {
            TmspBoUsuario lUsuario = TmspStrgyVarGlobales.GetInstancia().Usuario;
            // A user without this privilege cannot log in, even when registered as an agent.
            if (!TmspVerificadorDePrivilegio.VerificarPrivilegio(lUsuario, "B60"))
            {
                throw new TmspException("El usuario " + lUsuario.Nombre +
                    " no está habilitado para el manejo de Zennerex en ruta. Consulte al Administrador Zennerex.", 0, string.Empty);
            }
        }
    }
}
