/*
 * Holds a string value and its description, as in the login controller's list of page names and
 * captions.
 */
namespace BrilalinComun
{
    /// <summary>
    /// Par valor - descripción.
    /// </summary>
    public class TmspValorDescripcion
    {
        public string Valor { get; set; }
        public string Descripcion { get; set; }

        public TmspValorDescripcion(string AValor, string ADescripcion)
        {
            Valor = AValor;
            Descripcion = ADescripcion;
        }
    }
}
