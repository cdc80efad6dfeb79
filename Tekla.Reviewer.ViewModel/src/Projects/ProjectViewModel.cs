namespace Tekla.Reviewer.ViewModel.Projects
{
  using System;
  using System.Drawing;
  using System.IO;
  using System.Linq;

  using Tekla.BIM.Quantities;
  using Tekla.Reviewer.Primitives;

  /// <summary>
  /// Wraps a project for the UI and tracks whether it can be republished, which depends on the
  /// active project in ProjectManagement.
  /// </summary>
  public sealed class ProjectViewModel : NamedPrimitiveViewModel
  {
    private readonly Project project;
    private readonly ProjectList projectList;
    private readonly EventHandler<ProjectEventArgs> notifyCanBeRepublishedChanged;

    public ProjectViewModel(Project project, ProjectList projectList, ProjectManagement projectManagement)
      : base(project)
    {
      Require.ArgumentNotNull(project, nameof(project));
      Require.ArgumentNotNull(projectList, nameof(projectList));
      Require.ArgumentNotNull(projectManagement, nameof(projectManagement));

      this.project = project;
      this.projectList = projectList;

      // The handler is kept in a field so the same delegate instance can be removed in the
      // finalizer. Activation changes alter which project is active, and so CanBeRepublished.
      // The handler holds this view model only weakly, so the event source does not keep it alive.
      var weakThis = new WeakReference<ProjectViewModel>(this);
      this.notifyCanBeRepublishedChanged = (sender, args) =>
      {
        ProjectViewModel target;
        if (weakThis.TryGetTarget(out target))
        {
          target.RaiseCanBeRepublishedChanged();
        }
      };
      this.ProjectManagement = projectManagement;
      this.ProjectManagement.Activated += this.notifyCanBeRepublishedChanged;
      this.ProjectManagement.Deactivated += this.notifyCanBeRepublishedChanged;
    }

    ~ProjectViewModel()
    {
      this.ProjectManagement.Activated -= this.notifyCanBeRepublishedChanged;
      this.ProjectManagement.Deactivated -= this.notifyCanBeRepublishedChanged;
    }

    /// <summary>
    /// Call when anything CanBeRepublished reads changes outside activation, such as the shared
    /// folder or a group's new-version flag.
    /// </summary>
    public void RaiseCanBeRepublishedChanged()
    {
      this.RaisePropertyChanged("CanBeRepublished");
    }

    /// <summary>
    /// Gets the underlying primitive.
    /// </summary>
    internal Project Project => project;
  
    /// <summary>
    /// Is current user owner of this project
    /// </summary>
    public bool IsCurrentUserProjectOwner
    {
      get
      {
        // Evaluated by the project list on each read; no change notification is raised for it.
        return this.projectList.IsCurrentUserProjectOwner(project);
      }
    }


    /// <summary>
    /// Gets and sets the preview image.
    /// </summary>
    public Bitmap PreviewImage
    {
      get
      {
        return project.PreviewImage;
      }

      set
      {
        project.PreviewImage = value;
      }
    }

    /// <summary>
    /// Gets the directory where the project is saved.
    /// </summary>
    public string DirectoryPath => project.DirectoryPath;

    /// <summary>
    /// Gets the directory where the shared project files are saved.
    /// </summary>
    public string FilesDirectoryPath => project.FilesDirectoryPath;
    
    /// <summary>
    /// Gets and sets the user name.
    /// </summary>
    public string UserName
    {
      get
      {
        return project.UserName;
      }

      set
      {
        project.UserName = value;
      }
    }

    /// <summary>
    /// Gets and sets the distance measurements unit
    /// </summary>
    public LengthUnit DistanceMeasurementUnit
    {
      // An enum value kept apart from the string unit settings below; changing one does not change
      // the others.
      get
      {
        return project.DistanceMeasurementUnit;
      }

      set
      {
        project.DistanceMeasurementUnit = value;
      }
    }

    /// <summary>
    /// Gets and sets length unit
    /// </summary>
    public string LengthUnit
    {
      // This property shares its name with the LengthUnit type. Where a type is expected, as in
      // DistanceMeasurementUnit's declaration, the name still resolves to the type.
      get
      {
        return project.LengthUnit;
      }

      set
      {
        project.LengthUnit = value;
      }
    }

    /// <summary>
    /// Gets and sets length unit format
    /// </summary>
    public string LengthUnitFormat
    {
      get
      {
        return project.LengthUnitFormat;
      }

      set
      {
        project.LengthUnitFormat = value;
      }
    }

    /// <summary>
    /// Gets and sets area unit
    /// </summary>
    public string AreaUnit
    {
      get
      {
        return project.AreaUnit;
      }

      set
      {
        project.AreaUnit = value;
      }
    }

    /// <summary>
    /// Gets and sets area unit format
    /// </summary>
    public string AreaUnitFormat
    {
      get
      {
        return project.AreaUnitFormat;
      }

      set
      {
        project.AreaUnitFormat = value;
      }
    }

    /// <summary>
    /// Gets and sets volume unit
    /// </summary>
    public string VolumeUnit
    {
      get
      {
        return project.VolumeUnit;
      }

      set
      {
        project.VolumeUnit = value;
      }
    }

    /// <summary>
    /// Gets and sets volume unit format
    /// </summary>
    public string VolumeUnitFormat
    {
      get
      {
        return project.VolumeUnitFormat;
      }

      set
      {
        project.VolumeUnitFormat = value;
      }
    }

    /// <summary>
    /// Gets and sets mass unit
    /// </summary>
    public string MassUnit
    {
      get
      {
        return project.MassUnit;
      }

      set
      {
        project.MassUnit = value;
      }
    }

    /// <summary>
    /// Gets and sets mass unit format
    /// </summary>
    public string MassUnitFormat
    {
      get
      {
        return project.MassUnitFormat;
      }

      set
      {
        project.MassUnitFormat = value;
      }
    }

    /// <summary>
    /// Gets and sets length measurement unit
    /// </summary>
    public string LengthMeasurementUnit
    {
      get
      {
        return project.LengthMeasurementUnit;
      }

      set
      {
        project.LengthMeasurementUnit = value;
      }
    }

    public string LengthMeasurementUnitFormat
    {
      get
      {
        return project.LengthMeasurementUnitFormat;
      }

      set
      {
        project.LengthMeasurementUnitFormat = value;
      }
    }

    /// <summary>
    /// Gets and sets the projects model folder GUID.
    /// If the project is not part of a model project folder, it is set to null.
    /// </summary>
    public string ProjectModelFolder
    {
      get
      {
        return project.ProjectModelFolder;
      }

      set
      {
        project.ProjectModelFolder = value;
      }
    }

    /// <summary>
    /// Gets and sets the project shared project folder path.
    /// </summary>
    public string SharedProjectFolder
    {
      get
      {
        return project.SharedProjectFolder;
      }

      set
      {
        project.SharedProjectFolder = value;
      }
    }
    
    public bool CanBeRepublished
    {
      get
      {
        // True only when this view model is the active project, has a non-null shared folder and
        // no model group reports a newer version. With no model groups it is true, and an empty
        // folder string passes the null check.
        if (this.ProjectManagement.ActiveProject != null &&
            this.ProjectManagement.ActiveProject == this &&
            this.ProjectManagement.ActiveProject.SharedProjectFolder != null)
        {
          return !this.ProjectManagement.ProjectData.ModelGroups.Any(item => item.NewVersionAvailableInGroup);
        }

        return false;
      }
    }

    public bool ProjectFolderValid
    {
      get
      {
        // With no shared folder set there is nothing to check, so the folder counts as valid.
        bool valid = true;

        if(project != null && !string.IsNullOrEmpty(project.SharedProjectFolder))
        {
          valid = false;
          var di = new DirectoryInfo(project.SharedProjectFolder);
          if(di.Exists)
          {
            try
            {
              // The file list is unused; the call only probes that the folder can be read. Any
              // failure, such as denied access, makes the folder invalid. Every read touches the
              // file system.
              var test = di.GetFiles();
              valid = true;
            }
            catch(Exception)
            {
              valid = false;
            }
          }
        }

        return valid;
      }
    }

    public string DataFolderName
    {
      get
      {
        return project.DataFolderName;
      }
    }

    /// <summary>
    /// Gets a value indicating whether model data is enough for default folder
    /// </summary>
    public bool SchemaEnoughForDefaultFolder
    {
      get
      {
        return project.SchemaEnoughForDefaultFolder;
      }
    }

    /// <summary>
    /// Gets project management
    /// </summary>
    public ProjectManagement ProjectManagement
    {
      get;
      private set;
    }
  }
}
