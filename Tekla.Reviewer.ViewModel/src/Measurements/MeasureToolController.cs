/*
 * Connects the measure tool to the measurement store and exposes commands to toggle, activate or
 * deactivate the tool and to clear all measurements.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;
using Tekla.Common.Geometry;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Settings;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Measurements
{
  [SystemComponent]
  internal sealed class MeasureToolController : IPartImportsSatisfiedNotification
  {
    [Import(typeof(IMeasureTool))] 
    internal IMeasureTool MeasureTool{ private get; set; }
    
    [Import(typeof(IMeasurements))] 
    internal IMeasurements Measurements { private get; set; }

    [Import(typeof(ITools))]
    internal ITools Tools { private get; set; }

    public void OnImportsSatisfied()
    {
      MeasureTool.MeasurementCompleted += OnMeasurementCompleted;
    }

    private void OnMeasurementCompleted(object sender, EventArgs<Tekla.Reviewer.Primitives.Measurement> e)
    {
      // Incomplete events, and measurements whose start equals their end, are dropped instead of
      // stored.
      if (e == null || e.Value == null || e.Value.Start == null || e.Value.End == null)
        return;

      if (Equals(e.Value.Start, e.Value.End))
        return;

      Measurements.Add(e.Value);
    }

    [CommandHandler("Measurement.ToggleActivate")]
    public void ToggleActivate()
    {
      Tools.Toggle(MeasureTool);
    }

    [CommandHandler("Measurement.Activate", typeof(bool))]
    public void Activate(bool active = true)
    {
      // Passing false deactivates only when the measure tool is the active tool, so another active
      // tool is left alone.
      if (active)
        Tools.Activate(MeasureTool);
      else if (Tools.ActiveTool == MeasureTool)
        Tools.Deactivate();
    }

    [CommandHandler("Measurement.RemoveAll")]
    public void ClearAll()
    {
      Measurements.Clear();
    }
  }
}
