/*
 * Two adapters for the natural-order sort in NameEntryEnumerator: FileEnumerator sorts path
 * strings as given, and FileSystemEnumerator sorts files or directories by their FullName.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class FileEnumerator : NameEntryEnumerator<string>
    {
        protected override string GetEntryPath(string param)
        {
            return param;
        }

        public FileEnumerator(IEnumerable<string> list) : base(list)
        {
        }
    }
    public class FileSystemEnumerator<T> : NameEntryEnumerator<T> where T : System.IO.FileSystemInfo
    {
        protected override string GetEntryPath(T param)
        {
            return param.FullName;
        }

        public FileSystemEnumerator(IEnumerable<T> list) : base(list)
        {
        }
    }
}
