/*
 * Packages project notes into BCF zip archives and reads such archives back into a project. The
 * export commands gather either one note or the selected notes (falling back to all project notes)
 * and hand them to the first exporter the provider supports. The result goes either to a fixed
 * temp path, attached to a MAPI mail message, or to a path chosen through the
 * SelectingFileToExport event or a save dialog. Import gets a path the same way, lets Importing
 * listeners cancel, then opens the file and passes the stream to TryImport. TryImport retries the
 * importer while the user rejects a target project and hands deferred imports to LazyImporter.
 */
namespace Tekla.Reviewer.ViewModel.Notes
{
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Windows;
	using Mail;
	using Primitives;
	using Projects;
	using Tekla.Reviewer.Resources;
	using Shell;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Text;
	using System.Threading;
	using WPF.Composition;
	using System.Windows.Controls;
	using ArrowheadOnline.Client;
	using WPF;
	using WPF.Controls;
	using Diagnostics;
	using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

	/// <summary>
	/// The container fills the Import-attributed properties below before any command handler can
	/// use them; their getters are private, so only this class reads them.
	/// </summary>
	[Export(typeof(NotePackaging))]
	public class NotePackaging
	{
		#region Constants and Fields

		/// <summary>
		/// The dialog filter, the email attachment name and IsSupportedExtension all use this
		/// value, so changing it changes all three together.
		/// </summary>
		public const string BcfFormatExtension = ".bcfzip";
		/// <summary>
		/// Both titles are built when the instance is created, so Application.Current and its
		/// string resources must already exist at composition time.
		/// </summary>
		private readonly string importTitle = "Tekla BIMsight - " + Application.Current.FindStringResource("NotePackaging.ImportTitle");
		private readonly string shareNoteTitle = "Tekla BIMsight - " + Application.Current.FindStringResource("NotePackaging.ShareNoteTitle");

		#endregion

		#region Public Properties

		[Import(typeof(IProjectData))]
		public IProjectData ProjectData { private get; set; }
		[Import(typeof(ProjectManagement))]
		public ProjectManagement ProjectManagement { private get; set; }
		[Import(typeof(NoteList))]
		public NoteList NoteList { private get; set; }
		[Import(typeof(IImporting))]
		public IImporting Importer { private get; set; }
		[Import(typeof(IProjects))]
		public IProjects Projects { private get; set; }
		[Import(typeof(IExporting))]
		public IExporting ExportingProvider { private get; set; }
		[Import(typeof(LazyImporter))]
		public LazyImporter LazyImporter { private get; set; }

		#endregion

		#region Public Events

		/// <summary>
		/// Listeners may set Path or Cancel on the arguments; only when they leave both unset does
		/// SelectPathIfUnanswered show a save dialog.
		/// </summary>
		public event EventHandler<SelectPathEventArgs> SelectingFileToExport;

		/// <summary>
		/// Follows the same contract as SelectingFileToExport, except that the fallback is an open
		/// dialog.
		/// </summary>
		public event EventHandler<SelectPathEventArgs> SelectingFileToImport;

		/// <summary>
		/// Raised with the chosen path already filled in; setting Cancel stops the import before
		/// the file is opened.
		/// </summary>
		public event EventHandler<SelectPathEventArgs> Importing;

		/// <summary>
		/// Raised only after an exporter has written the archive, and carries the export mode and
		/// the number of notes.
		/// </summary>
		public event EventHandler<NoteExportedEventArgs> Exported;

		#endregion

		#region Public Methods and Operators

		[CommandHandler("ExportNoteToEmail", typeof(NoteVM))]
		public void ExportNoteToEmail(NoteVM noteVM)
		{
			// The command ends silently when the lookup yields null or no project is open.
			var note = ProjectData.Notes[noteVM.Identifier];
            if (note == null || ProjectManagement.ActiveProject == null)
            {
                return;
            }
            // The wait cursor covers the whole export, including the mail dialog. Any exception,
            // including the NotSupportedException from GetExporter, is shown as an error box built
            // from its message.
            using (new WaitCursor(null))
            {
                try
                {
                    // Export the Current Note
                    ExportNotesToEmail(ProjectManagement.ActiveProject.Project, new[] { note });
                }
                catch (Exception exception)
                {
                    MessageBox.ShowError(string.Format(Application.Current.FindStringResource("NotePackaging.SharingError"), exception.Message), this.shareNoteTitle);
                }
            }
		}

		[CommandHandler("ExportNotesToEmail")]
		public void ExportNotesToEmail()
		{
			if (ProjectManagement.ActiveProject == null)
			{
				return;
			}
			using (new WaitCursor(null))
			{
				try
				{ 
					List<Note> notes = new List<Note>();
					// The notes selected in the list or through the 3D view. An empty selection falls
					// back to every note in the project, and with no notes at all the export is
					// skipped without a message.
					notes.AddRange(this.NoteList.Notes.Where(item => item.IsSelected).Select(item => item.Note));

					if (!notes.Any())
					{
						notes = this.ProjectData.Notes.ToList();
					}
					if (notes.Any())
					{
						this.ExportNotesToEmail(ProjectManagement.ActiveProject.Project, notes);
					}
				}
				catch (Exception exception)
				{
					MessageBox.ShowError(string.Format(Application.Current.FindStringResource("NotePackaging.SharingError"), exception.Message), this.shareNoteTitle);
				}
			}
		}

		[CommandHandler("ExportNoteToFile", typeof(NoteVM))]
		public void ExportNoteToFile(NoteVM noteVM)
		{
			var note = this.ProjectData.Notes[noteVM.Identifier];
			if (note == null || ProjectManagement.ActiveProject == null)
			{
				return;
			}

			using (new WaitCursor(null))
			{
				try
				{
					this.ExportNotesToFile(ProjectManagement.ActiveProject.Project, new[] { note });
				}
				catch (Exception exception)
				{
					MessageBox.ShowError(string.Format(Application.Current.FindStringResource("NotePackaging.SharingError"), exception.Message), this.shareNoteTitle);
				}
			}
		}

		[CommandHandler("ExportNotesToFile")]
		public void ExportNotesToFile()
		{
			if (ProjectManagement.ActiveProject == null)
			{
				return;
			}
			using (new WaitCursor(null))
			{
				try
				{
					List<Note> notes = new List<Note>();
					// This uses the same selection-or-all rule as ExportNotesToEmail.
					notes.AddRange(this.NoteList.Notes.Where(item => item.IsSelected).Select(item => item.Note));
					if (!notes.Any())
					{
						notes = this.ProjectData.Notes.ToList();
					}
					if (notes.Any())
					{
						this.ExportNotesToFile(ProjectManagement.ActiveProject.Project, notes);
					}
				}
				catch (Exception exception)
				{
					MessageBox.ShowError(string.Format(Application.Current.FindStringResource("NotePackaging.SharingError"), exception.Message), this.shareNoteTitle);
				}
			}
		}
		
		private void ExportNotesToEmail(Project project, IEnumerable<Note> items)
		{
			// Every email export writes to the same fixed file name in a subfolder of the user's
			// temp directory. The folder is created on first use.
			var outputDirectory = Path.Combine(Path.GetTempPath(), "TeklaBIMsight");
			if (!Directory.Exists(outputDirectory))
			{
				Directory.CreateDirectory(outputDirectory);
			}
			var outputPath = Path.Combine(outputDirectory, "NotesExported.bcfzip");
			// The notes are materialized once, so the exporter lookup, the export and the count in
			// Exported all see the same list.
			var notes = items.ToList();
			// GetExporter throws rather than returning null when nothing fits, so this null check
			// only matters if the provider lists a null entry.
			var exporter = this.GetExporter(notes);
			if (exporter != null)
			{
				exporter.Export(notes, project, outputPath);
				// EmailFiles rebuilds the archive path from the directory and the extensionless
				// name plus BcfFormatExtension. With the fixed name this gives back outputPath,
				// for example the temp folder plus NotesExported plus .bcfzip.
				this.EmailFiles(Path.GetDirectoryName(outputPath), Path.GetFileNameWithoutExtension(outputPath), project);
				this.Exported.Raise(this, new NoteExportedEventArgs(NoteExportMode.Email, notes.Count));
			}
		}

		private void ExportNotesToFile(Project project, IEnumerable<Note> items)
		{
			var eventArgs = new SelectPathEventArgs();
			this.SelectingFileToExport.Raise(this, eventArgs);
			// DefaultExt adds .bcfzip to a name the user types without an extension.
			SelectPathIfUnanswered(eventArgs, new Microsoft.Win32.SaveFileDialog { DefaultExt = BcfFormatExtension });
			// The export runs only if no one cancelled and a path was chosen.
			if (!eventArgs.Cancel && !string.IsNullOrEmpty(eventArgs.Path))
			{
				var notes = items.ToList();
				var exporter = this.GetExporter(notes);
                if (exporter != null)
				{
					exporter.Export(notes, project, eventArgs.Path);
					this.Exported.Raise(this, new NoteExportedEventArgs(NoteExportMode.File, notes.Count));
				}
			}
		}

		private IExporter GetExporter(IEnumerable<Note> items)
		{
			// These are the exporters the provider reports as able to handle these notes; the
			// first one listed is used.
			var exporters = this.ExportingProvider.GetSupportedExporters(items).ToList();
			if (!exporters.Any())
			{
				// Throwing here lets the command handlers' catch blocks report the problem as a
				// sharing error.
				throw new NotSupportedException("Type not supported.");
			}
			return exporters.FirstOrDefault();
		}

		[CommandHandler("ImportNotesToCurrentProject")]
		public void Import()
		{
			// The active project may be null. In that case TryImport can still pick up a target
			// from an ActiveProjectException.
			this.Import(ProjectManagement.ActiveProject);
		}

		[CommandHandler("ImportNotesToProject", typeof(ProjectViewModel))]
		public void Import(ProjectViewModel projectViewModel)
		{
			// A null view model is treated the same as having no active project.
			this.Import(projectViewModel != null ? projectViewModel.Project : null);
		}

		public void Import(Project project)
		{
			using (new WaitCursor(null))
			{
				try
				{
					var eventArgs = new SelectPathEventArgs();
					this.SelectingFileToImport.Raise(this, eventArgs);
					SelectPathIfUnanswered(eventArgs, new Microsoft.Win32.OpenFileDialog());
					if (!eventArgs.Cancel && !string.IsNullOrEmpty(eventArgs.Path))
					{
						var importEventArgs = new SelectPathEventArgs { Path = eventArgs.Path };
						this.Importing.Raise(this, importEventArgs);
						if (!importEventArgs.Cancel)
						{
							using (var cancellationSource = new CancellationTokenSource())
							{
								var progess = new Progress();

								var token = cancellationSource.Token;
								// The file is opened only after the listeners and the dialog have
								// agreed, and it is closed once TryImport returns.
								using (var fileStream = File.OpenRead(importEventArgs.Path))
								{
									this.TryImport(fileStream, importEventArgs.Path, project, null, token);
								}
							}
						}
					}
				}
				catch (Exception exception)
				{
					MessageBox.ShowError(string.Format(Application.Current.FindStringResource("NotePackaging.ImportFailed"), exception.Message), this.importTitle);
				}
			}
		}

		/// <summary>
		/// Runs without a progress callback and with a token that is never cancelled.
		/// </summary>
		public Project TryImport(Stream stream, string fileName, Project project)
		{
			return this.TryImport(stream, fileName, project, null, new CancellationToken(false));
		}

		public Project TryImport(Stream stream, string fileName, ProjectViewModel projectVM)
		{
			// projectVM is dereferenced here, so it must not be null.
			return this.TryImport(stream, fileName, projectVM.Project, null, new CancellationToken(false));
		}

		public Project TryImport(Stream stream, string fileName, Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
		{
			// Each TargetProjectException the user answers No to is collected and passed to the
			// importer on the next attempt. For example, one No leads to a second Import call that
			// carries that one exception.
			var importerExceptions = new List<ImportException>();
			var doLoop = true;
			// This starts as the caller's project. It is replaced by the importer's result on
			// success, or by the ActiveProjectException's target when no project was given.
			var importProject = project;
			do
			{
				try
				{
					importProject = this.Importer.Import(stream, importProject, Path.GetDirectoryName(fileName), onProgressChanged, cancellationToken, importerExceptions.ToArray());
					doLoop = false;
				}
				catch (TargetProjectException exception)
				{
					var importQuestion = Application.Current.FindStringResource("NotePackaging.ImportQuestion");
					// The question is formatted with the target project's name first and the
					// original project's name second. Yes, or any answer other than No or Cancel,
					// ends the loop without another importer call.
					var result = MessageBox.ShowQuestion(string.Format(importQuestion, exception.TargetProject.Name, exception.OriginalProject.Name), this.importTitle, MessageBoxButton.YesNoCancel);
					if (result == WpfMessageBoxResult.No)
					{
						importerExceptions.Add(exception);
						doLoop = true;
					}
					else if (result == WpfMessageBoxResult.Cancel)
					{
						// Cancel defers the stream to LazyImporter under the original project's
						// directory.
						this.LazyImporter.QueueStream(stream, fileName, exception.OriginalProject.DirectoryPath);
						doLoop = false;
					}
					else
					{
						doLoop = false;
					}
				}
				catch (ImportException exception)
				{
					// The inner exception's type decides the response: InvalidOperationException
					// shows a project-not-found message, ActiveProjectException queues the stream
					// without a message, and anything else shows the inner message and is logged.
					// Every branch ends the loop.
					if (exception.InnerException is InvalidOperationException)
					{
						MessageBox.ShowError(Application.Current.FindStringResource("NotePackaging.ProjectNotFound"), this.importTitle);
					}
					else if (exception.InnerException is ActiveProjectException)
					{
						var activeProjectException = (ActiveProjectException)exception.InnerException;
						// A project supplied by the caller takes precedence over the exception's
						// target.
						if (importProject == null)
						{
							importProject = activeProjectException.TargetProject;
						}

						// With neither a caller project nor a target from the exception, nothing
						// is queued.
						if (importProject != null)
						{
							this.LazyImporter.QueueStream(stream, fileName, importProject.DirectoryPath);
						}
					}
					else
					{
						MessageBox.ShowError(exception.InnerException.Message, this.importTitle);
						Logger.LogException(exception);
					}
					doLoop = false;
				}
			}
			while (doLoop);

			// Returns null when no project was given and none was learned from the importer or its
			// exceptions.
			return importProject;
		}

		/// <summary>
		/// When no listener chose a path or cancelled, asks for a BCF file with the dialog.
		/// </summary>
		private static void SelectPathIfUnanswered(SelectPathEventArgs eventArgs, Microsoft.Win32.FileDialog dialog)
		{
			if (eventArgs.Cancel || !string.IsNullOrEmpty(eventArgs.Path))
			{
				return;
			}
			// This produces the filter "BCF files (*.bcfzip)|*.bcfzip".
			dialog.Filter = string.Format("BCF files (*{0})|*{0}", BcfFormatExtension);
			// ShowDialog returns a nullable bool; only true accepts the file. False or null sets
			// Cancel, so callers skip the work.
			if (dialog.ShowDialog(Application.Current.MainWindow) == true)
			{
				eventArgs.Path = dialog.FileName;
			}
			else
			{
				eventArgs.Cancel = true;
			}
		}

		public static bool IsSupportedExtension(string path)
		{
			// Matches the suffix without regard to case, so "Issues.BCFZIP" is accepted; a null
			// path throws.
			return path.EndsWith(BcfFormatExtension, StringComparison.CurrentCultureIgnoreCase);
		}

        private void EmailFiles(string directory, string fileName, Project currentProject)
        {
            // This must match the file the exporter wrote, which is why the caller passes the name
            // without its extension.
            var zipFilePath = Path.Combine(directory, fileName + BcfFormatExtension);

            var title = string.Format(Application.Current.FindStringResource("NotePackaging.EmailSubject"), currentProject.Name);
            var builder = new StringBuilder();
            builder.AppendLine(Application.Current.FindStringResource("NotePackaging.EmailBody"));
            builder.AppendLine();
            builder.AppendLine(Application.Current.FindStringResource("NotePackaging.EmailBody1"));
            // The body lists each model file in the project's library as a bullet line.
            foreach (ModelFile file in this.Projects.GetLibrary<ModelFile>(currentProject))
            {
                builder.AppendLine(string.Format("* {0}\n", file.Name));
            }
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendLine(Application.Current.FindStringResource("NotePackaging.EmailBody2"));
            builder.AppendLine("http://www.modelviewer.example/\n\n\n");

            // The message opens for the user to edit and send, with the exported archive as its
            // only attachment.
            var mail = new MapiMailMessage
            {
                Subject = title,
                Body = builder.ToString(),
                Files = new List<string> { zipFilePath }
            };
            mail.ShowDialog();
        }


		#endregion
	}
}
