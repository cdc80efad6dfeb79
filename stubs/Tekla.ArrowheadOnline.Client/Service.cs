// Stand-in for the service part of the Tekla online service client: the server never answers a ping.
using Dorsavia.Patterns;

namespace Tekla.ArrowheadOnline.Client
{
    public static class Service
    {
        public static Response Ping()
        {
            return Offline.Refused(Response.StatusCodeServerErrorInternalServerError);
        }
    }
}
