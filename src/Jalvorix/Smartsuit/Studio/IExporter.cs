namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// One export of one actor: Clone declares the skeleton, AddKeysTPose and AddKeys add a key per
    /// frame (time in milliseconds), Export writes the file and Dispose releases the exporter.
    /// </summary>
    public interface IExporter
    {
        void AddKeys(float time);
        void AddKeysTPose(float time);
        void Clone();
        void Export(string fullExportName);
        void Dispose();
    }
}
