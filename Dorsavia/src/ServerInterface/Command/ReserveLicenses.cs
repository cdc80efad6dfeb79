/*
 * License reservation command; it reuses CheckLicenses, including the installation id passed to
 * it, and adds only constructors.
 */
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class ReserveLicenses : CheckLicenses
    {
        public ReserveLicenses()
        {
        }

        public ReserveLicenses(string installationId)
            : base(installationId)
        {
        }
    }
}
