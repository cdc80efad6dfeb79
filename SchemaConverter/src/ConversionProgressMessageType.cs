namespace Tekla.Reviewer.SchemaConverter
{
    /// <summary>
    /// Severity of a conversion progress message.
    /// </summary>
    public enum ConversionProgressMessageType
    {
        Information,
        Warning,
        Error
    }
}
