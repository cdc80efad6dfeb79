/*
 * Abstract base of the journal records that TransactionLog hands to its readers.
 */
namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public abstract class Record
  {
    protected Record()
    {
    }
  }
}
