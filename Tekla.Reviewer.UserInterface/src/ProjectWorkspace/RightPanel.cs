/*
 * Side panel whose template supplies a TabControl. The tabs already in that control when the
 * template is applied count as permanent list views (objects, notes, issues, documents, by index);
 * OpenItem adds one closeable tab per item. OpenItem uses the first imported view provider that
 * accepts an item to build the tab, or reselects an existing tab for that item. Closing a tab
 * raises TabClosing so subscribers can cancel, then Close disposes the item's data and removes the
 * tab. While item tabs exist, each permanent tab is collapsed unless it is selected or matches the
 * selected item's type; once the last item tab closes, all permanent tabs reappear and the last
 * chosen one is reselected.
 */
namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;

	using Tekla.Reviewer.Primitives;
	using Tekla.Reviewer.UserInterface.Contracts;
	using Tekla.Reviewer.UserInterface.Converters;
	using Tekla.Reviewer.ViewModel.Documents;
	using Tekla.Reviewer.ViewModel.ProjectWorkspace;
	using Tekla.WPF;
	using Tekla.WPF.Composition;
	using Tekla.WPF.Controls;

	using Document = Tekla.Reviewer.ViewModel.Documents.Document;

	/// <summary>
	/// Right panel containing the object, note, issue and document list tab views.
	/// </summary>
	[Export(typeof(IRightPanel))]
	[TemplatePart(Name = ElementTabControl, Type = typeof(TabControl))]
	[Export(typeof(RightPanel))]
	internal class RightPanel : Control, IRightPanel
	{
		private const string ElementTabControl = "PART_TabControl";
		private EventHandler<TabClosingEventArgs> _tabClosing;
		private TabControl _tabControl;

		/// <summary>
		/// Number of tabs in the template's TabControl when OnApplyTemplate ran. Indices below it
		/// are permanent tabs; indices at or above it are item tabs.
		/// </summary>
		private int _permanentViewsCount;
		/// <summary>
		/// Index of the permanent tab selected most recently, which Close restores after the last
		/// item tab is gone; it starts at 0, the objects tab.
		/// </summary>
		private int _previouslySelectedPermanentTab;

		/// <summary>
		/// Initializes a new instance of the <see cref="RightPanel"/> class.
		/// </summary>
		public RightPanel()
		{
			// The handler sits on the panel, so it receives the routed CloseTabEvent raised by any
			// CloseableTabItem beneath it.
			this.AddHandler(CloseableTabItem.CloseTabEvent, new RoutedEventHandler(this.OnCloseTabRequested));
		}

		/// <summary>
		/// Occurs when a tab is about to close.
		/// </summary>
		public event EventHandler<TabClosingEventArgs> TabClosing
		{
			add
			{
				this._tabClosing += value;
			}

			remove
			{
				this._tabClosing -= value;
			}
		}

		static RightPanel()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RightPanel), new FrameworkPropertyMetadata(typeof(RightPanel)));
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			this._tabControl = this.Template.FindName(ElementTabControl, this) as TabControl;

			if (this._tabControl != null)
			{
				// The count is taken before any item tab exists. Until this runs, _tabControl is
				// null and OpenItem and the Activate methods do nothing.
				this._permanentViewsCount = this._tabControl.Items.Count;
				this._tabControl.SelectionChanged += this.OnSelectionChanged;
			}
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			using (new WaitCursor())
			{
				// Only a change raised by a TabControl is handled, not selection changes bubbling
				// up from lists inside tab content.
				var tc = e.OriginalSource as TabControl;

				if (tc != null)
				{
					// Example: with four permanent tabs, selecting index 2 records the issues tab,
					// while selecting index 5 (an item tab) leaves the record unchanged.
					if (tc.SelectedIndex > -1 && tc.SelectedIndex < this._permanentViewsCount)
					{
						_previouslySelectedPermanentTab = tc.SelectedIndex;
					}

					UpdateTabsVisibility();
				}
			}
		}

		private void OnCloseTabRequested(object source, RoutedEventArgs e)
		{
			// The event is marked handled first, so it stops here even when the tab is not
			// closeable or closing is cancelled.
			e.Handled = true;

			var tab = e.Source as CloseableTabItem;

			if ((tab != null) && (tab.Closeable) && (this._tabControl != null))
			{
				// Subscribers receive the item's data (see ToDataItem) and can set Cancel to keep
				// the tab open.
				var args = new TabClosingEventArgs(ToDataItem(tab));
				this._tabClosing.Raise(this, args);
				if (args.Cancel)
				{
					return;
				}

				Close(tab);
			}
		}

		/// <summary>
		/// Opens the given item in a tab view.
		/// <para>If an item is already open in a tab, it's tab view will be activated. Does nothing if view cannot be created for the object.</para>
		/// </summary>
		/// <param name="item">Object to open in a new tab view.</param>
		[CommandHandler("OpenItemInTab", typeof(object))]
		public void OpenItem(object item)
		{
			if (this._tabControl == null || item == null)
			{
				return;
			}

			var enumerableItem = item as IEnumerable;

			// Each element of a collection is opened in its own tab through a recursive call.
			if (enumerableItem != null)
			{
				foreach (object element in enumerableItem)
					OpenItem(element);
			}

			// The == here compares object references, so only the very same object reuses its tab.
			TabItem tabItem = this._tabControl.Items.OfType<TabItem>().FirstOrDefault(tab => tab.DataContext == item);

			if (tabItem == null)
			{
				// The first provider, in import order, whose CanProvideView accepts the item is
				// used. If no provider accepts it, no tab is created and nothing is selected.
				IPrimitiveViewProvider viewProvider = PrimitiveViewProviders.FirstOrDefault(i => i.CanProvideView(item));

				if (viewProvider != null)
				{
					tabItem = new RightPanelTabItem() { DataContext = item, Content = viewProvider.GetView(item) };

					var headerBinding = viewProvider.GetHeaderBinding(item);

					// A Binding keeps the header and Tag updating with the item; any other value
					// is set once as a fixed header and Tag.
					if (headerBinding is Binding)
					{
						tabItem.SetBinding(HeaderedContentControl.HeaderProperty, (Binding)headerBinding);
						tabItem.SetBinding(TagProperty, (Binding)headerBinding);
					}
					else
					{
						tabItem.Header = headerBinding;
						tabItem.Tag = headerBinding;
					}

					this._tabControl.Items.Add(tabItem);
				}
			}

			if (tabItem != null)
			{
				WorkspaceView.ExitFullScreen();

				this._tabControl.Focus();
				this._tabControl.SelectedItem = tabItem;
			}
		}

		/// <summary>
		/// Open selected items in tabs. 
		/// Up to 5 items can be opened.
		/// </summary>
		[CommandHandler("OpenSelectedItemsInTabs")]
		public void OpenSelectedItems()
		{
			// The HashSet drops an object reached through more than one source, so a duplicate
			// does not count twice toward the limit of five. Its enumeration order decides which
			// five open.
			var selectedParts = new HashSet<object>();
			selectedParts.UnionWith(this.NoteIndicators.GetPrimitives(this.Workspace.Markups.Selected));
			selectedParts.UnionWith(this.DocumentIndicators.GetPrimitives(this.Workspace.Markups.Selected));
			selectedParts.UnionWith(this.Workspace.Objects.Selected.Select(r => this.ModelParts.GetPart(r)));

			foreach (object selectedPart in selectedParts.Take(5))
			{
				OpenItem(selectedPart);
			}
		}

		/// <summary>
		/// Activates object tab view.
		/// </summary>
		[CommandHandler("ShowObjectsView")]
		public void ShowObjectsView()
		{
			ActivateObjectsView();
		}

		/// <summary>
		/// Close primitive from the matching tab view.
		/// </summary>
		/// <param name="item">Primitive to close.</param>
		public void CloseItem(object item)
		{
			if ((this._tabControl != null) && (item != null))
			{
				// Tabs are matched here with Equals, unlike the reference check in OpenItem; the
				// loop closes only the first matching closeable tab.
				var tabs = this._tabControl.Items.OfType<CloseableTabItem>().Where(t => (t != null) && (t.DataContext != null));
				IEnumerable<CloseableTabItem> items = tabs.Where(tabItem => tabItem.DataContext.Equals(item) && tabItem.Closeable);

				foreach (CloseableTabItem tab in items)
				{
					this.Close(tab);

					break;
				}
			}
		}

		/// <summary>
		/// Activates view that displays list of model simple workspace objects.
		/// </summary>
		public void ActivateObjectsView()
		{
			// The count check keeps the index within the permanent tabs, so a template with fewer
			// tabs makes this call do nothing.
			if (this._tabControl != null && this._permanentViewsCount > PermanentTabs.ObjectsTab)
			{
				this._tabControl.SelectedItem = this._tabControl.Items[PermanentTabs.ObjectsTab];
			}
		}

		/// <summary>
		/// Activates view that displays list of notes.
		/// </summary>
		public void ActivateNotesView()
		{
			if (this._tabControl != null && this._permanentViewsCount > PermanentTabs.NotesTab)
			{
				this._tabControl.SelectedItem = this._tabControl.Items[PermanentTabs.NotesTab];
			}
		}

		/// <summary>
		/// Activates view that displays list of issues.
		/// </summary>
		public void ActivateConflictsView()
		{
			if (this._tabControl != null && this._permanentViewsCount > PermanentTabs.IssuesTab)
			{
				this._tabControl.SelectedItem = this._tabControl.Items[PermanentTabs.IssuesTab];
			}
		}

		/// <summary>
		/// Activates view that displays list of documents.
		/// </summary>
		public void ActivateDocumentsView()
		{
			if (this._tabControl != null && this._permanentViewsCount > PermanentTabs.DocumentsTab)
			{
				this._tabControl.SelectedItem = this._tabControl.Items[PermanentTabs.DocumentsTab];
			}
		}

		/// <summary>
		/// Closes all closeable tabs.
		/// </summary>
		public void CloseAll()
		{
			if (this._tabControl != null)
			{
				IEnumerable<CloseableTabItem> closeableTabs = this._tabControl.Items.OfType<CloseableTabItem>().Where(tabItem => tabItem.Closeable);

				// ToList copies the tabs first, because Close removes them from the collection
				// being enumerated.
				foreach (CloseableTabItem tab in closeableTabs.ToList())
				{
					Close(tab);
				}
			}
		}

		// Closes tab directly without checks.
		private void Close(TabItem tab)
		{
			// If the object the tab showed implements IDisposable, it is disposed along with the
			// tab.
			var tabData = ToDataItem(tab) as IDisposable;
			if (tabData != null)
			{
				tabData.Dispose();
			}

			// The handler is detached so that the selection change caused by the removal does not
			// run OnSelectionChanged; visibility is recomputed here directly instead.
			_tabControl.SelectionChanged -= this.OnSelectionChanged;
			_tabControl.Items.Remove(tab);
			UpdateTabsVisibility();
			_tabControl.SelectionChanged += this.OnSelectionChanged;

			// Example: select the objects list (index 0), then open two item tabs and close both.
			// On the second close, Items.Count equals the permanent count, so index 0 is selected
			// again.
			if (_previouslySelectedPermanentTab > -1 && _tabControl.Items.Count == _permanentViewsCount)
			{
				_tabControl.SelectedIndex = _previouslySelectedPermanentTab;
			}
		}

		private static object ToDataItem(TabItem tab)
		{
			// For Control content this returns its DataContext; for any other content it returns
			// the content itself.
			return tab.Content is Control ? (tab.Content as Control).DataContext : tab.Content;
		}

		private void UpdateTabsVisibility()
		{
			// With no item tabs open, every permanent tab is shown; otherwise each permanent tab's
			// visibility follows the selected tab.
			if (_tabControl.Items.Count == _permanentViewsCount)
			{
				SetPermanentTabsVisible();
			}
			else
			{
				// change current tab's visibility
				SetPermanentTabVisibility(PermanentTabs.ObjectsTab, typeof(ModelPart));
				SetPermanentTabVisibility(PermanentTabs.DocumentsTab, typeof(Document));
				SetPermanentTabVisibility(PermanentTabs.NotesTab, typeof(Note));
				SetPermanentTabVisibility(PermanentTabs.IssuesTab, typeof(Issue));
			}
		}

		private void SetPermanentTabVisibility(int permanentTabIndex, Type permanentTabItemType)
		{
			var selectedTab = _tabControl.SelectedItem as TabItem;
			var thisTab = _tabControl.Items[permanentTabIndex] as TabItem;

			if (thisTab != null
				&& selectedTab != null
				&& selectedTab.DataContext != null
				&& _tabControl != null
				&& _permanentViewsCount > permanentTabIndex)
			{
				// The type comparison is exact, so subclasses do not match. Example: selecting a
				// Note tab leaves only the notes list (index 1) visible among the permanent tabs.
				if (selectedTab.DataContext.GetType() == permanentTabItemType || _tabControl.SelectedIndex == permanentTabIndex)
				{
					thisTab.Visibility = Visibility.Visible;
				}
				else
				{
					thisTab.Visibility = Visibility.Collapsed;
				}
			}
		}

		private void SetPermanentTabsVisible()
		{
			for (int tabIndex = 0; tabIndex < this._permanentViewsCount; tabIndex++)
			{
				var tab = _tabControl.Items[tabIndex] as TabItem;
				if (tab != null)
				{
					tab.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// These are the positions assumed for the permanent tabs in the template's TabControl; the
		/// Activate methods and the visibility rules select by them.
		/// </summary>
		private static class PermanentTabs
		{
			public const int ObjectsTab = 0;
			public const int NotesTab = 1;
			public const int IssuesTab = 2;
			public const int DocumentsTab = 3;
		}

		/// <summary>
		/// MEF composition sets these imports; this property and the next two have private getters,
		/// so only the panel reads them.
		/// </summary>
		[Import(typeof(WorkspaceView))]
		public WorkspaceView WorkspaceView
		{
			private get;
			set;
		}

		[Import(typeof(INoteIndicators))]
		public INoteIndicators NoteIndicators
		{
			private get;
			set;
		}

		[Import(typeof(IDocumentIndicators))]
		public IDocumentIndicators DocumentIndicators
		{
			private get;
			set;
		}

		[Import(typeof(Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.IWorkspace))]
		public Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.IWorkspace Workspace
		{
			get;
			set;
		}

		[Import(typeof(IModelParts))]
		public IModelParts ModelParts
		{
			get;
			set;
		}

		[Import(typeof(ConvertPrimitiveToName))]
		public ConvertPrimitiveToName ConvertPrimitiveToName
		{
			get;
			set;
		}

		/// <summary>
		/// All exported view providers; OpenItem tries them in enumeration order.
		/// </summary>
		[ImportMany(typeof(IPrimitiveViewProvider))]
		public IEnumerable<IPrimitiveViewProvider> PrimitiveViewProviders
		{
			get;
			set;
		}
	}
}
