/*
 * Article finder that plugs TmspPersistorBuscadorArticulos into the generic finder and marks that
 * no search has run yet.
 */
using BrilalinComun;

namespace DorreRel
{
	public class TmspBuscadorArticulos : TmspBuscador
	{
		public TmspBuscadorArticulos()
		{
			FPersitor = new TmspPersistorBuscadorArticulos(this);
			CrearObjetosEmbebidos();
			FBusquedaEfectuada = false;
		}

        protected override string GetNombreBuscador() 
        {
            return "ARTICULOS";
        }
	}
}
