namespace Tekla.Reviewer.Primitives
{
	using System.Drawing;
	using System.Drawing.Imaging;

	/// <summary>
	/// Represent a image file information.
	/// </summary>
	public sealed class ImageFile : ReferencePrimitive
	{
		/// <summary>
		/// Library name of this primitive.
		/// </summary>
		public static readonly string LibraryName = "images";

		/// <summary>
		/// Default Image file extension.
		/// </summary>
		public static readonly string ImageExtension = ".png";

		/// <summary>
		/// Default image format.
		/// </summary>
		public static readonly ImageFormat ImageFormat = ImageFormat.Png;


		/// <summary>
		/// Constructs a new instance of a ImageFile.
		/// </summary>
		public ImageFile()
			: base(Primitive.CreateIdentifier(LibraryName) + ImageExtension)
		{
		}


		/// <summary>
		/// Constructs a new instance of a ImageFile.
		/// </summary>
		/// <param name="location">Location of the file.</param>
		public ImageFile(string location)
			: base(Primitive.FormatIdentifier(LibraryName, ReferencePrimitive.ParseNameFromLocation(location)), location)
		{
		}


		/// <inheritdoc />
		public override object Clone()
		{
			var returns = base.Clone() as ImageFile;

			returns.Image = Image != null ? Image.Clone() as Bitmap : null;

			return returns;
		}


		Bitmap image;
		public Bitmap Image
		{
			get
			{
				return image;
			}
			set
			{
				image = value;

				RaisePropertyChanged("Image");
			}
		}
	}
}
