// Stand-in for the update check result of the Tekla online service client.
using Dorsavia.Patterns;

namespace Tekla.ArrowheadOnline.Client.Commands
{
    public class FetchLatestAvailableClientVersionResult : OperationResult
    {
        public FetchLatestAvailableClientVersionResult(string resultCode)
            : base(resultCode)
        {
        }

        public string LatestVersion { get; set; }
    }
}
