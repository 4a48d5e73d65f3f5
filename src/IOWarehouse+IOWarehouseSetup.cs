/*
 * Holds shared objects in one lazily created IOWarehouse whose generic Get, Set and Clear calls
 * pass straight to a WarehouseDictionary, and provides two IStudioDirectory listings.
 * FileSystemDirectory lists the real disk at the given path, while DummyDirectory ignores the path
 * and returns whatever its arrays hold. IOWarehouseSetup, on Awake, empties the store and
 * registers a FileSystemDirectory as IStudioDirectory, so later Get<IStudioDirectory> calls read
 * the disk.
 */
using System.IO;
using UnityEngine;

public class DummyDirectory : IStudioDirectory
{
    public FileInfo[] files = new FileInfo[0];
    public DirectoryInfo[] directories = new DirectoryInfo[0];

    public DirectoryInfo[] GetDirectories(string path)
    {
        return directories;
    }

    public FileInfo[] GetFiles(string path)
    {
        return files;
    }

}

public class FileSystemDirectory : IStudioDirectory
{


    public FileInfo[] GetFiles(string path)
    {
        var selectedDirectory = new DirectoryInfo(path);
        return selectedDirectory.GetFiles();
    }

    public DirectoryInfo[] GetDirectories(string path)
    {
        var selectedDirectory = new DirectoryInfo(path);
        return selectedDirectory.GetDirectories();
    }


}

public class IOWarehouse
{
    static IOWarehouse _i;

    WarehouseDictionary<object> dict = new WarehouseDictionary<object>();

    IOWarehouse()
    {

    }

    static IOWarehouse I
    {
        get
        {
            if (_i == null)
            {
                _i = new IOWarehouse();
            }
            return _i;
        }
    }

    public static H Get<H>()
    {
        return I.dict.Get<H>();
    }

    public static void Set<H>(H obj)
    {

        I.dict.Set<H>(obj);
    }

    public static void Clear()
    {
        I.dict.Clear();

    }

}


public class IOWarehouseSetup : MonoBehaviour
{
    private void Awake()
    {
        // Clearing first removes every earlier entry, so only what is set after this point
        // remains.
        IOWarehouse.Clear();
        IStudioDirectory dir = new FileSystemDirectory();
        IOWarehouse.Set<IStudioDirectory>(dir);
    }
}
