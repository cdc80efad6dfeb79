/*
 * A tab item that turns a click on its template's close button into a bubbling CloseTab routed
 * event raised from the tab itself, so a container above it can react to whichever tab asked to
 * close. It also carries a Closeable flag that defaults to true and inherits down to descendant
 * elements.
 */
namespace Tekla.Reviewer.UserInterface
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  [TemplatePart(Name = ElementCloseButton, Type = typeof(Button))]
  public class CloseableTabItem : TabItem
  {
    /// <summary>
    /// Bubbling lets one handler on an ancestor receive this event from every tab below it.
    /// </summary>
    public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent(
      "CloseTab",
      RoutingStrategy.Bubble,
      typeof(RoutedEventHandler),
      typeof(CloseableTabItem));

    public static readonly DependencyProperty CloseableProperty = DependencyProperty.Register(
      "Closeable",
      typeof(bool),
      typeof(CloseableTabItem),
      new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

    private const string ElementCloseButton = "PART_Close";

    static CloseableTabItem()
    {
      //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class. 
      DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseableTabItem), new FrameworkPropertyMetadata(typeof(CloseableTabItem)));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // A template without a Button named PART_Close has no close button, and the event is never
      // raised.
      var closeButton = GetTemplateChild(ElementCloseButton) as Button;
      if (closeButton != null)
      {
        closeButton.Click += (s, e) =>
          {
            // The tab is passed as the event source, so a handler can tell from e.Source which tab
            // should close.
            RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
          };
      }
    }

    public event RoutedEventHandler CloseTab
    {
      add
      {
        AddHandler(CloseTabEvent, value);
      }

      remove
      {
        RemoveHandler(CloseTabEvent, value);
      }
    }

    public bool Closeable
    {
      get
      {
        return (bool)GetValue(CloseableProperty);
      }

      set
      {
        SetValue(CloseableProperty, value);
      }
    }

  }
}
