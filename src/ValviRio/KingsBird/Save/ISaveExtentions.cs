using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

namespace ValviRio.KingsBird.Save
{
    //Responsible for binary serialization of save file objects (any class with "Serializable" tag in its class def)
    //This only works on save objects since they need to be turned into byte streams
    //This system provides it's own form of OOP because it needs the fields of a save object to be saved/loaded
    public static class ISaveExtentions
    {
        static string RootFolder
        {
            get
            {
                return Application.persistentDataPath;
            }
        }
        //Maps a name for this sub-layer to the file system layer
        //This system just requires its name and returns a string for the file system layer
        public static string FileInSaveDir(this string name)
        {
            return Path.Combine(RootFolder, name);
        }
        //Returns saves with specified wildcard
        public static IEnumerable<T> FilesInSaveDir<T>(string pattern, SearchOption soption = SearchOption.TopDirectoryOnly, bool ignoreErrors = true) where T : ISave
        {
            // Sorting gives a fixed order, since Directory.GetFiles does not guarantee one. Files
            // are read lazily as the caller enumerates.
            foreach (var fname in Directory.GetFiles(RootFolder, pattern, soption).OrderBy(x => x))
            {
                var value = default(T);
                try
                {
                    // The absolute loader throws on bad data, so the catch either skips the file
                    // or rethrows when ignoreErrors is false. A file removed after listing returns
                    // false, and default(T) is yielded.
                    LoadWithBinaryFormatterAbsolute(fname, out value);
                }
                catch (Exception)
                {
                    if (!ignoreErrors)
                        throw;
                    continue;
                }
                yield return value;

            }
        }
        public static void SaveWithBinaryFormatter(this ISave save, string Name)
        {
            //creates the file in the save folder so that we can begin to serialize that file
            using (var file = File.Open(FileInSaveDir(Name), FileMode.Create))
            {
                var binaryFormatter = new BinaryFormatter();
                //serializes the data that we are sending
                binaryFormatter.Serialize(file, save);
            }
        }
        //Loads data object from binary ("Name" is name+extension)
        public static bool LoadWithBinaryFormatter<T>(string Name, out T loaded) where T : ISave
        {
            var savePath = FileInSaveDir(Name);
            // A missing file reports false with a default value instead of throwing.
            if (!File.Exists(savePath))
            {
                loaded = default(T);
                return false;
            }
            using (FileStream file = File.OpenRead(savePath))
            {
                var binaryFormatter = new BinaryFormatter();
                // A failed deserialize or a wrong-type cast reports false; errors from opening the
                // file still propagate.
                try
                {
                    loaded = (T)binaryFormatter.Deserialize(file);
                }
                catch (Exception)
                {
                    loaded = default(T);
                    return false;
                }
            }
            return true;
        }
        //Same as above, but provides complete path
        public static bool LoadWithBinaryFormatterAbsolute<T>(string Name, out T loaded) where T : ISave
        {
            var savePath = Name;
            if (!File.Exists(savePath))
            {
                loaded = default(T);
                return false;
            }
            using (FileStream file = File.OpenRead(savePath))
            {
                var binaryFormatter = new BinaryFormatter();
                // Unlike LoadWithBinaryFormatter, deserialize and cast errors propagate to the
                // caller.
                loaded = (T)binaryFormatter.Deserialize(file);
            }
            return true;
        }
    }
}
