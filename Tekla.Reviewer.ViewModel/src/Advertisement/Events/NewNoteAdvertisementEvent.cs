/*
 * Triggers the new-note ad slot each time NoteManagement raises OpenNoteView. Register must run
 * after NoteManagement is imported, which AdvertisementManagement does in OnImportsSatisfied.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.Reviewer.ViewModel.Notes;

namespace Tekla.Reviewer.ViewModel.Advertisement.Events
{
    [Export(typeof(IAdvertisementEvent))]
    internal sealed class NewNoteAdvertisementEvent : IAdvertisementEvent
    {
        private event EventHandler activated;

        public void Register()
        {
            // The handler raises with this trigger as sender and drops the original sender and
            // arguments. Each Register call adds another such handler.
            this.NoteManagement.OpenNoteView += (s, e) => this.activated.Raise(this, new EventArgs());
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
            get { return AdvertisementSlotIds.NewNotePopup; }
        }

        [Import(typeof(NoteManagement))]
        internal NoteManagement NoteManagement { private get; set; }
    }
}
