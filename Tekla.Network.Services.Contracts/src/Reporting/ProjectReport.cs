namespace Tekla.Network.Services.Reporting
{
    /// <summary>
    /// Contains the contents of the project usage report.
    /// </summary>
    public class ProjectReport
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectReport"/> class.
        /// </summary>
        /// <param name="numberOfModels">The number of models.</param>
        /// <param name="projectId">The project id.</param>
        public ProjectReport(int numberOfModels, string projectId)
        {
            // Stored as given. A negative count or a null project id is not rejected.
            NumberOfModels = numberOfModels;
            ProjectId = projectId;
        }

        /// <summary>
        /// Gets the number of models.
        /// </summary>
        public int NumberOfModels { get; private set; }

        /// <summary>
        /// Gets the project id.
        /// </summary>
        public string ProjectId { get; private set; }
    }
}
