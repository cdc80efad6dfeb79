namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  ///  Presentation of the color components without the use of an OpenGl color presentation.
  ///  The adjustments described in this structure define how the color values from an OpenGl color presentation can be adjusted.
  /// </summary>
  public struct ColorAdjustment 
  {
    /// <summary>
    /// Colors represented by this struct will pass through the shader and will end up unchanged on the screen
    /// </summary>
    public static ColorAdjustment PassThrough
    {
      get
      {
        // Scale 1 and offset 0 give New = clamp(Original, 0, 255), so every value from 0 to 255
        // comes out unchanged.
        return new ColorAdjustment(0, 255, 1, 0);
      }
    }

    /// <summary>
    /// Colors represented by this struct will always appear as the value given to the method, without any dependency on the incoming color
    /// </summary>
    /// <param name="value">expected value of color components</param>
    /// <returns></returns>
    public static ColorAdjustment FixedValue(float value)
    {
      // Scale 0 removes the incoming colour, so New = clamp(value, 0, 255). For example,
      // FixedValue(0.4f) always yields 0.4. A value outside 0..255 is clamped to that range.
      return new ColorAdjustment(0, 255, 0, value);
    }

    /// <summary>
    /// constructs the color adjustment
    /// resulting color will be calculated by this formula:
    /// New = clamp(Original * InputScale + InputOffset, MinValue, MaxValue)
    /// </summary>
    /// <param name="minValue">lower bound of the color range for that component</param>
    /// <param name="maxValue">upper bound of the color range for that component</param>
    /// <param name="inputScale">multiplier applied for components</param>
    /// <param name="inputOffset">additive term applied for components</param>
    public ColorAdjustment(float minValue, float maxValue, float inputScale, float inputOffset) : this()
    {
      // No check is made that minValue <= maxValue. The four values are passed to the interop type
      // unchanged.
      MinValue = minValue;
      MaxValue = maxValue;
      InputScale = inputScale;
      InputOffset = inputOffset;
    }

    /// <summary>
    /// lower bound of the color range for that component
    /// </summary>
    public float MinValue { get; private set; }

    /// <summary>
    /// upper bound of the color range for that component
    /// </summary>
    public float MaxValue { get; private set; }

    /// <summary>
    /// multiplier applied for components
    /// </summary>
    public float InputScale { get; private set; }

    /// <summary>
    /// additive term applied for components
    /// </summary>
    public float InputOffset { get; private set; }

    /// <summary>
    /// converts from GeometricModel type to Data type
    /// </summary>
    /// <returns></returns>
    internal Data.Interop.ColorAdjustment ToInteropType()
    {
      // The fields are copied in constructor order (min, max, scale, offset), so the interop
      // constructor must take them in that same order.
      return new Data.Interop.ColorAdjustment(MinValue, MaxValue, InputScale, InputOffset);
    }
  }
}
