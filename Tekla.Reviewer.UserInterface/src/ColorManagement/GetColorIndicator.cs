/*
 * Converts a bound value into a new ColorIndicator element that takes the value as its
 * DataContext. The workspace, model list and model view colors are MEF imports handed to every
 * indicator, so Convert relies on composition having filled them first.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.ViewModel.ModelView;

namespace Tekla.Reviewer.UserInterface.ColorManagement
{
    [Export(typeof(GetColorIndicator))]
    class GetColorIndicator : Converters.ConvertPrimitiveTo<UIElement>
    {
        public override UIElement Convert(object value)
        {
            return new ColorIndicator(Workspace, ModelList, ModelViewColors) { DataContext = value };
        }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        [Import(typeof(ModelList))]
        public ModelList ModelList { private get; set; }

        [Import(typeof(ModelViewColors))]
        public ModelViewColors ModelViewColors { private get; set; }
    }
}
