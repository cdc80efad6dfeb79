// Stands in for the triggers and actions of the Blend SDK's System.Windows.Interactivity, which no
// package here serves: an event trigger set on an element runs its actions when the event fires.
namespace System.Windows.Interactivity
{
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Windows.Markup;

    /// <summary>
    /// The attached property's default is null, so each element gets its own collection from
    /// GetTriggers on first use; a shared default instance would bind every trigger to whichever
    /// element created it.
    /// </summary>
    public static class Interaction
    {
        public static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>
        /// Gets the element's triggers, creating the collection on first use.
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject element)
        {
            var triggers = (TriggerCollection)element.GetValue(TriggersProperty);
            // The first call stores a new collection tied to this element, so later calls and XAML
            // additions reach that same collection and its triggers attach to this element.
            if (triggers == null)
            {
                triggers = new TriggerCollection(element);
                element.SetValue(TriggersProperty, triggers);
            }

            return triggers;
        }
    }

    public class TriggerCollection : Collection<EventTrigger>
    {
        private readonly DependencyObject associatedObject;

        internal TriggerCollection(DependencyObject associatedObject)
        {
            this.associatedObject = associatedObject;
        }

        protected override void InsertItem(int index, EventTrigger item)
        {
            base.InsertItem(index, item);
            // Each trigger added to the collection is hooked to the owning element's event as soon
            // as it is inserted.
            item.Attach(this.associatedObject);
        }
    }

    /// <summary>
    /// Runs its actions, with the event arguments as parameter, when the named event of the
    /// element it is set on fires. The default event is Loaded.
    /// </summary>
    [ContentProperty("Actions")]
    public class EventTrigger : DependencyObject
    {
        private string eventName = "Loaded";
        private DependencyObject associatedObject;
        private Delegate handler;

        public EventTrigger()
        {
            this.Actions = new Collection<TriggerAction>();
        }

        public string EventName
        {
            get { return this.eventName; }
            set
            {
                // Detach clears associatedObject, so the element is kept first; before the trigger
                // is attached only the name changes, and afterwards the handler moves from the old
                // event to the new one on the same element.
                var target = this.associatedObject;
                this.Detach();
                this.eventName = value;
                if (target != null)
                    this.Attach(target);
            }
        }

        public Collection<TriggerAction> Actions { get; private set; }

        internal void Attach(DependencyObject target)
        {
            this.associatedObject = target;
            // The event is looked up by name as a public instance event of the element's runtime
            // type; an unknown name leaves the trigger without a handler and without an error.
            var eventInfo = target.GetType().GetEvent(this.eventName);
            if (eventInfo == null)
                return;

            // OnEvent's (object, EventArgs) signature can bind to any handler type whose argument
            // derives from EventArgs, such as RoutedEventHandler for Loaded, so one method serves
            // every event.
            this.handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic));
            eventInfo.AddEventHandler(target, this.handler);
        }

        private void Detach()
        {
            if (this.associatedObject != null && this.handler != null)
                this.associatedObject.GetType().GetEvent(this.eventName).RemoveEventHandler(this.associatedObject, this.handler);
            this.associatedObject = null;
            this.handler = null;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in this.Actions)
            {
                // Each action is given the element before it runs, so TriggerAction<T> can read it
                // as T; the raw event arguments are the parameter.
                action.AssociatedObject = this.associatedObject;
                action.CallInvoke(e);
            }
        }
    }

    public abstract class TriggerAction : DependencyObject
    {
        public DependencyObject AssociatedObject { get; internal set; }

        internal void CallInvoke(object parameter)
        {
            this.Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            // This is null when the element is not a T.
            get { return base.AssociatedObject as T; }
        }
    }
}
