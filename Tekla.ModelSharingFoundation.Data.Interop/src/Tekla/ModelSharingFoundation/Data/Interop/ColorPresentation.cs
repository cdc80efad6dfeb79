using System.Drawing;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Maps an input colour component: clamp(input * InputScale + InputOffset, MinValue, MaxValue).
    /// </summary>
    public struct ColorAdjustment
    {
        public ColorAdjustment(float minValue, float maxValue, float inputScale, float inputOffset) : this()
        {
            MinValue = minValue;
            MaxValue = maxValue;
            InputScale = inputScale;
            InputOffset = inputOffset;
        }

        public float MinValue { get; private set; }
        public float MaxValue { get; private set; }
        public float InputScale { get; private set; }
        public float InputOffset { get; private set; }
    }

    /// <summary>
    /// How one colour of an object in a given state is presented.
    /// </summary>
    public abstract class ColorPresentationCustomization
    {
        /// <summary>
        /// Hands this presentation to the native model for one colour part (0 surface, 1 edge line,
        /// 2 rebar) of objects in the given state.
        /// </summary>
        internal abstract unsafe void Apply(ZKitModel* model, ForeignObjectState_e state, int part);
    }

    public class ColorPresentationByAdjustment : ColorPresentationCustomization
    {
        public ColorPresentationByAdjustment(ColorAdjustment colorComponents, ColorAdjustment alphaComponent)
        {
            ColorComponents = colorComponents;
            AlphaComponent = alphaComponent;
        }

        public ColorAdjustment ColorComponents { get; private set; }
        public ColorAdjustment AlphaComponent { get; private set; }

        internal override unsafe void Apply(ZKitModel* model, ForeignObjectState_e state, int part)
        {
            ColorAdjustment c = ColorComponents, a = AlphaComponent;
            float* adjustments = stackalloc float[8] { c.MinValue, c.MaxValue, c.InputScale, c.InputOffset, a.MinValue, a.MaxValue, a.InputScale, a.InputOffset };
            ZKit.SetStatePresentation(model, state, part, null, adjustments);
        }
    }

    public class ColorPresentationFixed : ColorPresentationCustomization
    {
        public ColorPresentationFixed(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }

        internal override unsafe void Apply(ZKitModel* model, ForeignObjectState_e state, int part)
        {
            dz_color_t color = Module1.ToNativeColor(Color);
            ZKit.SetStatePresentation(model, state, part, &color, null);
        }
    }

    /// <summary>
    /// The presentation of the surface, edge line and rebar colours of objects in one state.
    /// </summary>
    public class ColorPresentationSettings
    {
        public ColorPresentationSettings(ColorPresentationCustomization surfaceColor, ColorPresentationCustomization edgeLineColor, ColorPresentationCustomization rebarColor)
        {
            SurfaceColor = surfaceColor;
            EdgeLineColor = edgeLineColor;
            RebarColor = rebarColor;
        }

        public ColorPresentationCustomization SurfaceColor { get; private set; }
        public ColorPresentationCustomization EdgeLineColor { get; private set; }
        public ColorPresentationCustomization RebarColor { get; private set; }
    }

}
