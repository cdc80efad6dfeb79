/*
 * Result of a license reservation; it inherits all content from CheckLicensesResult and only adds
 * constructors that forward the code and error texts.
 */
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class ReserveLicensesResult : CheckLicensesResult
    {
        public ReserveLicensesResult()
        {
        }

        public ReserveLicensesResult(string resultCode, string errorMessage, string errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }
    }
}
