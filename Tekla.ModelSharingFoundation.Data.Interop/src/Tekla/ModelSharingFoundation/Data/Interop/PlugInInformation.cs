namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Information about an import plug-in, as the native manager lists it.
    /// </summary>
    public class PlugInInformation
    {
        public PlugInInformation(string name, string version, string fileName)
        {
            Name = name;
            Version = version;
            FileName = fileName;
        }

        public string Name { get; private set; }

        public string Version { get; private set; }

        public string FileName { get; private set; }
    }
}
