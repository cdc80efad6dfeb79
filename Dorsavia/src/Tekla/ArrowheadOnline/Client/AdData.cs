namespace Tekla.ArrowheadOnline.Client
{
	using System;
	using Dorsavia.Types;

	/// <summary>
	/// An advertisement: where its content is, its content type and where a click leads.
	/// </summary>
	[SerializableClass]
	public class AdData : IDukeSerializableObject
	{
		[SerializableField("adUri", 2048)]
		private Uri _adUri;

		[SerializableField("mimeType", 128)]
		private string _mimeType;

		[SerializableField("adLink", 2048)]
		private Uri _adLink;

		public Guid? Id { get; set; }

		public IDukeSerializableObject ParentObject { get; set; }

		public Uri AdUri
		{
			get { return _adUri; }
			set { _adUri = value; }
		}

		public string MimeType
		{
			get { return _mimeType; }
			set { _mimeType = value; }
		}

		public Uri AdLink
		{
			get { return _adLink; }
			set { _adLink = value; }
		}
	}
}
