/*
 * Runs one parameterized UPDATE on the "Empresa" session inside a transaction keyed by a new owner
 * object, and start, commit and rollback must all receive that same object; an
 * ApplicationException rolls the work back and is rethrown.
 */
using System;
using BrilalinComun;

namespace ElteVel
{
    /// <summary>
    /// Marca como incumplidas (N) las visitas planeadas (L) del agente conectado cuya fecha ya pasó.
    /// </summary>
    public static class TmspActVisitasIncumplidas
    {
        public static void Actualizar()
        {
            TmspSesionBD lSesion = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            object lOwner = new object();
            try
            {
                lSesion.StartTransaction(lOwner);
                // The cast drops the time of day, so a visit planned for any hour today stays L
                // until tomorrow.
                lSesion.SetQuery("UPDATE VISITAS SET ESTATUS = 'N' WHERE ESTATUS = 'L' AND CAST(FECHA_PLANEADA AS DATE) < CURRENT_DATE " +
                    "AND AGENTE_ID IN (SELECT AGENTE_ID FROM AGENTES WHERE UPPER(USUARIO) = UPPER(@USUARIO))");
                // Both sides are upper-cased, so the connected user's name matches AGENTES.USUARIO
                // whatever its case.
                lSesion.SetQueryParam("USUARIO", TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre);
                lSesion.EjecutarQueryUpdate();
                lSesion.CommitTransaction(lOwner);
            }
            catch (ApplicationException)
            {
                lSesion.RollbackTransaction(lOwner);
                throw;
            }
        }
    }
}
