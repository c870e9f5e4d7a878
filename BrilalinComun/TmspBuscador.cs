/*
 * Base for search screens: a subclass supplies the persistor that fills DtblBusqueda and a name
 * that keys its saved settings. CrearObjetosEmbebidos must run before Guardar or Recuperar,
 * because it creates the option list both of them use; it also turns on CualquierPosicion. Only
 * EsBusquedaXClave is stored, as "S" or "N", per user, system and search name.
 */
using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Base de los buscadores (artículos, clientes): el persistor llena DtblBusqueda con lo que
    /// coincide con StringBusqueda; las opciones de búsqueda se guardan por usuario.
    /// </summary>
    public abstract class TmspBuscador
    {
        /// <summary>
        /// Set by the subclass; EjecutarBusqueda calls its Recuperar.
        /// </summary>
        protected TmspPersistor FPersitor;
        protected bool FBusquedaEfectuada;
        private TmspListaOpciones FOpciones;

        public DataTable DtblBusqueda { get; set; }
        public string StringBusqueda { get; set; }
        public bool EsBusquedaXClave { get; set; }
        public bool CoincidirMayMin { get; set; }
        public bool CualquierPosicion { get; set; }

        protected abstract string GetNombreBuscador();

        protected void CrearObjetosEmbebidos()
        {
            TmspStrgyVarGlobales lStvg = TmspStrgyVarGlobales.GetInstancia();
            // For example, user U, system S and a search named Articulos give the key
            // \U\S\BuscadorArticulos, so each user keeps separate settings for each search.
            string lLlave = "\\" + lStvg.Usuario.Nombre + "\\" + lStvg.Sistema + "\\Buscador" + GetNombreBuscador();
            FOpciones = new TmspListaOpciones();
            // Defaults to "N", a search not by key, until Recuperar reads a stored value.
            FOpciones.AddOpcion(new TmspOpcion(lLlave, "EsBusquedaXClave") { ValorString = "N", GuardarEnRegistry = true });
            CualquierPosicion = true;
        }

        public void EjecutarBusqueda()
        {
            FPersitor.Recuperar();
            FBusquedaEfectuada = true;
        }

        public void Guardar()
        {
            // Writes the current flag into the option as "S" or "N" before saving the whole list.
            FOpciones.GetOpcion("EsBusquedaXClave").ValorString = EsBusquedaXClave ? "S" : "N";
            FOpciones.Guardar();
        }

        public void Recuperar()
        {
            FOpciones.Recuperar();
            EsBusquedaXClave = TmspOpcion.OpcStrToBool(FOpciones.GetOpcion("EsBusquedaXClave").ValorString);
        }
    }
}
