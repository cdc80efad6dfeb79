/*
 * Vets each file that ModelList is about to add, using three AddingToFiles handlers. The first
 * asks about an unsupported extension, the second about replacing a project model at the target
 * path, and the third about replacing a project document there. Each asks with an OK/Cancel box
 * and sets e.Cancel on any other answer. Each handler first returns if e.Cancel is already set, so
 * once the user declines one question, later handlers ask nothing. If the user accepts, a later
 * handler may still ask its own question. The three dialog helpers build their text from localized
 * format strings and prefix the title with the product name.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;
using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

namespace Tekla.Reviewer.UserInterface.Models
{
  [SystemComponent]
  internal sealed class ConfirmAddingToFiles : IPartImportsSatisfiedNotification
  {
    [Import(typeof(IProjectData))]  
    public IProjectData ProjectData { private get; set; }

    [Import(typeof(ModelList))]
    public ModelList ModelList { private get; set; }

    public void OnImportsSatisfied()
    {
      ModelList.AddingToFiles += (s, e) =>
      {
        if (e.Cancel)
          return;

        if (!ModelFile.IsSupportedExtension(e.PathToSourceFile))
        {
          // Any answer other than OK, including closing the box, cancels the add.
          if (ShowConfirmUnsupportedExtensionDialog(e.PathToSourceFile) != WpfMessageBoxResult.OK)
            e.Cancel = true;
        }
      };
      ModelList.AddingToFiles += (s, e) =>
      {
        if (e.Cancel)
          return;

        // Location is compared with an ordinal string equality, so a differently cased or
        // formatted path to the same file is not treated as existing.
        var existingModel = ProjectData.ModelFiles.Where(p => p.Location == e.PathToTargetFile).FirstOrDefault();
        // The question is asked only when a model already points at the target path and that file
        // exists on disk. Because of short-circuiting, no dialog appears otherwise and the add
        // goes ahead.
        if (existingModel != null && File.Exists(e.PathToTargetFile) && ShowConfirmReplaceDialog(existingModel) != WpfMessageBoxResult.OK)
          e.Cancel = true;
      };
      ModelList.AddingToFiles += (s, e) =>
      {
        if (e.Cancel)
          return;

        // This is the same check as for models, but against the project's document files and using
        // the document wording.
        var existingDocument = ProjectData.DocumentFiles.Where(p => p.Location == e.PathToTargetFile).FirstOrDefault();
        if (existingDocument != null && File.Exists(e.PathToTargetFile) && ShowConfirmReplaceDocumentDialog(existingDocument) != WpfMessageBoxResult.OK)
          e.Cancel = true;
      };
    }

    /// <summary>
    /// Names the document by Name, or by Location when Name is null or empty, and inserts that name
    /// into the localized question.
    /// </summary>
    private static WpfMessageBoxResult ShowConfirmReplaceDocumentDialog(ReferencePrimitive document)
    {
      var name = document.Name;
      if (string.IsNullOrEmpty(name))
        name = document.Location;
      var text = string.Format(Application.Current.FindStringResource("ConfirmAddingToFilesModel.DocumentAlreadyExist"), name);
      return MessageBox.ShowQuestion(text, "Tekla BIMsight - " + Application.Current.FindStringResource("ConfirmAddingToFilesModel.DocumentAlreadyExistHeader"), MessageBoxButton.OKCancel);
    }

    /// <summary>
    /// The full source path is inserted into the question, not just its extension.
    /// </summary>
    private static WpfMessageBoxResult ShowConfirmUnsupportedExtensionDialog(string path)
    {
      var text = string.Format(Application.Current.FindStringResource("ConfirmAddingToFilesModel.ModelFileUnrecognized"), path);
      return MessageBox.ShowQuestion(text, "Tekla BIMsight - " + Application.Current.FindStringResource("ConfirmAddingToFilesModel.ModelFileUnrecognizedHeader"), MessageBoxButton.OKCancel);
    }

    /// <summary>
    /// Names the model by Name, or by Location when Name is empty, and asks whether to relink it.
    /// </summary>
    private static WpfMessageBoxResult ShowConfirmReplaceDialog(ReferencePrimitive model)
    {
      var name = model.Name;
      if (string.IsNullOrEmpty(name))
        name = model.Location;
      var text = string.Format(Application.Current.FindStringResource("ConfirmAddingToFilesModel.RelinkModelQuestion"), name);
      return MessageBox.ShowQuestion(text, "Tekla BIMsight - " + Application.Current.FindStringResource("ConfirmAddingToFilesModel.RelinkModelHeader"), MessageBoxButton.OKCancel);
    }
  }
}
