using System;

namespace Tekla.Network.Services
{
    [Serializable]
    public sealed class EvaluationStatus
    {
        /// <summary>
        /// Start-ups 1 to 10 are allowed. Any count above 10 means the evaluation has expired.
        /// </summary>
        public const int AllowedStartUps = 10;

        public int NumberOfStartUps { get; set; }

        /// <summary>
        /// Shared instance. Calling ConsumeStartUp on it changes the shared state for every later
        /// user of it.
        /// </summary>
        public static readonly EvaluationStatus FreshInstallation = new EvaluationStatus
        {
            NumberOfStartUps = 0
        };

        /// <summary>
        /// Shared instance with a count of 11, one past the allowed limit.
        /// </summary>
        public static readonly EvaluationStatus ExpiredEvaluation = new EvaluationStatus
        {
            NumberOfStartUps = AllowedStartUps + 1
        };

        public void ConsumeStartUp()
        {
            ++NumberOfStartUps;
        }
    }
}
