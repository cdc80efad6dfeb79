/*
 * Chooses a tree node's DataTemplate from what the node's BindedItem holds. A string marks a group
 * node and is matched against the library names of constraints, notes and documents. Other values
 * are matched by type to issue, note, comment or document templates. Anything else, including
 * items that are not ICustomTreeViewNode, gets PrimitiveTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.ViewModel.Issues;

namespace Tekla.Reviewer.UserInterface.PrimitiveViews
{
    class CustomTreeViewItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Used for string-bound group nodes whose text matches none of the known library names.
        /// </summary>
        public DataTemplate GroupTemplate { get; set; }
        public DataTemplate NoteGroupTemplate { get; set; }
        public DataTemplate PartGroupTemplate { get; set; }
        public DataTemplate IssueGroupTemplate { get; set; }
        public DataTemplate CommentGroupTemplate { get; set; }
        public DataTemplate IssueTemplate { get; set; }
        public DataTemplate PrimitiveTemplate { get; set; }
        public DataTemplate NoteTemplate { get; set; }
        public DataTemplate CommentTemplate { get; set; }
        public DataTemplate DocumentGroupTemplate { get; set; }
        public DataTemplate DocumentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Fallback when the item is not a node or its bound item matches no branch below.
            var template = PrimitiveTemplate;
            var viewItem = item as ICustomTreeViewNode;
            if (viewItem != null)
            {
                // A string bound item stands for a group header named after a primitive library.
                var s = viewItem.BindedItem as string;
                if (s != null)
                {
                    // The comparison is exact and case-sensitive against the library name
                    // constants.
                    if (s == Primitives.Constrain.LibraryName)
                    {
                        template = IssueGroupTemplate;
                    }
                    else if (s == Primitives.Note.LibraryName)
                    {
                        template = NoteGroupTemplate;
                    }
                    else if (s == Primitives.DocumentFile.LibraryName)
                    {
                        template = DocumentGroupTemplate;
                    }
                    else
                    {
                        template = GroupTemplate;
                    }
                }
                else if (viewItem.BindedItem is IIssueInfo)
                {
                    // The checks run in order, so an item matching several types gets the first
                    // match, with IIssueInfo ahead of Note.
                    template = IssueTemplate;
                }
                else if (viewItem.BindedItem is Primitives.Note)
                {
                    template = NoteTemplate;
                }
                else if (viewItem.BindedItem is Primitives.Comment)
                {
                    template = CommentTemplate;
                }
                else if (viewItem.BindedItem is Primitives.DocumentFile)
                {
                    template = DocumentTemplate;
                }
            }
            return template;
        }
    }
}
