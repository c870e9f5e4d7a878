/*
 * Stand-in del Api Microsip (biblioteca nativa del fabricante, que no se puede obtener).
 * Espacio de nombres de las extensiones .NET del Api: los archivos sólo lo importan.
 */
namespace ApiBrilalinDotNetExt
{
}
