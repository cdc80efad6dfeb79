/*
 * Gives each distinct Material a single interop material id in the geometric model. Add looks up
 * the material in a dictionary. On a miss it copies the colors, flags and shininess into an
 * interop material, asks the model to create it, and keeps the returned id for later calls.
 */
using System;
using System.Collections.Generic;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  using Data.Interop;

  internal class ReferenceObjectMaterials
  {
    private readonly GeometricModel geometricModel;
    /// <summary>
    /// Keyed by Material's own equality, so materials that compare equal share one id.
    /// </summary>
    private readonly Dictionary<Material, ReferenceObjectMaterialId> materialIds = new Dictionary<Material, ReferenceObjectMaterialId>();


    internal ReferenceObjectMaterials(GeometricModel geometricModel)
    {
      this.geometricModel = geometricModel;
    }


    internal ReferenceObjectMaterialId Add(Material material)
    {
      ReferenceObjectMaterialId id;

      if (!materialIds.TryGetValue(material, out id)) {
        var interopMaterial = new Data.Interop.Material {
          SurfaceColor            = material.SurfaceColor,
          EdgeLineColor           = material.EdgelineColor,
          FogEffectEnabled        = material.FogEffectEnabled,
          DynamicClippingEnabled  = material.DynamicClippingEnabled,
          LightingEnabled         = material.LightingEnabled,
          EdgeLineForceDraw       = material.EdgelineForceDrawEnabled,
          MaterialShininess       = ConvertMaterialShininess(material)
        };

        id = geometricModel.CreateReferenceObjectMaterial(interopMaterial);
        // The id is stored only after conversion and creation succeed, so a throw leaves no entry
        // behind.
        materialIds[material] = id;
      }

      return id;
    }


    private static Data.Interop.MaterialShininess ConvertMaterialShininess(Material material)
    {
      switch (material.Shininess) {
        case MaterialShininess.None:
          return Data.Interop.MaterialShininess.None;

        case MaterialShininess.Low:
          return Data.Interop.MaterialShininess.Low;

        case MaterialShininess.Medium:
          return Data.Interop.MaterialShininess.Medium;

        case MaterialShininess.High:
          return Data.Interop.MaterialShininess.High;

        default:
          // Any value outside the four named levels, such as a cast integer, stops the conversion
          // here.
          throw new ArgumentOutOfRangeException("material");
      }
    }
  }
}
