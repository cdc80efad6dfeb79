// Stand-in for the configuration of the Tekla online service client: the HKCU key under which
// the client keeps its values (the application sets it at start-up).
namespace Tekla.ArrowheadOnline.Client
{
    public static class ClientConfiguration
    {
        public static string CurrentUserRegistryKey { get; set; }
    }
}
