namespace Lanlavel.Base.Serialization
{
}

namespace Lanlavel.Net.Security
{
}
