/*
 * Loads the table of charges for an assigned client through a persistor, leaving the table null
 * when the client is new.
 */
using System.Data;
using BrilalinComun;

namespace ObdeBex
{
    public class TmspListaCobrosXLiberar
    {
        private readonly TmspPersistorListaCobrosXLiberar FPersistor;
        private DataTable FCobrosXLiberar;

        public TmspBoCliente Cliente { get; set; }
        public DataTable CobrosXLiberar
        {
            get { return FCobrosXLiberar; }
        }

        public TmspListaCobrosXLiberar()
        {
            FPersistor = new TmspPersistorListaCobrosXLiberar();
        }

        public void ObtenerCobrosXLiberar()
        {
            if (Cliente == null)
            {
                throw new TmspException("El cliente no ha sido asignado", 0, "TmspListaCobrosXLiberar");
            }
            // Clearing first means a new client, or a load that throws, never leaves the previous
            // client's rows in CobrosXLiberar.
            FCobrosXLiberar = null;
            if (Cliente.EsClienteNuevo)
            {
                return;
            }
            // The table comes back through the ref argument, so the field holds whatever the
            // persistor assigns.
            FPersistor.ObtenerCobrosXLiberar(Cliente, ref FCobrosXLiberar);
        }
    }
}
