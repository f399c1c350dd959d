/*
 * Base for the storage back ends that FileSystem picks from. The defaults report the platform as
 * unsupported, ignore writes and deletes, return null from reads and false from Exists, so a
 * subclass overrides only what it supports.
 */
using UnityEngine;

public abstract class FileSystemProvider : MonoBehaviour {

    public virtual bool IsSupportedOnPlatform() {
        return false;
    }

    public virtual void WriteAllBytes(string filename, FileSystem.FileType fileType, byte[] data) {
    }

    public virtual byte[] ReadAllBytes(string filename, FileSystem.FileType fileType) {
        return null;
    }

    public virtual void WriteAllText(string filename, FileSystem.FileType fileType, string data) {
    }

    public virtual string ReadAllText(string filename, FileSystem.FileType fileType) {
        return null;
    }

    public virtual bool Exists(string filename, FileSystem.FileType fileType) {
        return false;
    }

    public virtual void Delete(string filename, FileSystem.FileType fileType) {
    }

}
