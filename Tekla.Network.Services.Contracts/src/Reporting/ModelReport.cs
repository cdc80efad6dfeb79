namespace Tekla.Network.Services.Reporting
{
    /// <summary>
    /// Contains the contents of a model usage report.
    /// </summary>
    public class ModelReport
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelReport"/> class.
        /// </summary>
        /// <param name="numberOfObjects">The number of objects.</param>
        /// <param name="isSpecial">Is it a special model</param>
        /// <param name="projectId">The containing project id.</param>
        public ModelReport(int numberOfObjects, bool isSpecial, string projectId)
        {
            // ModelId, ModelAuthor, AuthoredWith and ModelType stay null with this constructor. No
            // argument is validated.
            NumberOfObjects = numberOfObjects;
            IsSpecial = isSpecial;
            ProjectId = projectId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelReport"/> class.
        /// </summary>
        /// <param name="numberOfObjects">The number of objects.</param>
        /// <param name="isSpecial">Is it a special model</param>
        /// <param name="projectId">The containing project id.</param>
        /// <param name="modelId">The id of the model.</param>
        public ModelReport(int numberOfObjects, bool isSpecial, string projectId, string modelId)
        {
            // ModelAuthor, AuthoredWith and ModelType stay null with this constructor.
            NumberOfObjects = numberOfObjects;
            IsSpecial = isSpecial;
            ProjectId = projectId;
            ModelId = modelId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelReport"/> class.
        /// </summary>
        /// <param name="numberOfObjects">The number of objects.</param>
        /// <param name="isSpecial">Is it a special model</param>
        /// <param name="projectId">The containing project id.</param>
        /// <param name="modelId">The id of the model.</param>
        /// <param name="author">The author of the model.</param>
        /// <param name="authoredWith">The authoring tool used.</param>
        /// <param name="modelType">The model type.</param>
        public ModelReport(int numberOfObjects, bool isSpecial, string projectId, string modelId, string author, string authoredWith, string modelType)
        {
            // Every value is stored as given. Nulls and negative counts are not rejected.
            NumberOfObjects = numberOfObjects;
            IsSpecial = isSpecial;
            ProjectId = projectId;
            ModelId = modelId;
            ModelAuthor = author;
            AuthoredWith = authoredWith;
            ModelType = modelType;
        }

        /// <summary>
        /// Gets the number of objects.
        /// </summary>
        public int NumberOfObjects { get; private set; }

        /// <summary>
        /// Gets whether the model is special or not.
        /// </summary>
        /// <remarks>
        /// A special model is a model, that can contain other models and whose project ID references are aligned
        /// with the contained model's project IDs. E.g. an IFC or .tbp file that has same ID as the project.
        /// Combining a multifile model after changing the id of the model itself, combining it and reverting it can cause 
        /// incorrect counts when a model is considered as special.
        /// </remarks>
        public bool IsSpecial { get; private set; }

        /// <summary>
        /// Gets the id of the project the model is currently in.
        /// </summary>
        public string ProjectId { get; private set; }

        /// <summary>
        /// Gets the id of the model.
        /// </summary>
        public string ModelId { get; private set; }

        /// <summary>
        /// Gets the type of the model.
        /// </summary>
        public string ModelType { get; private set; }

        /// <summary>
        /// Gets the author of the model.
        /// </summary>
        public string ModelAuthor { get; private set; }

        /// <summary>
        /// Gets the authoring tool where the model was initialized with.
        /// </summary>
        public string AuthoredWith { get; private set; }
    }
}
