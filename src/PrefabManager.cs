using GLib;
using Lopital;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The prefabs the player can build: those shipped in StreamingAssets/Prefabs (one file each,
/// named as the database's prefab entries name them) and the player's own.
/// </summary>
public class PrefabManager : MonoBehaviour
{
    public static PrefabManager sm_instance;

    /// <summary>
    /// The database prefab chosen in the building panel; null when none is.
    /// </summary>
    public GameDBPrefabObject m_selectedGameDBPrefab;
    public Dictionary<string, Prefab> m_devPrefabs = new Dictionary<string, Prefab>();
    /// <summary>
    /// The player's own prefab, cut from the map with the picker tool; null until then.
    /// </summary>
    public Prefab m_userPrefab;

    void Awake()
    {
        sm_instance = this;
    }

    void Start()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PrefabPersistentData));
        foreach (string file in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "Prefabs"), "*.xml"))
        {
            using (FileStream stream = File.OpenRead(file))
            {
                m_devPrefabs[Path.GetFileNameWithoutExtension(file)] = new Prefab((PrefabPersistentData)serializer.Deserialize(stream));
            }
        }
    }

    /// <summary>
    /// A prefab built from the player's own; it is not turned, so it faces as it was cut.
    /// </summary>
    public Prefab GetUserPrefabCopy(Direction direction)
    {
        return m_userPrefab == null ? null : new Prefab(m_userPrefab.m_persistentData);
    }
}
