using Tekla.Reviewer.ViewModel.Documents;

namespace Tekla.Reviewer.UserInterface.Documents
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;

    using Primitives;

    using ViewModel;

    using Contracts;
    
    /// <summary>
    /// Provides popup for <see cref="DocumentFile"/> items.
    /// </summary>
    [Export(typeof(IPopupProvider))]
    public class DocumentPopupProvider : IPopupProvider
    {
        #region Import
        
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        #endregion

        /// <summary>
        /// Determines whether this instance can provide popup for the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can provide popup the specified item; otherwise, <c>false</c>.
        /// </returns>
        public bool CanProvidePopup(object item)
        {
            // Accepts sequences only, so a single DocumentFile or Document is not accepted.
            return item is IEnumerable<DocumentFile> || item is IEnumerable<ViewModel.Documents.Document>;
        }

        /// <summary>
        /// Gets the popup.
        /// <seealso cref="DocumentPopupProvider.CanProvidePopup"/>
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public UIElement GetPopup(object item)
        {
            if (!CanProvidePopup(item))
            {
                throw new NotSupportedException("Cannot provide popup for this item.");
            }

            // This is a set, so duplicate files collapse: two Documents sharing one file give one
            // entry.
            var documents = new HashSet<DocumentFile>();

            // Only a sequence of DocumentFile shows the item list. Documents are reduced to their
            // files and shown without it.
            var multiple = false;
            if (item is IEnumerable<ViewModel.Documents.Document>)
            {
                documents.UnionWith((item as IEnumerable<ViewModel.Documents.Document>).Select(i => i.File));
            }

            // If the item is both kinds of sequence, both branches run and the set merges their
            // files.
            if (item is IEnumerable<DocumentFile>)
            {
                documents.UnionWith(item as IEnumerable<DocumentFile>);
                multiple = true;
            }
            
            return new DocumentPopup
            {

                DataContext = new PrimitivePopupVM<DocumentFile>(documents, ProjectData)
                {
                    ShowItems = multiple
                }
            };
        }
    }
}
