namespace Tekla.Reviewer
{
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// The markers of notes on the objects they are linked to.
    /// </summary>
    public interface INoteIndicators : IPrimitiveIndicators<Note>
    {
    }
}
