namespace Tekla.WPF
{
    /// <summary>
    /// An event passed to a command: the element it was raised on and its arguments.
    /// </summary>
    public class Event<TArgs>
    {
        public Event(object sender, TArgs args)
        {
            this.Sender = sender;
            this.Args = args;
        }

        public object Sender { get; private set; }

        public TArgs Args { get; private set; }
    }
}
