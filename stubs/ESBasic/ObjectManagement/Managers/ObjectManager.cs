// Stand-in: the helper library's type, written here from what this repository's callers need.
using System.Collections.Generic;

namespace ESBasic.ObjectManagement.Managers
{
    /// <summary>
    /// 线程安全的对象表：按键存取对象。
    /// </summary>
    internal class ObjectManager<TKey, TObject> where TObject : class
    {
        private Dictionary<TKey, TObject> objects = new Dictionary<TKey, TObject>();

        /// <summary>
        /// Puts the object under the key, replacing any object already there.
        /// </summary>
        public void Add(TKey key, TObject obj)
        {
            lock (this.objects)
            {
                this.objects[key] = obj;
            }
        }

        /// <summary>
        /// Null when the key is absent.
        /// </summary>
        public TObject Get(TKey key)
        {
            lock (this.objects)
            {
                TObject obj;
                return this.objects.TryGetValue(key, out obj) ? obj : null;
            }
        }

        public void Remove(TKey key)
        {
            lock (this.objects)
            {
                this.objects.Remove(key);
            }
        }

        public List<TKey> GetKeyList()
        {
            lock (this.objects)
            {
                return new List<TKey>(this.objects.Keys);
            }
        }

        public List<TObject> GetAll()
        {
            lock (this.objects)
            {
                return new List<TObject>(this.objects.Values);
            }
        }
    }
}
