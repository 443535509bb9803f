// Stand-in for Java.IO.File (Mono.Android): a path on the device's file system, here under the data folder.
namespace Java.IO
{
    public class File
    {
        public File(string pathname)
        {
            // Only trailing slashes are trimmed here; java.io.File also collapses repeated slashes
            // inside the path.
            Path = pathname.Length > 1 ? pathname.TrimEnd('/') : pathname;
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        public string Path { get; }

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdir()
        {
            if (Exists() || !System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(Path)))
                return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
                System.IO.File.Delete(Path);
            else if (System.IO.Directory.Exists(Path) && !System.IO.Directory.EnumerateFileSystemEntries(Path).Any())
                System.IO.Directory.Delete(Path);
            else
                return false;
            return true;
        }

        public override string ToString() => Path;
    }
}
