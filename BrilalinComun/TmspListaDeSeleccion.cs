/*
 * Fills a DataTable for a dropdown from a query that a subclass supplies, either by setting
 * FQueryBusqueda in its constructor or by overriding QueryBusqueda. SetSesion may choose the
 * session beforehand; otherwise ObtenerDatos falls back to "Empresa". After loading, the key
 * column, when named and present in the result, becomes the table's primary key so rows can be
 * found by it.
 */
using System.Collections.Generic;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Lista de selección para listas desplegables: la subclase da la consulta (FQueryBusqueda o
    /// QueryBusqueda con los filtros) y la llave; ObtenerDatos llena DatosSelector.
    /// </summary>
    public class TmspListaDeSeleccion
    {
        protected string FQueryBusqueda;
        protected string FLlavePrimaria;
        protected SortedList<string, object> FListaFiltros = new SortedList<string, object>();
        private TmspSesionBD FSesionBD;

        public DataTable DatosSelector { get; set; }

        public SortedList<string, object> ListaFiltros
        {
            get { return FListaFiltros; }
            set { FListaFiltros = value; }
        }

        protected virtual string QueryBusqueda
        {
            get { return FQueryBusqueda; }
        }

        public void SetSesion(string ANombreSesion)
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ANombreSesion);
        }

        public void ObtenerDatos()
        {
            if (FSesionBD == null)
                SetSesion("Empresa");
            // The SQL is read through the virtual property, so an override can build it from
            // ListaFiltros at the moment of the call.
            FSesionBD.SetQuery(QueryBusqueda);
            DatosSelector = FSesionBD.EjecutarQueryVista();
            if (!string.IsNullOrEmpty(FLlavePrimaria) && DatosSelector.Columns.Contains(FLlavePrimaria))
                DatosSelector.PrimaryKey = new[] { DatosSelector.Columns[FLlavePrimaria] };
        }
    }
}
