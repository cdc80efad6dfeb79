// Stand-in for the answers of the Tekla online service (Arrowhead Online): this build has no
// online service, so every request that would need it is refused with an error response.
using Dorsavia.Patterns;

namespace Tekla.ArrowheadOnline.Client
{
    internal static class Offline
    {
        internal const string Message = "The online service is not available.";

        internal static Response Refused(string statusCode)
        {
            return new Response(statusCode) { ErrorMessage = Message };
        }
    }
}
