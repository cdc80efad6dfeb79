using Dorsavia.Types;
using Dorsavia.Patterns;

namespace Dorsavia.ServerInterface.Command
{
}
