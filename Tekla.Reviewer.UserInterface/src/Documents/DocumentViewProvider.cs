using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.ViewModel.Documents;

namespace Tekla.Reviewer.UserInterface.Documents
{
  /// <summary>
  /// Responsible for the implementation to manage documents and its view.
  /// </summary>
  [Export(typeof(IPrimitiveViewProvider))]
  public class DocumentViewProvider : IPrimitiveViewProvider
  {
    /// <summary>
    /// Gets or sets the document list.
    /// </summary>
    /// <value>
    /// The document list.
    /// </value>
    [Import(typeof(DocumentList))]
    public DocumentList DocumentList
    {
      private get;
      set;
    }

    /// <summary>
    /// Determines whether the specified item can provide view.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns>
    ///   <c>True</c> if ti can provide view.
    /// </returns>
    public bool CanProvideView(object item)
    {
      return ToDataContext(item) is not null;
    }

    /// <summary>
    /// Gets the view.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns>The UIElement.</returns>
    /// <exception cref="System.NotSupportedException">Only documents are supported.</exception>
    public UIElement GetView(object item)
    {
      if (!CanProvideView(item))
      {
        throw new NotSupportedException("Only documents are supported");
      }

      // The resolved Document becomes the data context, so the view's template binds directly to
      // it.
      return new DocumentView { DataContext = ToDataContext(item) } as UIElement;
    }

    /// <summary>
    /// Gets the header binding.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns>The Binding.</returns>
    /// <exception cref="System.NotSupportedException">Only documents are supported.</exception>
    public object GetHeaderBinding(object item)
    {
      if (!CanProvideView(item))
      {
        throw new NotSupportedException("Only documents are supported");
      }

      // The header binds one way to FileName on the resolved document, so a file rename updates
      // the header.
      return new Binding("FileName")
        {
          Source = ToDataContext(item),
          Mode = BindingMode.OneWay,
          NotifyOnSourceUpdated = true
        };
    }

    private Document ToDataContext(object item)
    {
      // Takes a Document as is, or looks up a DocumentFile in the document list; any other type
      // yields null, which makes CanProvideView false.
      return item as Document ?? (item as DocumentFile != null ? DocumentList[item as DocumentFile] : null);
    }
  }
}
