namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Data object for calcalated geometry values of a model.
    /// They are read only and provided on construction.
    /// </summary>
    public class CalculatedGeometryValues
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalculatedGeometryValues"/> class.
        /// </summary>
        /// <param name="volume">The volume.</param>
        /// <param name="area">The area.</param>
        /// <param name="centerOfGravity">The center of gravity.</param>
        /// <param name="isSolid">Flag indicating whether the calculated values describe a solid object.</param>
        public CalculatedGeometryValues(VolumeMeasure volume, AreaMeasure area, PositionVector centerOfGravity, bool isSolid)
        {
            // The values are taken as given and are not checked against each other or against
            // isSolid. The setters are private, so nothing changes after construction.
            Volume = volume;
            Area = area;
            CenterOfGravity = centerOfGravity;
            // Only a flag is stored here; nothing in this class relates it to the volume or the
            // center of gravity.
            IsSolid = isSolid;
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>
        /// The volume.
        /// </value>
        public VolumeMeasure Volume { get; private set; }

        /// <summary>
        /// Gets or sets the area.
        /// </summary>
        /// <value>
        /// The area.
        /// </value>
        public AreaMeasure Area { get; private set; }

        /// <summary>
        /// Gets or sets the center of gravity.
        /// </summary>
        /// <value>
        /// The center of gravity.
        /// </value>
        public PositionVector CenterOfGravity { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is solid.
        /// </summary>
        /// <value>
        /// True if this instance is solid, otherwise false.
        /// </value>
        public bool IsSolid { get; private set; }
    }
}
