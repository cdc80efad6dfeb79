namespace Tekla.Reviewer.UserInterface.Converters {
    using System;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    using Tekla.Common.Geometry;
    using Tekla.Reviewer.Primitives;

    [Export(typeof(ConvertModelFileAndUnitToRotationString))]
    class ConvertModelFileAndUnitToRotationString : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Extra values beyond the first two are ignored; fewer than two, a non-ModelFile first
            // value or any unit other than "Degree" give an empty string.
            if (values != null && values.Count() >= 2) {
                ModelFile modelFile = values[0] as ModelFile;
                string unit = values[1] as string;
                if (modelFile != null && unit == "Degree") {
                    Vector3 rx = modelFile.AxisX;
                    // Axes are normalised first so a scaled model axis does not distort the matrix
                    // used for the angle.
                    UnitVector3 x = rx.GetNormalized();
                    Vector3 ry = modelFile.AxisY;
                    UnitVector3 y = ry.GetNormalized();
                    UnitVector3 z = modelFile.AxisZ.GetNormalized();
                    Vector4 vector = ToAxisAngle(new Matrix3(x, y, z));
                    // The sign of the axis Z component sets the sign of the angle, so a turn about
                    // -Z reads as negative, for example W = pi/2 with Z = -1 gives "-90.00".
                    var d = (vector.W * (vector.Z < 0 ? -1 : 1) / Math.PI * 180d).ToString("0.00", CultureInfo.InvariantCulture);
                    return d;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Converts a rotation matrix into axis-angle form; the angle is stored in W.
        /// </summary>
        private Vector4 ToAxisAngle(Matrix3 m) {

            // singularity found
            double TOLERANCE = 0.01;
            // first check for singularities first, top 0,1, middle 1,2, bottom 0,2
            if ((Math.Abs(m[0, 1] - m[1, 0]) < TOLERANCE) && (Math.Abs(m[0, 2] - m[2, 0]) < TOLERANCE) && (Math.Abs(m[1, 2] - m[2, 1]) < TOLERANCE)) {
                // singularity found
                // first check for identity matrix which must have +1 for all terms
                //  in leading diagonaland zero in other terms
                if ((Math.Abs(m[0, 1] + m[1, 0]) < 0.1) && (Math.Abs(m[0, 2] + m[2, 0]) < 0.1) && (Math.Abs(m[1, 2] + m[2, 1]) < 0.1) && (Math.Abs(m[0, 0] + m[1, 1] + m[2, 2] - 3) < 0.1)) {
                    // this singularity is identity matrix so angle = 0
                    // zero angle, arbitrary axis
                    return new Vector4(1, 0, 0, 0);
                }
                // otherwise this singularity is angle = 180
                double angle = Math.PI;
                // For a half-turn the diagonal gives the squared axis components, for example
                // m[0,0] = 1 gives xx = 1 and axis X.
                double xx = (m[0, 0] + 1) / 2;
                double yy = (m[1, 1] + 1) / 2;
                double zz = (m[2, 2] + 1) / 2;
                double xy = (m[0, 1] + m[1, 0]) / 4;
                double xz = (m[0, 2] + m[2, 0]) / 4;
                double yz = (m[1, 2] + m[2, 1]) / 4;
                double x, y, z;
                // The largest diagonal term is used as the divisor, which keeps the division away
                // from zero.
                if ((xx > yy) && (xx > zz)) { // m[0][0] is the largest diagonal term
                    // Below the tolerance the axis is chosen by fixed values of about 1/sqrt(2),
                    // because dividing by a near-zero component is not reliable.
                    if (xx < TOLERANCE) {
                        x = 0;
                        y = 0.7071;
                        z = 0.7071;
                    } else {
                        x = Math.Sqrt(xx);
                        y = xy / x;
                        z = xz / x;
                    }
                } else if (yy > zz) { // m[1][1] is the largest diagonal term
                    if (yy < TOLERANCE) {
                        x = 0.7071;
                        y = 0;
                        z = 0.7071;
                    } else {
                        y = Math.Sqrt(yy);
                        x = xy / y;
                        z = yz / y;
                    }
                } else { // m[2][2] is the largest diagonal term so base result on that
                    if (zz < TOLERANCE) {
                        x = 0.7071;
                        y = 0.7071;
                        z = 0;
                    } else {
                        z = Math.Sqrt(zz);
                        x = xz / z;
                        y = yz / z;
                    }
                }
                return new Vector4(x, y, z, angle); // return 180 deg rotation
            }
            // as we have reached here there are no singularities so we can handle normally
            double s = Math.Sqrt((m[2, 1] - m[1, 2]) * (m[2, 1] - m[1, 2]) + (m[0, 2] - m[2, 0]) * (m[0, 2] - m[2, 0]) + (m[1, 0] - m[0, 1]) * (m[1, 0] - m[0, 1]));  // used to normalise
            // A near-zero norm is replaced by 1 so the divisions below cannot divide by zero.
            if (Math.Abs(s) < 0.001) s = 1;
            // prevent divide by zero, should not happen if matrix is orthogonal and should be
            // caught by singularity test above, but I have left it in just in case
            double angle2 = Math.Acos((m[0, 0] + m[1, 1] + m[2, 2] - 1) / 2);
            // The axis comes from the skew-symmetric part of the matrix, scaled to unit length by
            // s.
            double x2 = (m[2, 1] - m[1, 2]) / s;
            double y2 = (m[0, 2] - m[2, 0]) / s;
            double z2 = (m[1, 0] - m[0, 1]) / s;
            return new Vector4(x2, y2, z2, angle2);
        }

        /// <summary>
        /// One-way only; a typed rotation cannot be turned back into a model file.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
