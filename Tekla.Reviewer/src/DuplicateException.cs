/*
 * Import failure that keeps the duplicated item in Value for handlers to inspect.
 */
namespace Tekla.Reviewer
{
    public class DuplicateException<TArg> : ImportException
        where TArg : class
    {
        /// <summary>
        /// The default message is built with value.ToString(), so value must not be null here.
        /// </summary>
        public DuplicateException(TArg value)
            : base(string.Format("Duplicate item exists: {0}", value.ToString()))
        {
            this.Value = value;
        }

        public DuplicateException(TArg value, string message)
            : base(message)
        {
            this.Value = value;
        }

        public TArg Value { get; private set; }
    }
}
