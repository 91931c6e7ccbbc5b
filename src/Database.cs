using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

/// <summary>
/// Base of every game database entry; its DatabaseID is also its string table key.
/// </summary>
public class DatabaseEntry
{
    public string DatabaseID;

    public override string ToString()
    {
        return DatabaseID;
    }
}

/// <summary>
/// The game database, read from the XML files of a folder. Each element under a file's root is an
/// entry: its element name is the GameDB type, its ID attribute the DatabaseID, and its attributes
/// and child elements fill the members of the same name. A member that is a list or array takes
/// one child element per item; an entry member given as plain text is the ID of another entry, and
/// a reference (a type built from a string) is given as the ID it holds.
/// </summary>
public class Database
{
    private static Database sm_instance = new Database();
    public static Database Instance
    {
        get { return sm_instance; }
    }

    public bool Loaded;

    private Dictionary<string, DatabaseEntry> m_entries = new Dictionary<string, DatabaseEntry>();
    private List<DatabaseEntry> m_entryList = new List<DatabaseEntry>();
    private List<Action> m_pendingLinks = new List<Action>();

    /// <summary>
    /// The one shared instance with this ID, or null when it is absent or of another type.
    /// </summary>
    public T GetEntry<T>(string databaseID) where T : DatabaseEntry
    {
        DatabaseEntry entry;
        if (databaseID != null && m_entries.TryGetValue(databaseID, out entry))
        {
            return entry as T;
        }
        return null;
    }

    /// <summary>
    /// Every entry of the type, in the order of the data files.
    /// </summary>
    public IEnumerable<T> GetEntries<T>() where T : DatabaseEntry
    {
        return m_entryList.OfType<T>();
    }

    /// <summary>
    /// Reads every XML file of the folder, in the order of their names, and then reports Loaded.
    /// </summary>
    public void Load(string folder)
    {
        m_entries.Clear();
        m_entryList.Clear();
        foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
        {
            foreach (XElement element in XDocument.Load(file).Root.Elements())
            {
                Type type = typeof(DatabaseEntry).Assembly.GetType(element.Name.LocalName);
                if (type == null || !typeof(DatabaseEntry).IsAssignableFrom(type))
                {
                    throw new InvalidDataException(file + ": unknown database type " + element.Name.LocalName);
                }
                DatabaseEntry entry = (DatabaseEntry)ReadObject(element, type);
                entry.DatabaseID = (string)element.Attribute("ID");
                m_entries[entry.DatabaseID] = entry;
                m_entryList.Add(entry);
            }
        }
        foreach (Action link in m_pendingLinks)
        {
            link();
        }
        m_pendingLinks.Clear();
        Loaded = true;
    }

    private object ReadObject(XElement element, Type type)
    {
        object target = Activator.CreateInstance(type);
        foreach (XAttribute attribute in element.Attributes())
        {
            SetMember(target, attribute.Name.LocalName, null, attribute.Value);
        }
        foreach (XElement child in element.Elements())
        {
            SetMember(target, child.Name.LocalName, child, child.Value);
        }
        return target;
    }

    private void SetMember(object target, string name, XElement element, string text)
    {
        if (name == "ID")
        {
            return;
        }
        MemberInfo member = target.GetType().GetMember(name, MemberTypes.Field | MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault();
        if (member == null)
        {
            throw new InvalidDataException("unknown member " + name + " of " + target.GetType().Name);
        }
        FieldInfo field = member as FieldInfo;
        PropertyInfo property = member as PropertyInfo;
        Type memberType = field != null ? field.FieldType : property.PropertyType;
        Action<object> assign = value =>
        {
            if (field != null)
            {
                field.SetValue(target, value);
            }
            else
            {
                property.SetValue(target, value);
            }
        };
        assign(ReadValue(element, text, memberType, assign));
    }

    /// <summary>
    /// Converts an attribute's or element's content to the member's type. An entry given by ID
    /// is linked once every file has been read, so an entry may name one that comes later.
    /// </summary>
    private object ReadValue(XElement element, string text, Type type, Action<object> assign)
    {
        if (type == typeof(string))
        {
            return text;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text.Trim());
        }
        if (type.IsPrimitive)
        {
            return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
        }
        Type itemType = type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : null);
        if (itemType != null && typeof(IEnumerable).IsAssignableFrom(type))
        {
            IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            if (element != null)
            {
                foreach (XElement child in element.Elements())
                {
                    int index = items.Count;
                    items.Add(itemType.IsValueType ? Activator.CreateInstance(itemType) : null);
                    items[index] = ReadValue(child, child.Value, itemType, value => items[index] = value);
                }
            }
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(itemType, items.Count);
                items.CopyTo(array, 0);
                m_pendingLinks.Add(() => items.CopyTo(array, 0));
                return array;
            }
            return items;
        }
        ConstructorInfo byID = type.GetConstructor(new Type[] { typeof(string) });
        if (byID != null)
        {
            return byID.Invoke(new object[] { text.Trim() });
        }
        if (typeof(DatabaseEntry).IsAssignableFrom(type) && (element == null || !element.HasElements))
        {
            string id = text.Trim();
            m_pendingLinks.Insert(0, () => assign(GetEntry<DatabaseEntry>(id)));
            return null;
        }
        return ReadObject(element, type);
    }
}
