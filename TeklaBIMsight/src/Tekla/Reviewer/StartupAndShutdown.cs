/*
 * Brings the application up and down and opens a project named on the command line. Its imported
 * properties must be filled by composition before any instance method runs. Start sets up logging,
 * user identity, distance formatting, file associations and restart/recovery registration, then
 * runs every imported startup delegate; Shutdown runs every imported shutdown delegate.
 * OpenProject resolves a project from arguments in three steps: recovery parameters, importing a
 * file, then looking an argument up in Projects. The recovery callback writes the active project's
 * identifier into the restart command line, which DecodeRecoveryParameters reads back on the next
 * launch.
 */
namespace Tekla.Reviewer
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using FileAssociations;
	using Microsoft.Win32;
	using Microsoft.Shell;
	using RestartRecovery;
	using Tekla.ArrowheadOnline.Client;
	using Tekla.Reviewer.Primitives;
	using Tekla.Reviewer.Primitives.Logic;
	using Tekla.Reviewer.ViewModel;
	using Tekla.Reviewer.ViewModel.Models;
	using Tekla.Reviewer.ViewModel.Notes;
	using Tekla.Reviewer.ViewModel.Online;
	using Tekla.Reviewer.ViewModel.Principal;
	using Tekla.Reviewer.ViewModel.Projects;
	using Tekla.Reviewer.ViewModel.Shell;
	using Tekla.WPF;
	using Tekla.WPF.Composition;
	using Resources;
	using Tekla.Diagnostics;
	using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;


	[Export(typeof(StartupAndShutdown))]
	internal class StartupAndShutdown
	{
		/// <summary>
		/// Restart marker; EncodeRecoveryParameters appends a project identifier to it and
		/// DecodeRecoveryParameters expects it as the first argument.
		/// </summary>
		private const string Recover = "/recover";

		[ImportSystemComponents]
		public IEnumerable<object> SystemComponents
		{
			private get;
			set;
		}


		/// <summary>
		/// Null when nothing was imported, which Start tolerates.
		/// </summary>
		[ImportStartupMethods]
		public IEnumerable<StartupMethod> StartupMethods
		{
			private get;
			set;
		}


		[ImportShutdownMethods]
		public IEnumerable<ShutdownMethod> ShutdownMethods
		{
			private get;
			set;
		}


		[Import]
		public License License
		{
			private get;
			set;
		}


		[Import]
		public TeklaPrincipal TeklaPrincipal
		{
			private get;
			set;
		}


		[Import]
		public IProjects Projects
		{
			private get;
			set;
		}


		[Import]
		public ProjectManagement ProjectManagement
		{
			private get;
			set;
		}


		[Import]
		public ProjectPackaging ProjectPackaging
		{
			private get;
			set;
		}


		[Import]
		public NotePackaging NotePackaging
		{
			private get;
			set;
		}


		[Import]
		public ModelList ModelList
		{
			get;
			set;
		}


		[Import]
		public IImporting Importer
		{
			get;
			set;
		}


		[Import]
		public MainWindowVM MainWindowViewModel
		{
			get;
			set;
		}


		[Import]
		public ProjectLoadImportErrors ProjectLoadImportErrors
		{
			private get;
			set;
		}


		public void Start()
		{
			// Logging and the unhandled-exception handler come first so failures in later steps
			// are recorded.
			this.InitializeLogging();
			this.InitializeUserIdentity();
			this.InitializeMeasurementUnits();

			this.AssociateFileExtensions();
			this.RegisterForRestartAndRecovery();

			if (this.StartupMethods != null)
			{
				foreach (StartupMethod startupMethod in this.StartupMethods)
				{
					startupMethod();
				}
			}
		}


		public void Shutdown()
		{
			if (this.ShutdownMethods != null)
			{
				foreach (ShutdownMethod shutdownMethod in this.ShutdownMethods)
				{
					shutdownMethod();
				}
			}
		}


		/// <summary>
		/// The license is checked only when startup is true; after that every call needs a valid
		/// license or does nothing.
		/// </summary>
		public void OpenProject(string[] arguments, bool startup = false)
		{
			if (startup)
			{
				this.License.CheckOnStartup();

				if (this.License.IsValid)
				{
					this.ProjectLoadImportErrors.ShowAllProjectErrorsAndClear();
				}
			}

			if (this.License.IsValid)
			{
				Project argumentsProject = this.DecodeRecoveryParameters(arguments);

				// Each lookup runs only if the one before it returned null.
				if (argumentsProject == null)
				{
					argumentsProject = this.ImportFile(arguments);
				}

				if (argumentsProject == null)
				{
					argumentsProject = this.FindProject(arguments);
				}

				if (argumentsProject != null)
				{
					// A project that is already active is left alone; a different active project
					// is closed before the new one is opened.
					if (Projects.ActiveProject != null && Projects.ActiveProject != argumentsProject)
					{
						this.ProjectManagement.Close(Projects.ActiveProject);
						this.ProjectManagement.Open(argumentsProject);
					}
					else if (Projects.ActiveProject == null)
					{
						this.ProjectManagement.Open(argumentsProject);
					}
				}
			}
		}


		private void InitializeLogging()
		{
			Logger.Initialize(Primitive.DefaultRootFolder);
			UnhandledExceptionManager.InstallHandler();
			Logger.WriteLine(EventLogEntryType.Information, string.Format("{0} {1}/{2} started.", ProductInfo.ProductName, ProductInfo.Version, ProductInfo.Configuration));
		}


		private void InitializeUserIdentity()
		{
			// Makes threads in this domain use a WindowsPrincipal, set before the stored user
			// identity is restored.
			AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
			TeklaPrincipal.RestoreUserIdentityOnStartup();
		}


		private void InitializeMeasurementUnits()
		{
			Distance.UseFractionalFormat = true;
			Distance.UseUnitsInDecimalString = true;
		}


		private void AssociateFileExtensions()
		{
			ContentType contentType = new ContentType();

			// Registers the content type only when it is missing, so repeat launches do nothing
			// here.
			if (!contentType.IsRegistered)
			{
				contentType.Register();
			}

			string handler = TeklaProjectHandler.Handler;

			// An empty handler is left as is; one naming another program is pointed at this
			// executable, quoted, with the shell's "%1" file placeholder.
			if (!string.IsNullOrEmpty(handler) && !handler.Contains(Application.ResourceAssembly.ManifestModule.Name, StringComparison.OrdinalIgnoreCase))
			{
				TeklaProjectHandler.Handler = string.Format("\"{0}\" \"%1\"", Application.ResourceAssembly.Location);
				TeklaProjectHandler.DefaultIcon = string.Format("\"{0}\"", Application.ResourceAssembly.Location);
			}

			if (!CheckAssociations.IsExtensionAssociated(CheckAssociations.ExtensionGroup.TeklaAssociations))
			{
				// Without the ability to associate, the step is logged and skipped; startup goes
				// on.
				if (!CheckAssociations.CanAssociateExtensions())
				{
					DebugOutput.WriteLine(this, "Cannot associate Tekla extensions.");
					return;
				}

				CheckAssociations.AssociateExtensions(CheckAssociations.ExtensionGroup.TeklaAssociations);
			}
		}


		private void RegisterForRestartAndRecovery()
		{
			if (RestartAndRecovery.IsSupported)
			{
				// The plain "/recover" restart has one argument, so DecodeRecoveryParameters
				// returns null for it and the other lookups run.
				RestartAndRecovery.RegisterRestart(Recover, RestartRestrictions.NoReboot | RestartRestrictions.NotOnInstallation);

				// On recovery, re-registers the restart as "/recover <identifier>" of the active
				// project so the relaunch reopens it.
				RestartAndRecovery.RegisterRecovery(() =>
				{
					if (RestartAndRecovery.RecoveryInProgress())
					{
						Project currentProject = Projects.ActiveProject;

						if (currentProject != null)
						{
							RestartAndRecovery.RegisterRestart(this.EncodeRecoveryParameters(currentProject), RestartRestrictions.NoReboot | RestartRestrictions.NotOnInstallation);
						}

						return RecoveryResult.RecoveryDone;
					}

					return RecoveryResult.RecoveryNotCalled;
				});
			}
		}


		public static void InitializeRegistryConfiguration()
		{
			// Must be set before the key name is used below.
			ClientConfiguration.CurrentUserRegistryKey = ProductInfo.UserAppDataRegistryKeyName;

			try
			{
				// OpenSubKey yields null when the old key is absent, and then nothing is migrated;
				// any exception is only logged so startup continues.
				using (RegistryKey oldKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Tekla\BIMsight"))
				using (RegistryKey newKey = Registry.CurrentUser.CreateSubKey(ClientConfiguration.CurrentUserRegistryKey))
				{
					if (oldKey != null && newKey != null)
					{
						MigrateRegistryKeyValue(oldKey, newKey, @"ActivationKey");
						MigrateRegistryKeyValue(oldKey, newKey, @"ActivationRequiredData");
						MigrateRegistryKeyValue(oldKey, newKey, @"OnlinePrivateCredential");
						MigrateRegistryKeyValue(oldKey, newKey, @"OnlineProfile");
						MigrateRegistryKeyValue(oldKey, newKey, @"OnlineUser");
					}
				}
			}
			catch (Exception e)
			{
				DebugOutput.WriteLine("StartupAndShutdown", "Cannot migrate registry keys from the previous versions: {0}.", e);
			}
		}


		private string EncodeRecoveryParameters(Project currentProject)
		{
			// An identifier "abc" gives "/recover abc".
			return string.Format("{0} {1}", Recover, currentProject.Identifier);
		}


		private Project DecodeRecoveryParameters(string[] arguments)
		{
			// For {"/recover", "abc"} this returns Projects["abc"]; null, a bare "/recover" or any
			// other first argument gives null.
			if (arguments != null && arguments.Length > 1 && arguments[0] == Recover)
			{
				return Projects[arguments[1]];
			}

			return null;
		}


		/// <summary>
		/// Arguments containing this executable's path are skipped. A project is returned only when
		/// none is active; with an active project, files are imported into it, the loop continues
		/// and null is returned. A newer, unsupported format stops the whole loop with an error.
		/// </summary>
		private Project ImportFile(string[] arguments)
		{
			foreach (string argument in arguments)
			{
				if (!argument.Contains(Application.ResourceAssembly.Location))
				{
					// Strips characters invalid in paths so File.Exists can test what remains.
					string path = RemoveInvalidPathCharacters(argument);

					if (File.Exists(path))
					{
						Type type = this.Importer.GetImportedType(path);

						if (type == typeof(NotSupportedProjectFormat))
						{
							MessageBox.ShowError(Application.Current.FindStringResource("TbpPackage.NewerVersion"), "Tekla BIMsight - " + Application.Current.FindStringResource("Common.ImportProjectHeader"));
							return null;
						}

						if (this.Projects.ActiveProject == null)
						{
							if (type == typeof(Project))
							{
								// A special package in a wrong place skips to the next argument
								// instead of ending the loop.
								if (!CheckSpecialTBPValidity(path)) continue;

								return this.ProjectPackaging.TryImport(path);
							}
							else if (type == typeof(Note))
							{
								using (var noteStream = File.OpenRead(path))
								{
									// With no target project the import yields its own project,
									// which becomes the one OpenProject opens.
									Project noteImportProject = this.NotePackaging.TryImport(noteStream, path, (Project)null);

									if (noteImportProject != null)
									{
										MessageBox.ShowInfo(string.Format(Application.Current.FindStringResource("StartupAndShutdown.ImportNotesToProjectOk"), noteImportProject.Name), "Tekla BIMsight - " + Application.Current.FindStringResource("Common.ImportNotes"));
									}

									return noteImportProject;
								}
							}
						}
						else
						{
							// Only an ImportException from project packaging clears this; other
							// exceptions propagate.
							bool importSucceeded = true;

							// The model extension is tested before the imported type, so a model
							// file is always added as a model.
							if (ModelFile.IsSupportedExtension(path))
							{
								this.MainWindowViewModel.ActivateProjectWorkspaceTab(this.Projects.ActiveProject);
								this.ModelList.Add(path, null);
							}
							else if (type == typeof(Note))
							{
								using (var noteStream = File.OpenRead(path))
								{
									this.NotePackaging.TryImport(noteStream, path, this.Projects.ActiveProject);
								}
							}
							else
							{
								try
								{
									this.ProjectPackaging.TryImport(path);
								}
								catch (ImportException)
								{
									// don't change the active project tab as import of files
									// other than supported project and model extensions 
									// did not succeed
									importSucceeded = false;
								}

							}

							if (importSucceeded)
							{
								this.MainWindowViewModel.ActivateProjectWorkspaceTab(this.Projects.ActiveProject);
							}
						}
					}
				}
			}

			return null;
		}



		/// <summary>
		/// Null gives false and names not starting with "projectdata" (any case) give true.
		/// Otherwise the file is accepted only when its folder is not the temp folder and holds a
		/// subfolder named exactly "ProjectData"; failures show an error and return false.
		/// </summary>
		private bool CheckSpecialTBPValidity(string path)
		{
			if (path != null)
			{
				if (Path.GetFileName(path).ToLower().StartsWith("projectdata"))
				{
					var parentDir = Directory.GetParent(path);

					var directories = Directory.GetDirectories(parentDir.FullName).Select(Path.GetFileName);

					// Trailing separators are trimmed on both sides so the temp path matches its
					// folder with or without a final separator.
					if (!Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar).Equals(parentDir.FullName.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase) &&
						directories.Contains("ProjectData"))
					{
						return true;
					}

					MessageBox.ShowError(Application.Current.FindStringResource("TbpPackage.SpecialTbpWrongLocation.Text"), Application.Current.FindStringResource("TbpPackage.SpecialTbpWrongLocation.Title"));
					return false;

				}
				return true;
			}

			return false;
		}


		private Project FindProject(string[] arguments)
		{
			// The first argument that resolves to a project wins.
			foreach (string argument in arguments)
			{
				Project project = Projects[argument];

				if (project != null)
				{
					return project;
				}
			}

			return null;
		}


		private static void MigrateRegistryKeyValue(RegistryKey oldKey, RegistryKey newKey, string valueName)
		{
			object value = oldKey.GetValue(valueName);

			// Values already in the new key are never overwritten; a value missing from the old
			// key is skipped.
			if (value != null && newKey.GetValue(valueName) == null)
			{
				newKey.SetValue(valueName, value);
			}
		}


		private static string RemoveInvalidPathCharacters(string path)
		{
			// Removes every occurrence of each invalid character in turn, starting from the
			// original string.
			return Path.GetInvalidPathChars().Aggregate(path, (current, invalidChar) => current.Replace(invalidChar.ToString(), string.Empty));
		}
	}
}
