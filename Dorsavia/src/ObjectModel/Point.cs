/*
 * A mutable latitude, longitude and height triple, with no range checks and no serialization
 * attributes.
 */
namespace Dorsavia.ObjectModel {
	public class Point {

		/// <summary>
		/// Leaves all three coordinates at 0.
		/// </summary>
		public Point() {
		}

		public Point(double latitude, double longitude, double height) {
			_latitude = latitude;
			_longitude = longitude;
			_height = height;
		}

		private double _latitude;
		private double _longitude;
		private double _height;

		/// <summary>
		/// Builds a new array on each call, in the order latitude, longitude, height; writing to
		/// that array leaves the point unchanged.
		/// </summary>
		public double[] GetCoordinates() {
			return new double[]{_latitude, _longitude, _height};
		}

		public double Latitude {
			get { return _latitude; }
			set { _latitude = value; }
		}

		public double Longitude {
			get { return _longitude; }
			set { _longitude = value; }
		}

		public double Height {
			get { return _height; }
			set { _height = value; }
		}

	}
}
