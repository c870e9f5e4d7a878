/*
 * Holds the agent linked to a user: warehouse, collector, seller, concept and branch ids, order
 * series, and whether the agent may register payments and orders. The constructor attaches a
 * TmspPersistorAgente bound to this instance, and RecuperarPorUsuarioBrilalin fills the properties
 * through it by user name.
 */
using System;

namespace BrilalinComun
{
    /// <summary>
    /// Agente (vendedor y cobrador) ligado al usuario conectado.
    /// </summary>
    [Serializable]
    public class TmspBoAgente : TmspObjetoDeNegocio
    {
        public string Nombre { get; set; }
        public string Usuario { get; set; }
        public int AlmacenId { get; set; }
        public int CobradorId { get; set; }
        public int VendedorId { get; set; }
        public int ConceptoId { get; set; }
        public int SucursalId { get; set; }
        public string SeriePedidos { get; set; }
        public bool RegistraCobros { get; set; }
        public bool RegistraPedidos { get; set; }

        public TmspBoAgente()
        {
            FDescripcionSingular = "agente";
            FDescripcionPlural = "agentes";
            Persistor = new TmspPersistorAgente(this);
        }

        /// <summary>
        /// Casts Persistor back to the type set in the constructor; assigning a persistor of
        /// another type would make this cast throw InvalidCastException.
        /// </summary>
        public void RecuperarPorUsuarioBrilalin(string ANombreUsuario, bool ATransaccionPropia)
        {
            ((TmspPersistorAgente)Persistor).RecuperarPorUsuarioBrilalin(ANombreUsuario);
        }
    }
}
