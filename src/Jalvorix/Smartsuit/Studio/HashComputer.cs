using System;
using System.IO;
using System.Security.Cryptography;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Hashes of a file's contents. The SHA1 is what identifies a recording in the database.
    /// </summary>
    public static class HashComputer
    {
        public static byte[] ComputeSHA1(string path)
        {
            return ComputeSHA1(new FileInfo(path));
        }

        public static byte[] ComputeSHA1(FileInfo file)
        {
            using (var sha1 = SHA1.Create())
                return Compute(sha1, file);
        }

        public static byte[] ComputeSHA256(FileInfo file)
        {
            using (var sha256 = SHA256.Create())
                return Compute(sha256, file);
        }

        public static byte[] ComputeMD5(FileInfo file)
        {
            using (var md5 = MD5.Create())
                return Compute(md5, file);
        }

        /// <summary>
        /// The CRC-32 of zip and PNG (reflected polynomial 0xEDB88320).
        /// </summary>
        public static uint ComputeCrc32(FileInfo file)
        {
            uint crc = 0xFFFFFFFF;
            byte[] buffer = new byte[81920];
            using (FileStream stream = file.OpenRead())
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                        crc = crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                }
            }
            return ~crc;
        }

        /// <summary>
        /// Twenty random bytes, the size of a SHA1, for records that have no file behind them.
        /// </summary>
        public static byte[] RandomSHA1()
        {
            byte[] hash = new byte[20];
            RandomNumberGenerator.Fill(hash);
            return hash;
        }

        private static byte[] Compute(HashAlgorithm algorithm, FileInfo file)
        {
            using (FileStream stream = file.OpenRead())
                return algorithm.ComputeHash(stream);
        }

        private static readonly uint[] crcTable = CreateCrcTable();

        private static uint[] CreateCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
