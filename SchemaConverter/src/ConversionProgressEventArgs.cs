/*
 * Carries one conversion progress report: the percentage is held by the base
 * ProgressChangedEventArgs, with an added message and severity type.
 */
using System.ComponentModel;

namespace Tekla.Reviewer.SchemaConverter
{
    public class ConversionProgressEventArgs : ProgressChangedEventArgs
    {
        /// <summary>
        /// The base user state is always null, and the message type is Information when the caller
        /// omits it.
        /// </summary>
        public ConversionProgressEventArgs(int progressPercentage, string message, ConversionProgressMessageType messageType = ConversionProgressMessageType.Information)
            : base(progressPercentage, null)
        {
            Message = message;
            MessageType = messageType;
        }

        /// <summary>
        /// Percentage-only reports get an empty message and the Information type.
        /// </summary>
        public ConversionProgressEventArgs(int progressPercentage)
            : this(progressPercentage, string.Empty, ConversionProgressMessageType.Information)
        {
        }

        public string Message { get; private set; }

        public ConversionProgressMessageType MessageType { get; private set; }
    }
}
