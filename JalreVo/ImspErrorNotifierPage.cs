using System.Web.UI.WebControls;

namespace JalreVo
{
    /// <summary>
    /// Implementar esta interfaz en los page que contengan 
    /// ImspErrorNotifierMpl y manejarlo en su página maestra.
    /// </summary>
    public interface ImspErrorNotifierPage
    {
        /// <summary>
        /// Retornar el label que desea mantener actualizado de errroes.
        /// </summary>
        Label GetLabelError();
    }
}
