//Espacios de nombres de ObdeBex que los archivos importan sin usar ningún tipo de ellos
namespace ObdeBex.Dts
{
}

namespace ObdeBex.Clases
{
}

namespace ObdeBex.Fabricas
{
}
