/*
 * Fans journal records out to every reader currently attached. AddRecord appends the record to
 * each reader's own list. CreateReader registers a new reader that sees only records added after
 * it was created, and Stop detaches that reader so it collects nothing more. GetRecords returns
 * what has gathered since the previous call and starts a fresh list, so a given reader receives
 * each record once.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling
{
  internal interface IWriteableTransactionLog
  {
    void AddRecord(Record record);
  }

  public interface ITransactionLogReader
  {
    IList<Record> GetRecords();

    void Stop();
  }

  public interface IReadableTransactionLog
  {
    ITransactionLogReader CreateReader();
  }

  public class TransactionLog : IWriteableTransactionLog, IReadableTransactionLog
  {
    /// <summary>
    /// Each reader created and not yet stopped; the set makes a repeated Stop harmless.
    /// </summary>
    private readonly HashSet<TransactionLogger> loggers = new HashSet<TransactionLogger>();

    public void AddRecord(Record record)
    {
      foreach (TransactionLogger logger in this.loggers)
      {
        // The same record instance goes into every reader's list. With no readers attached, the
        // record is kept nowhere.
        logger.Records.Add(record);
      }
    }

    public ITransactionLogReader CreateReader()
    {
      var logger = new TransactionLogger(this);
      this.loggers.Add(logger);
      return logger;
    }

    private void Detach(ITransactionLogReader reader)
    {
      // Only TransactionLogger.Stop calls this, passing the logger itself, so the cast holds.
      // HashSet.Remove does nothing for a reader that is already detached.
      this.loggers.Remove((TransactionLogger)reader);
    }

    private class TransactionLogger : ITransactionLogReader
    {
      private readonly TransactionLog log;

      public TransactionLogger(TransactionLog log)
      {
        this.log = log;
        this.Records = new List<Record>();
      }

      public IList<Record> Records { get; private set; }

      public IList<Record> GetRecords()
      {
        // Swaps in an empty list instead of clearing, so the list handed to the caller stays
        // intact while AddRecord appends to the new one.
        IList<Record> records = this.Records;
        this.Records = new List<Record>();
        return records;
      }

      public void Stop()
      {
        this.log.Detach(this);
      }
    }
  }
}
