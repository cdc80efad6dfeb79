namespace Tekla.Reviewer.Services.ProjectPackaging
{
    /// <summary>
    /// Existing project action enumeration
    /// </summary>
    public enum ExistingProjectAction
    {
        /// <summary>Throws exception when project exists</summary>
        ThrowException,

        /// <summary>Overrides the project </summary>
        Override,

        /// <summary>Creates a new named project</summary>
        Duplicate,

        /// <summary>Combines data to existing project</summary>
        Combine
    }
}
