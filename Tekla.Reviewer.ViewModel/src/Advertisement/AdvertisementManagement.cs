/*
 * Turns ad triggers into display requests. When composition finishes, each imported
 * IAdvertisementEvent is registered and its Activated event is subscribed. When a trigger fires
 * while online, the ad for that trigger's slot is fetched and wrapped in AdvertisementData. Unless
 * its content type is None, it is passed on through Activate, so listeners only see ads of a known
 * content type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Network.Services;
using Tekla.Reviewer.ViewModel.Online;
using Tekla.Reviewer.ViewModel.Projects;

namespace Tekla.Reviewer.ViewModel.Advertisement
{
    /// <summary>
    /// Slot names shared by the trigger classes and the ad service requests; each trigger reports
    /// one of these as its slot identifier.
    /// </summary>
    public class AdvertisementSlotIds
    {
        public static readonly string ProjectList = "ProjectList";
        public static readonly string ProjectOpenPopup = "ProjectOpenPopup";
        public static readonly string ClashRuleRunPopup = "ClashRuleRunPopup";
        public static readonly string NewNotePopup = "NewNotePopup";
        public static readonly string ImportNotePopup = "ImportNotePopup";
        public static readonly string ExportNotePopup = "ExportNotePopup";
    }

    [Export(typeof(AdvertisementManagement))]
    public sealed class AdvertisementManagement : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// MEF calls this once the imports below are set, so Register can use each trigger's own
        /// imports, and the handlers can use Connectivity and AdvertisementService.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.AdvertisementEvents.ForEach(advertisementEvent =>
            {
                // Register hooks the trigger to its source event. It runs once per trigger here; a
                // second call would add a second source handler.
                advertisementEvent.Register();

                advertisementEvent.Activated += (s, e) =>
                {
                    if (!this.Connectivity.IsOnline)
                        return;

                    // The service call runs inside the handler on whatever thread raised the
                    // trigger, but the ad is requested in the culture of the UI dispatcher thread.
                    var advertisementData = new AdvertisementData(
                                                                advertisementEvent.AdvertisementSlotIdentifier,
                                                                this.AdvertisementService.GetAdvertisementData(
                                                                            advertisementEvent.AdvertisementSlotIdentifier,
                                                                            Application.Current.Dispatcher.Thread.CurrentCulture));
                    if (advertisementData.AdvertisementContentType == AdvertisementContentType.None)
                        return;

                    // The sender passed on is the trigger that fired, not this class.
                    this.activate.Raise(s, new AdvertisementDataEventArgs() { AdvertisementData = advertisementData });
                };
            });
        }

        // Events ...................................................
        private event EventHandler<AdvertisementDataEventArgs> activate;
        public event EventHandler<AdvertisementDataEventArgs> Activate
        {
            add
            {
                this.activate += value;
            }
            remove
            {
                this.activate -= value;
            }
        }

        /// <summary>
        /// MEF fills this with every exported IAdvertisementEvent, including the trigger classes in
        /// the Events namespace.
        /// </summary>
        [ImportMany(typeof(IAdvertisementEvent))]
        internal IEnumerable<IAdvertisementEvent> AdvertisementEvents { get; set; }

        [Import(typeof(Connectivity))]
        internal Connectivity Connectivity { get; set; }

        [Import(typeof(IAdvertisementService))]
        internal IAdvertisementService AdvertisementService { get; set; }
    }
}
