/*
 * Editor context-menu tools that export the whole key-value storage to ExportKVS.storage in the
 * persistent data path, and import it back. After an import the Profile is reloaded so in-memory
 * state follows the imported data.
 */
using MelriLor.Core.Storage;
using UnityEngine;
using System.IO;
using System;

public class TestKVS : MonoBehaviour {

    public bool ByteArrayToFile(string fileName, byte[] byteArray)
    {
        try
        {

            // FileMode.Create overwrites an existing file. Any exception is written to the console
            // and false is returned; EXPORT does not check the result.
            using (var fs = new FileStream(fileName,FileMode.Create,FileAccess.Write))
            {
                fs.Write (byteArray, 0, byteArray.Length);
                return true;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception caught in process: {0}", ex);
            return false;
        }
    }

    [ContextMenu("EXPORT KVS")]
    public void EXPORT()
    {
        byte[] myArray = KeyValueStorage.Instance.Export();
        ByteArrayToFile(Application.persistentDataPath + "/ExportKVS.storage", myArray);
    }

    [ContextMenu("IMPORT KVS")]
    public void IMPORT()
    {
        string SourcePath = Application.persistentDataPath + "/ExportKVS.storage";

        // Nothing is imported when the file is absent.
        if (System.IO.File.Exists(SourcePath))
        {
            byte[] buf = System.IO.File.ReadAllBytes(SourcePath);
            KeyValueStorage.Instance.Import(buf);
            SingletonInstance<Profile>.Instance.Load();
        }
    }
}
