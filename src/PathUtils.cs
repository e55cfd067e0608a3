using System.IO;
using UnityEngine;

namespace ClientCore
{
    /// <summary>
    /// Downloaded tables are written under JsonSavePath and read back through WWW from JsonReadPath:
    /// the same folder, the second as a file:// URL.
    /// </summary>
    public static class PathUtils
    {
        public static string JsonSavePath
        {
            get
            {
                string path = Application.persistentDataPath + "/Json/";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string JsonReadPath
        {
            get { return "file://" + JsonSavePath; }
        }

        /// <summary>
        /// Bundled files, read as dataPath + "Json/" + name.
        /// </summary>
        public static string dataPath
        {
            get { return "file://" + Application.streamingAssetsPath + "/"; }
        }
    }
}
