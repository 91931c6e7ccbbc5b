using System.Collections.Generic;

namespace GLib
{
    /// <summary>
    /// A map kept as two parallel lists, so keys stay in insertion order and it saves with
    /// XmlSerializer. An absent key reads as default(V).
    /// </summary>
    public class FakeMap<K, V>
    {
        public List<K> m_keys = new List<K>();
        public List<V> m_values = new List<V>();

        public int Count
        {
            get { return m_keys.Count; }
        }

        public V this[K key]
        {
            get
            {
                int index = m_keys.IndexOf(key);
                return index < 0 ? default(V) : m_values[index];
            }
        }

        public void Put(K key, V value)
        {
            int index = m_keys.IndexOf(key);
            if (index < 0)
            {
                m_keys.Add(key);
                m_values.Add(value);
            }
            else
            {
                m_values[index] = value;
            }
        }

        public void Clear()
        {
            m_keys.Clear();
            m_values.Clear();
        }
    }
}
