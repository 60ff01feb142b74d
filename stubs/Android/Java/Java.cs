// Stand-in of Mono.Android's Java bindings (Java.Lang, Java.Lang.Reflect, Java.IO) and of
// Android.Runtime for TalmeDorUK.Droid: the Java object base, reflection on declared fields, the Java exceptions
// TalmeDorUK.Droid catches, and Java.IO.File working on real files of this machine.
using System;
using System.Reflection;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute { public bool AllMembers; public bool Conditional; }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Java.Lang
{
    /// <summary>Base of every bound Java object.</summary>
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; }
        public Class Class => new Class(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Base disposal releases the Java peer; a bound call after it throws, as on the phone.</summary>
        protected virtual void Dispose(bool disposing) { PeerReleased = true; }

        internal bool PeerReleased { get; private set; }
    }

    /// <summary>java.lang.Class over the .NET type of the object.</summary>
    public sealed class Class : Object
    {
        private readonly Type _type;
        internal Class(Type type) { _type = type; }

        /// <summary>A field declared on the class or a base class, by name; NoSuchFieldException when none.</summary>
        public Reflect.Field GetDeclaredField(string name)
        {
            for (var type = _type; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null) return new Reflect.Field(field);
            }
            throw new NoSuchFieldException(name);
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class NoSuchFieldException : Exception { public NoSuchFieldException(string message) : base(message) { } }
    public class IllegalAccessException : Exception { public IllegalAccessException(string message) : base(message) { } }
    public class IllegalArgumentException : Exception { public IllegalArgumentException(string message) : base(message) { } }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        private readonly FieldInfo _field;
        internal Field(FieldInfo field) { _field = field; }

        /// <summary>Set true before Get on a private field, as in Java.</summary>
        public bool Accessible { get; set; }

        public Java.Lang.Object Get(Java.Lang.Object obj)
        {
            if (!Accessible && !_field.IsPublic) throw new IllegalAccessException(_field.Name);
            return _field.GetValue(obj) as Java.Lang.Object;
        }
    }
}

namespace Java.IO
{
    /// <summary>java.io.File over a path of this machine.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; }

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;

        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            if (System.IO.Directory.Exists(Path) && System.IO.Directory.GetFileSystemEntries(Path).Length == 0) { System.IO.Directory.Delete(Path); return true; }
            return false;
        }
    }
}

// Imported by TalmeDorUK.Droid files that use nothing of them; a namespace exists in an assembly only with a type in it.
namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object { }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object { }
}
