/*
 * Wraps one project document file as a list item: it exposes the file's name, shell type
 * description, icon, age bucket and preview image, and its visible, selected and highlighted state
 * with change notification. Type, icon and age bucket are computed on first read only. Any change
 * to the project's link collection re-raises the associated-entity properties so bound views query
 * the links again. Static command handlers pass the file location to the Windows shell to open,
 * reveal or print it, and MatchAll supports text filtering.
 */
namespace Tekla.Reviewer.ViewModel.Documents
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Media.Imaging;
    using Tekla;
    using Tekla.Reviewer.Resources;
    using Tekla.BIM.Toolkit;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Reviewer.Primitives;
    using Tekla.WPF;
    using Tekla.WPF.Composition;
    using Tekla.WPF.Shell;
    using DocumentFile = Tekla.Reviewer.Primitives.DocumentFile;

    public sealed class Document : BindingSource, IViewItemStates
    {
        /// <summary>
        /// Source of the links, model parts and owner lookups that back AssociatedEntities,
        /// AssociatedEntitiesCount and Author.
        /// </summary>
        private readonly IProjectData projectData;
        /// <summary>
        /// Lazy so each shell lookup runs on first read and is then reused for the life of this
        /// item.
        /// </summary>
        private readonly Lazy<string> type;
        private readonly Lazy<string> ageGroup;
        private readonly Lazy<BitmapSource> icon;
        /// <summary>
        /// Null until PreviewImage is first read; it then holds the large icon, and later the
        /// thumbnail if one loads.
        /// </summary>
        private BitmapSource previewImage;
        private bool isVisible;
        private bool isSelected;
        private bool isHighlighted;

        public Document(DocumentFile documentFile, IProjectData projectData, IItemsListViewModel documentList)
        {
            if (documentFile == null)
                throw new ArgumentNullException("documentFile");
            if (projectData == null)
                throw new ArgumentNullException("projectData");

            this.File = documentFile;
            this.projectData = projectData;
            // Fires on any link change, not only on links to this file, so every document
            // re-raises both notifications.
            this.projectData.Links.AddCollectionChangedHandler((s, e) =>
            {
                this.RaisePropertyChanged("AssociatedEntities");
                this.RaisePropertyChanged("AssociatedEntitiesCount");
            });

            this.type = new Lazy<string>(() => Shell.GetFileExtensionDescription(this.File.Location));
            this.icon = new Lazy<BitmapSource>(() => Shell.GetFileIcon(this.File.Location, (int)DefaultIconSize.Small.Width));
            // Buckets the timestamp into "0" today, "1" since this week's Monday, "2" earlier this
            // month, "3" earlier this year, "4" older. Example: if today is a Wednesday, the loop
            // steps back two days to Monday, so a file from Tuesday gets "1".
            this.ageGroup = new Lazy<string>(() =>
            {
                var today = DateTime.Today;
                // Converted to local time and cut to a date so it compares per calendar day with
                // DateTime.Today.
                var timestamp = this.File.Timestamp.ToLocalTime().Date;
                var beginningOfWeek = DateTime.Today;
                // On a Monday the loop does not run, so the week starts today.
                while (beginningOfWeek.DayOfWeek != DayOfWeek.Monday)
                {
                    beginningOfWeek = beginningOfWeek.AddDays(-1);
                }

                if (today == timestamp)
                {
                    return "0";
                }

                // The week test comes before the month test, so a day this week that falls in last
                // month still gets "1". A future timestamp also lands here.
                if (timestamp >= beginningOfWeek)
                {
                    return "1";
                }

                if (today.Year == timestamp.Year && today.Month == timestamp.Month)
                {
                    return "2";
                }

                if (today.Year == timestamp.Year)
                {
                    return "3";
                }

                return "4";
            });
        }

        [CommandHandler("OpenDocument", typeof(Document))]
        public static void Open(Document document)
        {
            // If the default "open" verb reports failure, the user is offered the "openas" chooser
            // instead.
            if (!Shell.Execute(document.File.Location, "open"))
                Shell.Execute(document.File.Location, "openas");
        }

        [CommandHandler("OpenDocumentLocation", typeof(Document))]
        public static void OpenLocation(Document document)
        {
            // The /select switch makes Explorer open the containing folder with this file
            // selected.
            Shell.Execute("explorer.exe", null, null, string.Format("/select,{0}", document.File.Location));
        }

        [CommandHandler("OpenDocumentWith", typeof(Document))]
        public static void OpenWith(Document document)
        {
            Shell.Execute(document.File.Location, "openas");
        }

        [CommandHandler("PrintDocument", typeof(Document))]
        public static void Print(Document document)
        {
            Shell.Execute(document.File.Location, "print");
        }

        /// <summary>
        /// True only if each word occurs, ignoring case, in the file name, the type description or
        /// the tags. An empty word list returns true. Reading Type may trigger its first shell
        /// lookup.
        /// </summary>
        public bool MatchAll(params string[] words)
        {
            return words.All(
                word =>
                this.FileName.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                this.Type.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                this.File.Tags.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) >= 0);
        }

        /// <summary>
        /// Maps an AgeGroup code to its localized label; null or any other code gives an empty
        /// string.
        /// </summary>
        public static string GetAgeGroupName(string ageGroup)
        {
            switch (ageGroup)
            {
                case "0":
                    return System.Windows.Application.Current.FindStringResource("Common.AgeGroupToday");
                case "1":
                    return System.Windows.Application.Current.FindStringResource("Document.AgeGroupWorkingWeek");
                case "2":
                    return System.Windows.Application.Current.FindStringResource("Document.AgeGroupEarlierThisMonth");
                case "3":
                    return System.Windows.Application.Current.FindStringResource("Document.AgeGroupEarlierThisYear");
                case "4":
                    return System.Windows.Application.Current.FindStringResource("Document.AgeGroupLastYearAndBefore");
            }

            return string.Empty;
        }

        public DocumentFile File { get; private set; }

        public string FileName
        {
            get { return this.File.FileName; }
        }

        public string Type
        {
            get { return this.type.Value; }
        }

        public string AgeGroup
        {
            get { return this.ageGroup.Value; }
        }

        public BitmapSource Icon
        {
            get { return this.icon.Value; }
        }

        public BitmapSource PreviewImage
        {
            get
            {
                // On the first read the maximum-size icon is returned at once while the thumbnail
                // is fetched in the background; the non-null field keeps later reads from starting
                // a second fetch.
                if (this.previewImage == null)
                {
                    this.previewImage = Shell.GetFileIcon(this.File.Location, (int)DefaultIconSize.Maximum.Width);
                    Async.Run(() => Thumbnail.GetFileThumbnail(this.File.Location, (int)DefaultThumbnailSize.Large.Width)).ContinueInCurrentContext(
                        t =>
                        {
                            // On failure or a null result the icon stays as the preview.
                            if (t.Exception == null && t.Result != null)
                            {
                                this.previewImage = t.Result.ToBitmapSource();
                                // Raised on the calling context so bindings read the getter again
                                // and get the thumbnail.
                                this.RaisePropertyChanged("PreviewImage");
                            }
                        });
                }

                return this.previewImage;
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                // Each state setter raises its notification only when the value actually changes.
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    this.RaisePropertyChanged("IsVisible");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return this.isHighlighted;
            }

            set
            {
                if (this.isHighlighted != value)
                {
                    this.isHighlighted = value;
                    this.RaisePropertyChanged("IsHighlighted");
                }
            }
        }

        public int AssociatedEntitiesCount
        {
            get
            {
                // Not cached: each read queries and counts the link targets again.
                return this.projectData.FindLinkTargets(LinkTypeNames.Parts, this.File.Identifier).Count();
            }
        }

        public IEnumerable<ReferenceObject> AssociatedEntities
        {
            get
            {
                // The Select projection is deferred, so the ReferenceObject values are produced
                // only when the caller enumerates the result.
                return (from i in this.projectData.FindLinkTargets(LinkTypeNames.Parts, this.File.Identifier).From(this.projectData.ModelParts)
                        select i.ReferenceObject);
            }
        }

        public object SortProperty { get; set; }

        public string Author
        {
            get
            {
                // Looked up through the project data on every read.
                return this.projectData.GetOwner(this.File).DisplayName;
            }
        }
    }
}
