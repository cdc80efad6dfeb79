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
        /// A new instance on each read, so consuming a start-up on it changes no other user's count.
        /// </summary>
        public static EvaluationStatus FreshInstallation => new EvaluationStatus
        {
            NumberOfStartUps = 0
        };

        /// <summary>
        /// A new instance with a count of 11, one past the allowed limit.
        /// </summary>
        public static EvaluationStatus ExpiredEvaluation => new EvaluationStatus
        {
            NumberOfStartUps = AllowedStartUps + 1
        };

        public void ConsumeStartUp()
        {
            ++NumberOfStartUps;
        }
    }
}
