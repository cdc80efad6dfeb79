namespace Tekla.BIM.Toolkit {
	/// <summary>
	/// Combines hash codes; a null object hashes to 0.
	/// </summary>
	public static class HashCode {
		public static int GetHashCode(object value) {
			return value == null ? 0 : value.GetHashCode();
		}

		public static int GetHashCode(params int[] hashCodes) {
			unchecked {
				var hash = 17;
				foreach (var hashCode in hashCodes) {
					hash = hash * 31 + hashCode;
				}
				return hash;
			}
		}
	}
}
