// Stand-in for the Java.* bindings of Mono.Android (Android is a device, not served here): only the members that the head calls.
// Files are real files of this machine.
using System;
using System.IO;

namespace Java.Lang
{
    public class Object
    {
    }

    public class Exception : System.Exception
    {
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
    }

    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        public string Name => System.IO.Path.GetFileName(AbsolutePath);

        public bool Exists()
        {
            return System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
        }

        public bool Mkdirs()
        {
            return !Exists() && Directory.CreateDirectory(AbsolutePath).Exists;
        }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream stream;

        public FileOutputStream(File file)
        {
            try
            {
                stream = new FileStream(file.AbsolutePath, FileMode.Create);
            }
            catch (System.IO.IOException)
            {
                // Unlike Java, which throws FileNotFoundException with a message naming the file,
                // this throws a bare IOException.
                throw new IOException();
            }
        }

        public void Write(byte[] buffer)
        {
            stream.Write(buffer, 0, buffer.Length);
        }

        public void Close()
        {
            stream.Dispose();
        }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private readonly string name;

        public Locale(string name)
        {
            this.name = name;
        }

        /// <summary>The phone's language.</summary>
        public static Locale Default { get; set; } = new Locale("en_US");

        public override string ToString()
        {
            return name;
        }
    }
}
