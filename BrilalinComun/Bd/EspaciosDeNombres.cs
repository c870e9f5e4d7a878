//Espacios de nombres del marco que los archivos importan sin usar ningún tipo de ellos
namespace BrilalinComun.Bd
{
}

namespace BrilalinComun.Mensajes
{
}

namespace JalreVo.Functions.Common
{
}
