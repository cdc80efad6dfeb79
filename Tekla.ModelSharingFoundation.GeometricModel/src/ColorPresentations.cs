/*
 * Builds ready-made per-state color settings for reference objects, each giving the surface, edge
 * line and rebar presentations. Every entry is made from three kinds of presentation: the original
 * colors, a fixed replacement color, or an adjustment of the original color and alpha. An
 * adjustment computes clamp(original * InputScale + InputOffset, MinValue, MaxValue). PassThrough
 * is (0, 255, 1, 0), so a value in 0..255 stays as it was. FixedValue(v) is (0, 255, 0, v), which
 * yields v whatever the input is. The two property getters build their tables with the same code,
 * and each table has 14 entries.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// contains some commonly used color representations for model objects
  /// </summary>
  public static class ColorPresentations
  {
    /// <summary>
    /// gives commonly used bimsight like color presentations for model objects for each of the applicable states
    /// </summary>
    public static Dictionary<ReferenceObjectState, ColorPresentationSettings> ColorPresentationBimSight
    {
      // Each access builds a new dictionary with new presentation objects, so a caller may change
      // or add entries without affecting other callers. The cost is a full rebuild every time the
      // property is read. Because the collection initializer calls Add, a repeated state key would
      // throw ArgumentException at the moment the property is read, not when the type loads.
      get
      {
        // The adjustments here change only the alpha channel, except for Hidden edges. For
        // example, FixedValue(0.4f) gives alpha clamp(a * 0 + 0.4, 0, 255) = 0.4 for any incoming
        // a. The Ghost and Hidden adjustment (0, 1, 0, 0) gives clamp(0, 0, 1) = 0. The Ghost edge
        // adjustment (0.02, 1, 0.05, 0) maps alpha 1 to 0.05, and maps alpha 0 to 0.02 because the
        // clamp raises it. Color.FromArgb(0, 0, 0, 0) used for wireframe rebars is black with
        // alpha 0.
        return new Dictionary<ReferenceObjectState, ColorPresentationSettings>
        {
          {
            ReferenceObjectState.Default, new ColorPresentationSettings(
              new ColorPresentationOriginal(),
              new ColorPresentationOriginal(),
              new ColorPresentationOriginal())
          },
          {
            ReferenceObjectState.Highlighted, new ColorPresentationSettings(
              new ColorPresentationOriginal(),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationFixed(Color.Yellow))
          },
          {
            ReferenceObjectState.Selected, new ColorPresentationSettings(
              new ColorPresentationOriginal(),
              new ColorPresentationFixed(Color.Magenta),
              new ColorPresentationFixed(Color.Magenta))
          },
          {
            ReferenceObjectState.HighlightedSelected, new ColorPresentationSettings(
              new ColorPresentationOriginal(),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))
          },
          {
            ReferenceObjectState.Transparent, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))
          },
          {
             ReferenceObjectState.TransparentHighlighted, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))

          },
          {
            ReferenceObjectState.TransparentSelected, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.7f)),
              new ColorPresentationFixed(Color.Magenta),
              new ColorPresentationOriginal())
          },
          {
            ReferenceObjectState.TransparentHighlightedSelected, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.7f)),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))
          },
          {
            ReferenceObjectState.Wireframe, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.02f)),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.05f)),
              new ColorPresentationFixed(Color.FromArgb(0, 0, 0, 0)))
          },
          {
            ReferenceObjectState.WireframeHighlighted, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.02f)),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationFixed(Color.FromArgb(0, 0, 0, 0)))
          },
          {
            ReferenceObjectState.WireframeSelected, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.7f)),
              new ColorPresentationOriginal(),
              new ColorPresentationOriginal())
          },
          {
            ReferenceObjectState.WireframeHighlightedSelected, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.7f)),
              new ColorPresentationOriginal(),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))
          },
          {
            ReferenceObjectState.Ghost, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough,
                new ColorAdjustment(0,1,0,0)),
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough,
                new ColorAdjustment(0.02f,1,0.05f,0)),
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough,new ColorAdjustment(0,1,0,0)))
          },
          {
            ReferenceObjectState.Hidden, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough,
                new ColorAdjustment(0,1,0,0)),
              new ColorPresentationByAdjustment(
                new ColorAdjustment(0,1,0,0),
                new ColorAdjustment(0,1,0,0)),
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough, new ColorAdjustment(0,1,0,0)))
          }
        };
      }
    }

    /// <summary>
    /// gives commonly used bimsight like color presentations for model objects for each of the applicable states
    /// edges of objects are rendered in black
    /// </summary>
    public static Dictionary<ReferenceObjectState, ColorPresentationSettings> ColorPresentationBimSightBlackEdges
    {
      // Like the other table, a fresh dictionary is built on every read, so entries can be edited
      // per caller. A duplicate key in the initializer would throw when the property is read.
      get
      {
        // This table matches the first one entry by entry except for Default, where edge lines get
        // the fixed color Black in place of their original colors. A change to one table's shared
        // entries, such as a transparency value, usually needs the same edit in the other to keep
        // the two consistent.
        return new Dictionary<ReferenceObjectState, ColorPresentationSettings>
        {
          {
            ReferenceObjectState.Default, new ColorPresentationSettings(
              new ColorPresentationOriginal(),
              new ColorPresentationFixed(Color.Black),
              new ColorPresentationOriginal())
          },
          {
            ReferenceObjectState.Highlighted, new ColorPresentationSettings(
              new ColorPresentationOriginal(),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationFixed(Color.Yellow))
          },
          {
            ReferenceObjectState.Selected, new ColorPresentationSettings(
              new ColorPresentationOriginal(),
              new ColorPresentationFixed(Color.Magenta),
              new ColorPresentationFixed(Color.Magenta))
          },
          {
            ReferenceObjectState.HighlightedSelected, new ColorPresentationSettings(
              new ColorPresentationOriginal(),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))
          },
          {
            ReferenceObjectState.Transparent, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))
          },
          {
             ReferenceObjectState.TransparentHighlighted, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))

          },
          {
            ReferenceObjectState.TransparentSelected, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.7f)),
              new ColorPresentationFixed(Color.Magenta),
              new ColorPresentationOriginal())
          },
          {
            ReferenceObjectState.TransparentHighlightedSelected, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.7f)),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))
          },
          {
            ReferenceObjectState.Wireframe, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.02f)),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.05f)),
              new ColorPresentationFixed(Color.FromArgb(0, 0, 0, 0)))
          },
          {
            ReferenceObjectState.WireframeHighlighted, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.02f)),
              new ColorPresentationFixed(Color.Yellow),
              new ColorPresentationFixed(Color.FromArgb(0, 0, 0, 0)))
          },
          {
            ReferenceObjectState.WireframeSelected, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.7f)),
              new ColorPresentationOriginal(),
              new ColorPresentationOriginal())
          },
          {
            ReferenceObjectState.WireframeHighlightedSelected, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.7f)),
              new ColorPresentationOriginal(),
              new ColorPresentationByAdjustment(ColorAdjustment.PassThrough, ColorAdjustment.FixedValue(0.4f)))
          },
          {
            ReferenceObjectState.Ghost, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough,
                new ColorAdjustment(0,1,0,0)),
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough,
                new ColorAdjustment(0.02f, 1, 0.05f, 0)),
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough, new ColorAdjustment(0,1,0,0)))
          },
          {
            ReferenceObjectState.Hidden, new ColorPresentationSettings(
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough,
                new ColorAdjustment(0,1,0,0)),
              new ColorPresentationByAdjustment(
                new ColorAdjustment(0,1,0,0),
                new ColorAdjustment(0,1,0,0)),
              new ColorPresentationByAdjustment(
                ColorAdjustment.PassThrough, new ColorAdjustment(0,1,0,0)))
          }
        };
      }
    }
  }
}
