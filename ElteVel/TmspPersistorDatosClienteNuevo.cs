using System;
using BrilalinComun;

namespace ElteVel
{
    /// <summary>
    ///   Objeto encargado de la recuperación,
    ///   guardado y borrado de datos de Cliente Nuevo
    /// </summary>
    public class TmspPersistorDatosClienteNuevo : TmspPersistor
    {
        #region Miembros privados

        readonly TmspBoDatosClienteNuevo FBoDatosClienteNuevo;

        #endregion

        #region Miembros públicos

        #region Constructores

        public TmspPersistorDatosClienteNuevo(TmspBoDatosClienteNuevo ADatosClienteNuevo)
        {
            // A null is rejected at construction with code 0 instead of failing later on first
            // use.
            if (ADatosClienteNuevo == null)
            {
                throw new TmspException("No se indicó Cliente Nuevo.", 0);
            }
            // All data access goes through the global "Empresa" session.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FBoDatosClienteNuevo = ADatosClienteNuevo;
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Nothing is read here, so Recuperar(int) only records the visit Id.
        /// </summary>
        public override void Recuperar()
        {
        }

        /// <summary>
        /// Asigna la visita indicada y recupera los datos del cliente nuevo.
        /// </summary>
        /// <param name="AElementoId">Id de la visita.</param>
        public override void Recuperar(int AElementoId)
        {
            FBoDatosClienteNuevo.VisitaId = AElementoId;
            Recuperar();
        }

        public override void Eliminar()
        {
        }

        /// <summary>
        /// No se permite guardar los datos del cliente nuevo; siempre lanza una excepción.
        /// </summary>
        public override void Guardar()
        {
            // This is a plain System.Exception, so handlers that catch only TmspException types do
            // not see it.
            throw new Exception("No existe tabla para guardar los datos del cliente nuevo.");
        }
        #endregion

        #endregion
    }
}
