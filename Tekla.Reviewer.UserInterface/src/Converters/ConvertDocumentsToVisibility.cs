/*
 * Computes a three-state value for a multi-binding whose values may mix document groups and single
 * documents. Each group is expanded into the files of its documents, and each document adds its
 * own file. All of these go into one set, so a file reached more than once is counted once. The
 * set is then tested with the imported indicators' IsHidden, which MEF must inject before Convert
 * runs.
 */
namespace Tekla.Reviewer.UserInterface.Converters {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel;
    using Tekla.Reviewer.ViewModel.Documents;

    [Export(typeof(ConvertDocumentsToVisibility))]
    class ConvertDocumentsToVisibility : IMultiValueConverter {

        /// <summary>
        /// Returns <c>false</c> when all of the files are hidden,
        /// <c>true</c> when none of the files is hidden,
        /// and <c>null</c> when some of the files are hidden.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

            // A set is used so that a file reached both through a group and as a single document
            // is tested once; values of any other type are dropped by OfType.
            HashSet<DocumentFile> irrelevantFiles = new HashSet<DocumentFile>();
            irrelevantFiles.UnionWith(((IEnumerable<object>)values).OfType<DocumentGroup>().SelectMany(
                                          (DocumentGroup documentGroup) => { return documentGroup.Documents; },
                                          (DocumentGroup documentGroup, Document document) => { return document.File; }
                                     ));
            irrelevantFiles.UnionWith(((IEnumerable<object>)values).OfType<Document>().Select((Document documentItem) => { return documentItem.File; }));

            // All is checked first, so when no files were collected (empty or unrelated values)
            // the result is false. Example: three files with one hidden gives All false and Any
            // true, so null.
            if (irrelevantFiles.All(DocumentIndicators.IsHidden))
                return false;
            if (irrelevantFiles.Any(DocumentIndicators.IsHidden))
                return null;
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            return new object[] { };
        }

        [Import(typeof(IDocumentIndicators))]
        public IDocumentIndicators DocumentIndicators { private get; set; }
    }
}
