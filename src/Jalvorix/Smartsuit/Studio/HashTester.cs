/*
 * Times how long each of four HashComputer hash functions takes over every .srec file found
 * recursively under SolutionUtils.defaultProjectPath. Start collects the file list once. OnGUI
 * buttons, or ticking the public flags in the inspector, set a request flag, and Update clears
 * that flag and runs the matching test in the same frame. Each test hashes all files
 * synchronously, discards the hashes and keeps only the elapsed time as a string drawn beside its
 * button.
 */
using UnityEngine;
using System.IO;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    public class HashTester : MonoBehaviour
    {
        public bool testSha1;
        public bool testSha256;
        public bool testMd5;
        public bool testCrc32;

        /// <summary>
        /// Filled once in Start and reused by every test, so files added later are not included
        /// until the component starts again.
        /// </summary>
        private FileInfo[] files;
        private string timeSha1 = string.Empty;
        private string timeSha256 = string.Empty;
        private string timeMd5 = string.Empty;
        private string timeCrc32 = string.Empty;

        private void Start()
        {
            var path = SolutionUtils.defaultProjectPath;
            string filePattern = "*.srec";
            DirectoryInfo dir = new DirectoryInfo(path);
            files = dir.GetFiles(filePattern, SearchOption.AllDirectories);

            Debug.LogError("Number of srec's to test hash on: " + files.Length);
        }

        private void Update()
        {
            // Each flag is reset before its test runs, so the test fires once per request. Several
            // flags set together all run in the same frame, in the order SHA1, SHA256, MD5, CRC32.
            if (testSha1)
            {
                testSha1 = false;
                TestSha1();
            }
            if (testSha256)
            {
                testSha256 = false;
                TestSha256();
            }
            if (testMd5)
            {
                testMd5 = false;
                TestMd5();
            }
            if (testCrc32)
            {
                testCrc32 = false;
                TestCrc32();
            }
        }

        private void TestSha1()
        {
            Debug.LogError("Running Test..");
            float timeStart = Time.realtimeSinceStartup;

            foreach (var file in files)
            {
                HashComputer.ComputeSHA1(file);
            }

            // Elapsed wall-clock time from realtimeSinceStartup, formatted to six decimals; for
            // example 0.0123456 becomes "0.012346 sec".
            timeSha1 = (Time.realtimeSinceStartup - timeStart).ToString("0.000000") + " sec";
            Debug.LogError("Test took: " + timeSha1);
        }

        private void TestSha256()
        {
            Debug.LogError("Running Test..");
            float timeStart = Time.realtimeSinceStartup;

            foreach (var file in files)
            {
                HashComputer.ComputeSHA256(file);
            }

            timeSha256 = (Time.realtimeSinceStartup - timeStart).ToString("0.000000") + " sec";
            Debug.LogError("Test took: " + timeSha256);
        }

        private void TestMd5()
        {
            Debug.LogError("Running Test..");
            float timeStart = Time.realtimeSinceStartup;

            foreach (var file in files)
            {
                HashComputer.ComputeMD5(file);
            }

            timeMd5 = (Time.realtimeSinceStartup - timeStart).ToString("0.000000") + " sec";
            Debug.LogError("Test took: " + timeMd5);
        }

        private void TestCrc32()
        {
            Debug.LogError("Running Test..");
            float timeStart = Time.realtimeSinceStartup;

            foreach (var file in files)
            {
                HashComputer.ComputeCrc32(file);
            }

            timeCrc32 = (Time.realtimeSinceStartup - timeStart).ToString("0.000000") + " sec";
            Debug.LogError("Test took: " + timeCrc32);
        }

        private void OnGUI()
        {
            // Buttons sit 100 pixels apart vertically starting at y 200, each with its last timing
            // label at x 400 on the same row.
            if (GUI.Button(new Rect(200, 200, 200, 100), "Test CRC32"))
            {
                testCrc32 = true;
            }
            GUI.Label(new Rect(400, 200, 100, 100), timeCrc32);
            if (GUI.Button(new Rect(200, 300, 200, 100), "Test MD5"))
            {
                testMd5 = true;
            }
            GUI.Label(new Rect(400, 300, 100, 100), timeMd5);
            if (GUI.Button(new Rect(200, 400, 200, 100), "Test SHA1"))
            {
                testSha1 = true;
            }
            GUI.Label(new Rect(400, 400, 100, 100), timeSha1);
            if (GUI.Button(new Rect(200, 500, 200, 100), "Test SHA256"))
            {
                testSha256 = true;
            }
            GUI.Label(new Rect(400, 500, 100, 100), timeSha256);
        }
    }
}
