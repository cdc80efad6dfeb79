namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Class of objects in a clash check; values come from ClashCheckInputContainer.CreateClashCheckClassification.
    /// </summary>
    public enum ClashCheckClassification
    {
        Default = 0
    }
}
