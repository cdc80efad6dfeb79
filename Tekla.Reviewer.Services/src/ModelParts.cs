/*
 * Keeps the set of model files under review and loads them in the background. Add registers a
 * model with a reference file loader and starts a 200 ms dispatcher timer whose ticks drive the
 * loader's Load step by step. Every loader event is re-raised on this class with the model wrapped
 * in EventArgs. The query members look up parts, layers and attribute sets only across models
 * whose reference file is already loaded, so their results grow as loading proceeds. First, Ready
 * and Empty also announce a change of IsLoading for bound views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Threading;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.IfcParser;

namespace Tekla.Reviewer.Services
{
  [Export(typeof(IModelParts))]
  internal class ModelParts : IModelParts
  {
    private readonly DispatcherTimer timer = new DispatcherTimer
    {
      Interval = TimeSpan.FromMilliseconds(200)
    };

    private readonly ReferenceFileLoader<Model> models = new ReferenceFileLoader<Model>();

    public ModelParts()
    {
      // Each tick stops the timer before loading so ticks cannot pile up while Load runs. The
      // timer restarts only when Load returns true, so loading continues in 200 ms steps until
      // Load returns false.
      timer.Tick += (s, e) =>
        {
          timer.Stop();
          if (models.Load())
          {
            timer.Start();
          }
        };

      // Forwards each loader event, wrapping its ReferenceFileInfo in a new EventArgs<Model> for
      // subscribers of this class.
      models.Adding += (s, e) => Adding.Raise(this, new EventArgs<Model>(e.ReferenceFileInfo));
      models.Added += (s, e) => Added.Raise(this, new EventArgs<Model>(e.ReferenceFileInfo));
      models.Removing += (s, e) => Removing.Raise(this, new EventArgs<Model>(e.ReferenceFileInfo));
      models.Removed += (s, e) => Removed.Raise(this, new EventArgs<Model>(e.ReferenceFileInfo));
      models.Loading += (s, e) => Loading.Raise(this, new EventArgs<Model>(e.ReferenceFileInfo));
      models.Loaded += (s, e) => Loaded.Raise(this, new EventArgs<Model>(e.ReferenceFileInfo));
      models.Failed += (s, e) => Failed.Raise(this, new EventArgs<Model>(e.ReferenceFileInfo));
      // These three events change whether the loader is busy, so IsLoading listeners are told as
      // well.
      models.First += (s, e) =>
        {
          First.Raise(this, e);
          PropertyChanged.Raise(@_ => IsLoading);
        };

      models.Ready += (s, e) =>
        {
          Ready.Raise(this, e);
          PropertyChanged.Raise(@_ => IsLoading);
        };

      models.Empty += (s, e) =>
        {
          Empty.Raise(this, e);
          PropertyChanged.Raise(@_ => IsLoading);
        };
    }

    public void Dispose()
    {
      timer.Stop();
      models.Dispose();
    }

    public void Clear()
    {
      // Stopping the timer first keeps a pending tick from loading after the list has been
      // cleared.
      timer.Stop();
      models.Clear();
    }

    public Model Add(ModelFile modelFile)
    {
      if (modelFile == null)
      {
        throw new ArgumentNullException("modelFile");
      }

      // If either the author or the authoring tool is missing, both are read from the IFC file
      // header and overwritten, with "-" wherever the header gives nothing.
      if (string.IsNullOrEmpty(modelFile.Author) || string.IsNullOrEmpty(modelFile.AuthoredWith))
      {
        SetAuthors(modelFile);
      }

      // Adding a file that is already held returns the existing model instead of a duplicate. A
      // new model takes its Author from the project owner, so ProjectData must be imported before
      // this point, and starting the timer begins loading it.
      var model = GetModel(modelFile);
      if (model == null)
      {
        models.Add(model = new Model(modelFile) { Author = ProjectData.GetOwner(modelFile).DisplayName });
        timer.Start();
      }

      return model;
    }

    private void SetAuthors(ModelFile modelFile)
    {
      var headerInfo = new IfcHeaderParser(modelFile.Location);
      modelFile.AuthoredWith = string.IsNullOrEmpty(headerInfo.OriginatingSystem) ? "-" : headerInfo.OriginatingSystem;
      modelFile.Author = string.IsNullOrEmpty(headerInfo.Author) ? "-" : headerInfo.Author;
    }

    public Model Remove(ModelFile modelFile)
    {
      if (modelFile == null)
      {
        throw new ArgumentNullException("modelFile");
      }

      var model = GetModel(modelFile);
      if (model != null)
      {
        models.Remove(model);
      }

      return model;
    }

    public Model GetModel(ModelFile modelFile)
    {
      // Matches with the == operator on ModelFile and returns null when no model holds the file.
      return models.FirstOrDefault(i => i.ModelFile == modelFile);
    }

    public ModelPart GetPart(ReferenceObject referenceObject)
    {
      // Returns the part from the first loaded model, in list order, that resolves the reference
      // object, or null when none does.
      var parts = LoadedModels.Select(model => new { model, part = model.GetPart(referenceObject) })
        .Where(c => c.part != null).Select(c => c.part);

      return parts.FirstOrDefault();
    }

    public IEnumerable<ModelPart> GetParts(IEnumerable<ReferenceObject> referenceObjects)
    {
      return LoadedModels.SelectMany(model => model.GetParts(referenceObjects), (model, part) => part);
    }

    public IEnumerable<ModelPart> GetParts(string identifier)
    {
      return LoadedModels.SelectMany(model => model.GetParts(identifier), (model, part) => part);
    }

    public IEnumerable<ModelPart> GetParts(ReferenceObjectAttributeSet referenceObjectAttributeSet)
    {
      return LoadedModels.SelectMany(model => model.GetParts(referenceObjectAttributeSet), (model, part) => part);
    }

    public IEnumerable<ModelPart> GetParts(Func<ReferenceObjectAttributeSet, bool> predicate)
    {
      // Unlike the other GetParts overloads, this one removes duplicates using the default
      // equality of ModelPart.
      var result = LoadedModels.SelectMany(model => model.GetParts(predicate), (model, part) => part);
      return result.Distinct();
    }

    public IEnumerable<ModelPart> GetPartsInPresentationLayer(string presentationLayer)
    {
      return LoadedModels.SelectMany(model => model.GetPartsInPresentationLayer(presentationLayer), (model, part) => part);
    }

    private void RaisePropertyChanged()
    {
      PropertyChanged.Raise(@_ => IsLoading);
    }

    public IEnumerable<Model> Models
    {
      get { return models; }
    }

    public IEnumerable<Model> LoadedModels
    {
      // Models whose ReferenceFile is still null are not yet loaded and are left out. The query is
      // lazy, so each enumeration sees the current state.
      get { return models.Where(i => i.ReferenceFile != null); }
    }

    public IEnumerable<ModelPart> Parts
    {
      get { return LoadedModels.SelectMany(i => i.Parts); }
    }

    public IEnumerable<string> PresentationLayers
    {
      // Layer names are deduplicated across models and sorted with the default string comparer.
      get { return LoadedModels.SelectMany(i => i.PresentationLayers).Distinct().OrderBy(i => i); }
    }

    public IEnumerable<ReferenceObjectAttributeSet> AttributeSets
    {
      get { return LoadedModels.SelectMany(i => i.AttributeSets); }
    }

    public bool IsLoading
    {
      get { return models.IsLoading; }
    }

    public string CacheDirectory
    {
      get
      {
        return models.CacheDirectory;
      }

      set
      {
        models.CacheDirectory = value;
        PropertyChanged.Raise(@_ => CacheDirectory);
      }
    }

    /// <summary>
    /// Set by MEF composition; Add reads the project owner from it.
    /// </summary>
    [Import(typeof(IProjectData))]
    public IProjectData ProjectData { private get; set; }

    #region Public Events

    public event EventHandler<EventArgs<Model>> Adding;

    public event EventHandler<EventArgs<Model>> Added;

    public event EventHandler<EventArgs<Model>> Removing;

    public event EventHandler<EventArgs<Model>> Removed;

    public event EventHandler<EventArgs<Model>> Loading;

    public event EventHandler<EventArgs<Model>> Loaded;

    public event EventHandler<EventArgs<Model>> Failed;

    public event EventHandler First;

    public event EventHandler Ready;

    public event EventHandler Empty;

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
  }
}
