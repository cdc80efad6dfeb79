using System;
using System.ComponentModel;

namespace Tekla.Reviewer.ViewModel.Notes
{
  using Tekla.Reviewer.Primitives;

  /// <summary>
  /// Cancelable event arguments that hold a comment
  /// </summary>
  public sealed class CommentCancelEventArgs : CancelEventArgs
  {
    /// <summary>
    /// A null comment is rejected so handlers can read Comment without checking.
    /// </summary>
    public CommentCancelEventArgs(Comment comment)
    {
      if (comment == null)
        throw new ArgumentNullException("comment");
      Comment = comment;
    }

    public Comment Comment { get; private set; }
  }
}
