/*
 * Mail recipient holding an address, a display name and a type, which default to empty strings and
 * To. It converts itself into the MapiRecipDesc struct used for MAPI interop.
 */
namespace Tekla.Mail
{
	public class Recipient
	{
		#region Methods

		public Recipient()
		{
			this.Address = string.Empty;
			this.DisplayName = string.Empty;
			this.RecipientType = RecipientType.To;
		}

		internal MapiMailMessage.MAPIHelperInterop.MapiRecipDesc AsInteropFormatted()
		{
			var recip = new
			MapiMailMessage.MAPIHelperInterop.MapiRecipDesc()
			{
				// The enum's numeric value is passed as the recipient class, and null strings
				// become empty.
				RecipientClass = (int)this.RecipientType,
				Address = this.Address ?? string.Empty,
				Name = this.DisplayName ?? string.Empty
			};

			return recip;
		}

		#endregion Methods

		#region Properties

		public string Address
		{ get; set; }

		public string DisplayName
		{ get; set; }

		public RecipientType RecipientType
		{ get; set; }

		#endregion Properties
	}
}
