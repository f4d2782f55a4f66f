// Stand-in for the Java.Lang and Java.IO types that src/ uses (Mono.Android's Java bindings).
using System;

namespace Java.Lang
{
    /// <summary>Base of every bound Java object; disposable, as in Mono.Android.</summary>
    public class Object : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child.TrimStart('/'))) { }

        public string AbsolutePath { get; }

        /// <summary>
        /// Gives the absolute path, unlike Java's File, whose toString gives the path as it was
        /// given.
        /// </summary>
        public override string ToString() => AbsolutePath;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}
