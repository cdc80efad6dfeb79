#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Notes;

#endregion

namespace Tekla.Reviewer.UserInterface.Converters
{
    /// <summary>
    /// Converter between primitives and their visibility.
    /// </summary>
    [Export(typeof(ConvertNotesToVisibility))]
    internal class ConvertNotesToVisibility : IMultiValueConverter
    {
        /// <summary>
        /// Gets/sets the note markups.
        /// </summary>
        [Import(typeof (INoteIndicators))]
        public INoteIndicators NoteIndicators { private get; set; }

        /// <summary>
        /// Determines whether the given notes are visible, hidden or partly hidden.
        /// </summary>
        /// <param name="values">Value.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">Culture specific converter parameters.</param>
        /// <param name="culture">Culture specific converter parameters.</param>
        /// <returns>Primitive visibility.</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A set, so a note reached both through a group and as a single item is counted once.
            var checkedNotes = new HashSet<Note>();
            checkedNotes.UnionWith(from noteGroup in values.OfType<NoteGroup>()
                                   from note in noteGroup.Notes
                                   select note.Note);
            checkedNotes.UnionWith(from noteItem in values.OfType<NoteItem>()
                                   select noteItem.Note);

            // Counts how many of the selected notes are currently hidden in the note markups.
            var hiddenNotecount = checkedNotes.Count(NoteIndicators.IsHidden);

            // All hidden gives false; none hidden gives true; a mix gives null, the indeterminate
            // state of a three-state check box. With no notes at all the count is 0 == 0, so the
            // result is false.
            if (hiddenNotecount == checkedNotes.Count)
            {
                return false;
            }

            return hiddenNotecount == 0 ? true : (bool?)null;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">An array of target types, to convert to.</param>
        /// <param name="parameter">Culture specific parameters.</param>
        /// <param name="culture">Culture specific parameters.</param>
        /// <returns>An empty array.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; an empty array is returned instead of throwing.
            return new object[0];
        }
    }
}
