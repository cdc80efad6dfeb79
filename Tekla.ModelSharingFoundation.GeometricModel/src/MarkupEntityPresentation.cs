namespace Tekla.ModelSharingFoundation.GeometricModel
{
    using System.Drawing;

    /// <summary>
    /// Markup entity presentation.
    /// </summary>
    public struct MarkupEntityPresentation
    {
        /// <summary>
        /// Constructs an immutable object.
        /// </summary>
        /// <param name="locationBitmap">The bitmap to display to mark the target position of the markup entity.</param>
        /// <param name="segment3Material">The markup entity material of the segments3.</param>
        /// <param name="segment2Material">The markup entity material of the segments2.</param>
        /// <param name="textMaterial">The markup entity material of the texts.</param>
        public MarkupEntityPresentation(Image locationBitmap, MarkupEntityMaterial segment3Material, MarkupEntityMaterial segment2Material, MarkupEntityTextMaterial textMaterial)
            : this()
        {
            // Struct properties with private setters mean a presentation cannot change after
            // construction; assigning a new value replaces the whole copy.
            LocationBitmap = locationBitmap;
            // Segment3 and Segment2 take separate materials, so a state can draw 3D lines and
            // plane-bound 2D lines in different colours or widths.
            Segment3Material = segment3Material;
            Segment2Material = segment2Material;
            // The text material carries its own colours and font, apart from the line materials,
            // so text can differ from the lines of the same state.
            TextMaterial = textMaterial;
        }

        /// <summary>
        /// Gets the bitmap to display to mark the target position of the markup entity.
        /// </summary>
        public Image LocationBitmap { get; private set; }

        /// <summary>
        /// Gets the markup entity material to apply to the segments3.
        /// </summary>
        public MarkupEntityMaterial Segment3Material { get; private set; }

        /// <summary>
        /// Gets the markup entity material to apply to the segments2.
        /// </summary>
        public MarkupEntityMaterial Segment2Material { get; private set; }

        /// <summary>
        /// Gets the markup entity material to apply to the texts.
        /// </summary>
        public MarkupEntityTextMaterial TextMaterial { get; private set; }
    }

    /// <summary>
    /// Markup entity material.
    /// </summary>
    public struct MarkupEntityMaterial
    {
        /// <summary>
        /// Constructs an immutable object.
        /// </summary>
        /// <param name="color">The markup color.</param>
        /// <param name="lineWidth">The line width.</param>
        public MarkupEntityMaterial(Color color, MarkupEntityLineWidth lineWidth)
            : this()
        {
            // Nothing checks the colour or width here; any LineWidth value is accepted and later
            // mapped when handed to the redline library.
            MarkupColor = color;
            LineWidth = lineWidth;
        }

        /// <summary>
        /// Gets the normal markup entity segments3 material, which consists on a red color with a line width of 1 pixel.
        /// </summary>
        public static MarkupEntityMaterial DefaultNormal
        {
            get
            {
                // Each getter builds a new value on every read, so callers never share or alter a
                // common default instance.
                return new MarkupEntityMaterial(Color.Red, MarkupEntityLineWidth.LineWidth1);
            }
        }

        /// <summary>
        /// Gets the highlighted markup entity segments3 material, which consists on a green color with a line width of 2 pixels.
        /// </summary>
        public static MarkupEntityMaterial DefaultHighlighted
        {
            get
            {
                // Highlighted sits between normal and selected: width 2 against 1 and 4, so the
                // three states stay distinguishable by thickness alone.
                return new MarkupEntityMaterial(Color.Green, MarkupEntityLineWidth.LineWidth2);
            }
        }

        /// <summary>
        /// Gets the selected markup entity segments3 material, which consists on a blue color with a line width of 4 pixels.
        /// </summary>
        public static MarkupEntityMaterial DefaultSelected
        {
            get
            {
                // Selected uses the widest default line, 4 pixels, to stand out over highlighted
                // (2) and normal (1).
                return new MarkupEntityMaterial(Color.Blue, MarkupEntityLineWidth.LineWidth4);
            }
        }

        /// <summary>
        /// Gets the markup entity markup color.
        /// </summary>
        public Color MarkupColor { get; private set; }

        /// <summary>
        /// Gets the markup entity line width.
        /// </summary>
        public MarkupEntityLineWidth LineWidth { get; private set; }
    }

    /// <summary>
    /// Markup entity text material.
    /// </summary>
    public struct MarkupEntityTextMaterial
    {
        /// <summary>
        /// Constructs an immutable structure.
        /// </summary>
        /// <param name="textColor">The text color.</param>
        /// <param name="backgroundColor">The text background color.</param>
        /// <param name="fontPixelSize">The text font pixel size.</param>
        /// <param name="fontName">The text font name.</param>
        public MarkupEntityTextMaterial(Color textColor, Color backgroundColor, int fontPixelSize, string fontName)
            : this()
        {
            // The font pixel size is stored as given; zero or negative values are not rejected
            // here.
            TextColor = textColor;
            BackgroundColor = backgroundColor;
            FontPixelSize = fontPixelSize;
            // A null font name is kept as is; whatever the renderer does with it decides the
            // outcome.
            FontName = fontName;
        }

        /// <summary>
        /// Gets the normal markup entity text material, which consists on a red text color with a white background color, and a Times New Roman normal font of 10 pixels size.
        /// </summary>
        public static MarkupEntityTextMaterial DefaultNormal
        {
            get
            {
                // Default text sizes grow by 2 pixels per state, 10 then 12 then 14, matching the
                // rising line widths of the line materials.
                return new MarkupEntityTextMaterial(Color.Red, Color.White, 10, "Times New Roman");
            }
        }

        /// <summary>
        /// Gets the highlighted markup entity text material, which consists on a green text color with a white background color, and a Times New Roman normal font of 12 pixels size.
        /// </summary>
        public static MarkupEntityTextMaterial DefaultHighlighted
        {
            get
            {
                return new MarkupEntityTextMaterial(Color.Green, Color.White, 12, "Times New Roman");
            }
        }

        /// <summary>
        /// Gets the selected markup entity text material, which consists on a blue text color with a white background color, and a Times New Roman normal font of 14 pixels size.
        /// </summary>
        public static MarkupEntityTextMaterial DefaultSelected
        {
            get
            {
                return new MarkupEntityTextMaterial(Color.Blue, Color.White, 14, "Times New Roman");
            }
        }

        /// <summary>
        /// Gets the text color.
        /// </summary>
        public Color TextColor { get; private set; }

        /// <summary>
        /// Gets the text background color.
        /// </summary>
        public Color BackgroundColor { get; private set; }

        /// <summary>
        /// Gets the text font pixel size.
        /// </summary>
        public int FontPixelSize { get; private set; }

        /// <summary>
        /// Gets the text font name.
        /// </summary>
        public string FontName { get; private set; }
    }
}
