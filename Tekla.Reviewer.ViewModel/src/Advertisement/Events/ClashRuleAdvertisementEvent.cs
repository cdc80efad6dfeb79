/*
 * Triggers the clash-rule ad slot each time IssueManagement raises ConflictCheckStarted. Register
 * must run after IssueManagement is imported, which AdvertisementManagement does in
 * OnImportsSatisfied.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.Reviewer.ViewModel.Issues;

namespace Tekla.Reviewer.ViewModel.Advertisement.Events
{
    [Export(typeof(IAdvertisementEvent))]
    internal sealed class ClashRuleAdvertisementEvent : IAdvertisementEvent
    {
        private event EventHandler activated;

        public void Register()
        {
            // The handler raises with this trigger as sender and drops the original sender and
            // arguments. Each Register call adds another such handler.
            this.IssueManagement.ConflictCheckStarted += (s, e) => this.activated.Raise(this, new EventArgs());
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
            get { return AdvertisementSlotIds.ClashRuleRunPopup; }
        }

        [Import(typeof(IssueManagement))]
        internal IssueManagement IssueManagement { get; set; }
    }
}
