/*
 * Activity summary for a visit that uses a visit-specific persistor and fills the embedded balance
 * and available-credit objects for the visit's client.
 */
using ObdeBex;

namespace ElteVel
{
    public class TmspBoResumenDeActividadesVisita : TmspBoResumenDeActividades
    {
        public TmspBoResumenDeActividadesVisita()
            : base()
        {
            Persistor = new TmspPersistorResumenDeActividadesVisita(this);
            CrearObjetosEmbebidos();
            Inicializar();
        }

        public override void RecuperarObjetosEmbebidos()
        {
            // The client id is assigned to both objects before either ObtenerDatos call.
            int vClienteId = (Persistor as TmspPersistorResumenDeActividadesVisita).GetClienteID();

            FSaldoCliente.ClienteId = vClienteId;
            FCreditoDisponible.ClienteId = vClienteId;

            FSaldoCliente.ObtenerDatos();
            FCreditoDisponible.ObtenerDatos();
        }

    }
}
