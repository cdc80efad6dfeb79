/*
 * A project list control that accepts files dragged onto it. Drag-over and drop both read the
 * dropped data as pairs of a stream and a file name. They sort the pairs into three cases, checked
 * in the same order: all streams import as projects, all file names import as projects, or all
 * streams import as notes. Projects go to ProjectPackaging, either directly or through a temporary
 * file. Notes go to NotePackaging for the project row under the cursor. After the template is
 * applied, each newly added project becomes the selected item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Tekla.Bcf;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;
using Application = System.Windows.Application;
using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

namespace Tekla.Reviewer.UserInterface.Projects
{
  [Export(typeof(ProjectListView))]
  [TemplatePart(Name = ListViewElement, Type = typeof(ListView))]
  internal class ProjectListView : Control
  {
    private const string ListViewElement = "PART_ListView";
    private const string ProjectListAutomationId = "ProjectList";
    private ListView listView;

    [Import]
    public IImporting Importer
    {
      get;
      set;
    }

    [Import]
    public ProjectManagement ProjectManagement
    {
      get;
      set;
    }

    [Import]
    public IProjects Projects
    {
      private get;
      set;
    }

    [Import]
    public ProjectList ProjectList
    {
      get;
      set;
    }

    [Import]
    public IRightPanel RightPanel
    {
      get;
      set;
    }




    [Import]
    public ProjectPackaging ProjectPackaging
    {
      get;
      set;
    }

    [Import]
    public NotePackaging NotePackaging
    {
      get;
      set;
    }

    static ProjectListView()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ProjectListView), 
        new FrameworkPropertyMetadata(typeof(ProjectListView)));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      listView = Template.FindName(ListViewElement, this) as ListView;
      if (listView != null && ProjectManagement != null)
      {
        AutomationProperties.SetAutomationId(listView, ProjectListAutomationId);
        // FindProjectViewModel maps the added project to its entry in ProjectList, so the new
        // project is selected in the list.
        ProjectManagement.Added += (s, e) => listView.SelectedItem = ProjectList.FindProjectViewModel(e);
      }
    }



    protected override void OnPreviewDragOver(DragEventArgs e)
    {
      // If the data is unsupported or the main window currently disallows drops, the no-drop
      // effect is shown without inspecting any streams.
      if (!DataObjectHelper.IsDroppedDataSupported(e.Data) ||
          !Application.Current.MainWindow.AllowDrop)
      {
        e.Effects = DragDropEffects.None;
      }
      else
      {
        var streams = DataObjectHelper.GetMemoryStreams(e.Data);
        // Item1 is the stream and Item2 the file name; the importer is tried on the streams first
        // and then on the file names.
        if (streams.All(t => Importer.GetImportedType(t.Item1) == typeof(Reviewer.Primitives.Project)))
        {
          e.Effects = DragDropEffects.Copy;
        }
        else if (streams.All(t => Importer.GetImportedType(t.Item2) == typeof(Reviewer.Primitives.Project)))
        {
          e.Effects = DragDropEffects.Copy;
        }
        else if (streams.All(t => Importer.GetImportedType(t.Item1) == typeof(Reviewer.Primitives.Note)))
        {
          // Notes can only be dropped onto a project row, so the copy effect depends on whether
          // the element under the cursor sits inside a ListViewItem.
          ListViewItem dropItem = e.OriginalSource.FindParent<ListViewItem>();
          e.Effects = dropItem == null ? DragDropEffects.None : DragDropEffects.Copy;

          foreach (var item in streams)
          {
            var link = BcfFile.GetReferenceLinks(item.Item1).FirstOrDefault();
            if (link != null)
            {
              break;
            }
          }
        }
        else
        {
          e.Effects = DragDropEffects.None;
        }
      }

      // Marking the event handled stops later DragOver handlers on the route from changing the
      // effect chosen here.
      e.Handled = true;
    }

    protected override void OnPreviewDrop(DragEventArgs e)
    {
      if (DataObjectHelper.IsDroppedDataSupported(e.Data))
      {
        var streams = DataObjectHelper.GetMemoryStreams(e.Data);
        // The drop counts as handled whenever the data is supported, even if no branch below
        // imports anything.
        e.Handled = true;

        if (streams.All(t => Importer.GetImportedType(t.Item1) == typeof(Reviewer.Primitives.Project)))
        {
          // The check uses file names without their directory, so two dropped entries named Site
          // from different folders import only once.
          List<string> openingFileNames = new List<string>();
          foreach (var t in streams)
          {
            Stream stream = t.Item1;
            string FileName = t.Item2;
            if (!openingFileNames.Contains(Path.GetFileName(FileName)))
            {
              openingFileNames.Add(Path.GetFileName(FileName));
              ProjectPackaging.TryImport(stream, FileName ?? string.Empty);
            }
          }
        }
        else if (streams.All(t => Importer.GetImportedType(t.Item2) == typeof(Reviewer.Primitives.Project)))
        {
          List<string> openingFileNames = new List<string>();
          foreach (var item in streams)
          {
            try
            {
              if (!openingFileNames.Contains(Path.GetFileName(item.Item2)))
              {
                openingFileNames.Add(Path.GetFileName(item.Item2));
                // The content is written to a temporary file named after the dropped file so it
                // can be imported by path. That file is deleted after TryImport returns.
                string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(item.Item2));
                using (FileStream SourceStream = File.Create(path))
                {
                  item.Item1.CopyTo(SourceStream);
                }
                ProjectPackaging.TryImport(path);
                File.Delete(path);
              }
            }
            catch (Exception ex)
            {
              string errorMessage = String.Format(Application.Current.FindStringResource("Common.ImportFileFailed"), item.Item2, ex.Message);
              MessageBox.ShowError(errorMessage, "Tekla BIMsight - " + Application.Current.FindStringResource("Common.ImportProjectHeader"));
            }
          }
        }
        else if (streams.All(t => Importer.GetImportedType(t.Item1) == typeof(Reviewer.Primitives.Note)))
        {
          ListViewItem dropItem = e.OriginalSource.FindParent<ListViewItem>();
          if (dropItem != null)
          {
            ProjectViewModel targetProject = dropItem.Content as ProjectViewModel;
            if (targetProject != null)
            {
              List<string> openingFileNames = new List<string>();
              foreach (Tuple<Stream, string> item in streams)
              {
                if (!openingFileNames.Contains(Path.GetFileName(item.Item2)))
                {
                  openingFileNames.Add(Path.GetFileName(item.Item2));
                  // Each note stream is imported into the project of the row it was dropped on,
                  // together with its file name.
                  NotePackaging.TryImport(item.Item1, item.Item2, targetProject);
                }
              }
            }
          }
        }
      }
    }
  }
}
