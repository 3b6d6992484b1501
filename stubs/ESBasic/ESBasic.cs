// Stand-in for the ESBasic library, which no registry serves: only the members that the three
// parts call, written from their callers.
using System;
using System.Security.Cryptography;
using System.Text;

namespace ESBasic
{
    /// <summary>One-argument callback, the type of the capturers' and players' events.</summary>
    public delegate void CbGeneric<T>(T obj);
}

namespace ESBasic.ObjectManagement.Cache
{
    /// <summary>Ring of fixed capacity: once full, each Add overwrites the oldest item.</summary>
    public class CircleCache<T>
    {
        private readonly T[] items;
        private int next;

        public CircleCache(int capacity)
        {
            items = new T[capacity];
        }

        public void Add(T obj)
        {
            lock (items)
            {
                items[next] = obj;
                next = (next + 1) % items.Length;
            }
        }
    }
}

namespace ESBasic.Helpers
{
    // A using of part 002 names this namespace; none of its members is called.
    internal static class NamespaceMarker
    {
    }
}

namespace ESBasic.Security
{
    public static class SecurityHelper
    {
        /// <summary>The MD5 of the string's UTF-8 bytes, as upper-case hex.</summary>
        public static string MD5String(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
