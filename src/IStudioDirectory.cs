using System.IO;

/// <summary>
/// Lists a folder's files and subfolders; IOWarehouse holds the one in use.
/// </summary>
public interface IStudioDirectory
{
    FileInfo[] GetFiles(string path);
    DirectoryInfo[] GetDirectories(string path);
}
