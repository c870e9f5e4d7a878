/*
 * Holds a visor's options in insertion order and loads or saves, through TmspPersistorOpcion, only
 * those flagged GuardarEnRegistry. Period options travel as one encoded string, so Recuperar
 * decodes each after the persistor fills it and Guardar encodes each before the persistor writes
 * it; swapping either order would read or store stale fields.
 */
using System.Collections.Generic;

namespace BrilalinComun
{
    /// <summary>
    /// Opciones de un visor, por nombre; las que tienen GuardarEnRegistry se guardan y se recuperan.
    /// </summary>
    public class TmspListaOpciones
    {
        private readonly List<TmspOpcion> FOpciones = new List<TmspOpcion>();

        public void AddOpcion(TmspOpcion AOpcion)
        {
            FOpciones.Add(AOpcion);
        }

        public TmspOpcion GetOpcion(string ANombre)
        {
            // Returns the first option with that exact, case-sensitive name, or null when there is
            // none.
            return FOpciones.Find(o => o.Nombre == ANombre);
        }

        public void Recuperar()
        {
            TmspPersistorOpcion lPersistor = new TmspPersistorOpcion();
            foreach (TmspOpcion lOpcion in FOpciones)
            {
                if (!lOpcion.GuardarEnRegistry)
                    continue;
                lPersistor.Recuperar(lOpcion);
                if (lOpcion is TmspOpcionPeriodo)
                    ((TmspOpcionPeriodo)lOpcion).Decodificar();
            }
        }

        public void Guardar()
        {
            TmspPersistorOpcion lPersistor = new TmspPersistorOpcion();
            foreach (TmspOpcion lOpcion in FOpciones)
            {
                if (!lOpcion.GuardarEnRegistry)
                    continue;
                if (lOpcion is TmspOpcionPeriodo)
                    ((TmspOpcionPeriodo)lOpcion).Codificar();
                lPersistor.Guardar(lOpcion);
            }
        }
    }
}
