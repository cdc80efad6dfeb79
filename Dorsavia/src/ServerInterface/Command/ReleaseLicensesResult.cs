/*
 * Result of a license release. It adds nothing to OperationResult beyond constructors that pass
 * the result code and error texts through.
 */
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class ReleaseLicensesResult : OperationResult
    {
        public ReleaseLicensesResult()
        {
        }

        public ReleaseLicensesResult(string resultCode, string errorMessage, string errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }
    }
}
