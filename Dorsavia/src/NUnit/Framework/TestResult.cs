namespace NUnit.Framework
{
    /// <summary>
    /// The possible states of a test result.
    /// </summary>
    public enum TestState
    {
        /// <summary>
        /// The test was inconclusive.
        /// </summary>
        Inconclusive = 0,

        /// <summary>
        /// The test could not be run.
        /// </summary>
        NotRunnable = 1,

        /// <summary>
        /// The test was skipped.
        /// </summary>
        Skipped = 2,

        /// <summary>
        /// The test was ignored.
        /// </summary>
        Ignored = 3,

        /// <summary>
        /// The test succeeded.
        /// </summary>
        Success = 4,

        /// <summary>
        /// The test failed.
        /// </summary>
        Failure = 5,

        /// <summary>
        /// The test caused an error.
        /// </summary>
        Error = 6,

        /// <summary>
        /// The test was cancelled.
        /// </summary>
        Cancelled = 7
    }

    /// <summary>
    /// The overall status of a test.
    /// </summary>
    public enum TestStatus
    {
        /// <summary>
        /// The test was inconclusive.
        /// </summary>
        Inconclusive = 0,

        /// <summary>
        /// The test was skipped.
        /// </summary>
        Skipped = 1,

        /// <summary>
        /// The test passed.
        /// </summary>
        Passed = 2,

        /// <summary>
        /// The test failed.
        /// </summary>
        Failed = 3
    }
}
