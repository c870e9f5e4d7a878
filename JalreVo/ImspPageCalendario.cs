using System;

namespace JalreVo
{
    /// <summary>
    /// Se debe implementar esta interfaz para que al manejar un calendario(DCalendario) se puedan 
    /// ocultar los controles detrás cuando que aparece el calendario y hacerlos visibles de nuevo 
    /// cuando no aparece.
    ///
    /// Para navegadores que no soporten iframes se deberá hacer visible estos controles directamente 
    /// en esta interfaz, para ello por ejemplo en C# se inhabilitan las propiedades Enable y en 
    /// navegadores como IE6 no aparecen en la parte de abajo como sí aparecen en  IE7 e IE8.
    /// </summary>
    public interface ImspPageCalendario
    {
        /// <summary>
        /// Called in pairs: Deshabilitar when a calendar appears and Habilitar when it closes, so
        /// the controls behind it become usable again.
        /// </summary>
        void DeshabilitarControlesDetrasCal(String AIdExcepcion);
        void HabilitarControlesDetrasCal();
    }
}
