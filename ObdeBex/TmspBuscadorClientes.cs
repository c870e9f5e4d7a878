/*
 * Client searcher: attaches a client persistor, builds embedded objects, starts with no search
 * done, and reports its name as CLIENTES.
 */
using BrilalinComun;

namespace ObdeBex
{
    public class TmspBuscadorClientes : TmspBuscador
    {
        public TmspBuscadorClientes()
        {
            FPersitor = new TmspPersBuscadorClientes(this);
            CrearObjetosEmbebidos();

            //Por default
            FBusquedaEfectuada = false;
        }

        protected override string GetNombreBuscador()
        {
            return "CLIENTES";
        }

    }
}
