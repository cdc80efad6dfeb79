/*
 * Triggers the export-note ad slot each time NotePackaging raises Exported. Register must run
 * after NotePackaging is imported, which AdvertisementManagement does in OnImportsSatisfied.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.Reviewer.ViewModel.Notes;

namespace Tekla.Reviewer.ViewModel.Advertisement.Events
{
    [Export(typeof(IAdvertisementEvent))]
    internal sealed class ExportNoteAdvertisementEvent : IAdvertisementEvent
    {
        private event EventHandler activated;

        public void Register()
        {
            // The handler raises with this trigger as sender and drops the original sender and
            // arguments. Each Register call adds another such handler.
            this.NotePackaging.Exported += (s, e) => this.activated.Raise(this, new EventArgs());
        }

        public event EventHandler Activated
        {
            add
            {
                this.activated += value;
            }
            remove
            {
                this.activated -= value;
            }
        }

        public string AdvertisementSlotIdentifier
        {
            get { return AdvertisementSlotIds.ExportNotePopup; }
        }

        [Import(typeof(NotePackaging))]
        internal NotePackaging NotePackaging { get; set; }
    }
}
