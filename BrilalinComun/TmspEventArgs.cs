using System;
using System.Collections.Generic;

namespace BrilalinComun
{
    /// <summary>
    /// Argumentos de evento con una lista de datos (la fila elegida en un buscador).
    /// </summary>
    public class TmspEventArgs : EventArgs
    {
        public List<object> Datos { get; set; }

        /// <summary>
        /// Keeps the caller's list itself, so later changes to it show through Datos.
        /// </summary>
        public TmspEventArgs(List<object> ADatos)
        {
            Datos = ADatos;
        }
    }
}
