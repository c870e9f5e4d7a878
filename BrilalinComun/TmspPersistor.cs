namespace BrilalinComun
{
    /// <summary>
    /// Base de los persistores: guarda la sesión de base de datos con la que trabajan.
    /// </summary>
    public abstract class TmspPersistor
    {
        /// <summary>
        /// Stays null until SetSesion or a subclass assigns it, and every helper below needs it.
        /// </summary>
        protected TmspSesionBD FSesionBD;

        protected TmspPersistor()
        {
        }

        public virtual void Recuperar()
        {
        }

        //Los persistores que sólo implementan Recuperar() leen el Id de su objeto
        public virtual void Recuperar(int AId)
        {
            // The Id is ignored here.
            Recuperar();
        }

        public virtual void Guardar()
        {
        }

        public virtual void Eliminar()
        {
        }

        public virtual void Cancelar()
        {
        }

        public void SetSesion(string ANombreSesion)
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ANombreSesion);
        }

        protected void ConfigTransaction()
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
        }

        protected void StartTransaction(object AOwner)
        {
            // The commit must receive the same owner object.
            FSesionBD.StartTransaction(AOwner);
        }

        protected void CommitTransaction(object AOwner)
        {
            FSesionBD.CommitTransaction(AOwner);
        }
    }
}
