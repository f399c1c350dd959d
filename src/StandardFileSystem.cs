/*
 * Fallback provider over System.IO that mirrors each file it writes at a second, older path.
 * Writes and deletes go to the given path and then, ignoring errors, to the path GetOldLocation
 * derives; reads and Exists use the given path first and the older one only if the first is
 * missing.
 */
using System.IO;

public class StandardFileSystem : FileSystemProvider {

    public override bool IsSupportedOnPlatform() {
        return true; //Standard file system is the default fallback, should always work...
    }

    public override void WriteAllBytes(string filename, FileSystem.FileType fileType, byte[] data) {
        // This write can throw to the caller, while the mirror write below swallows any exception.
        File.WriteAllBytes(filename, data);

        string oldFileName = this.GetOldLocation(filename);
        try {
            File.WriteAllBytes(oldFileName, data);
        } catch {
        }
    }

    public override byte[] ReadAllBytes(string filename, FileSystem.FileType fileType) {
        //Fallback to the old location if the file is failing to load.
        string oldFileName = this.GetOldLocation(filename);
        if (File.Exists(filename)) {
            return File.ReadAllBytes(filename);
        } else {
            // If neither file exists, reading the older path throws to the caller.
            return File.ReadAllBytes(oldFileName);
        }
    }

    public override void WriteAllText(string filename, FileSystem.FileType fileType, string data) {
        File.WriteAllText(filename, data);

        string oldFileName = this.GetOldLocation(filename);
        try {
            File.WriteAllText(oldFileName, data);
        } catch {
        }
    }

    public override string ReadAllText(string filename, FileSystem.FileType fileType) {
        //Fallback to the old location if the file is failing to load.
        string oldFileName = this.GetOldLocation(filename);
        if (File.Exists(filename))
        {
            return File.ReadAllText(filename);
        } else {
            return File.ReadAllText(oldFileName);
        }
    }
    
    public override bool Exists(string filename, FileSystem.FileType fileType) {
        bool newLocation = File.Exists(filename);
        if (!newLocation)
        {
            string oldLocation = this.GetOldLocation(filename);
            return File.Exists(oldLocation);
        }
        else
        {
            return true;
        }
    }

    public override void Delete(string filename, FileSystem.FileType fileType) {
        string oldFileName = this.GetOldLocation(filename);
        File.Delete(filename);
        try {
            File.Delete(oldFileName);
        } catch {
        }
    }

    public string GetOldLocation(string newLocation) {

        //Get the part after the final forward slash (should be the file name)

        string location = AndroidFileStorageResolver.Instance.GetExternalStorageAppDirectory(AndroidFileStorageResolver.Location.DIRECTORY_UNSPECIFIED);
        if (!string.IsNullOrEmpty(location))
        {
            // When the app's external storage directory is known, the old path keeps only the file
            // name: "/a/b/save.dat" with directory "/ext" gives "/ext/save.dat", since Substring
            // keeps the slash.
            int startPost = newLocation.LastIndexOf('/');
            if (startPost > -1)
            {
                string fileName = newLocation.Substring(startPost);
                return location + fileName;
            }
        }

        // Otherwise the search is case-insensitive: the path is cut to start at "android/data" and
        // that segment is renamed, so ".../0/Android/data/pkg/f" becomes "data/data/pkg/f".
        string lowLoc = newLocation.ToLower();

        if (lowLoc.Contains("android/data")) {
            string sub = newLocation.Substring(lowLoc.IndexOf("android/data"));
            return sub.Replace("Android/data", "data/data").Replace("android/data", "data/data");
        }

        // With no such segment the replacements match nothing and the path comes back unchanged.
        return newLocation.Replace("Android/data", "data/data").Replace("android/data", "data/data");
    }
}
