/*
 * Tests the game database loaded by Game.Start: lookups by ID and type, the order of entries,
 * comparisons of entry pointers, and saving pointers to XML. Each lookup of an ID yields one
 * shared instance, also when it is reached through another entry's references. An unknown ID, an
 * ID of another type or an absent key gives null.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

public class DatabaseTests
{
    /// <summary>
    /// Holds two pointers for an XML round trip; m_unset stays default, to show that an empty
    /// pointer comes back as null.
    /// </summary>
    public class Saved
    {
        public GameDBPointer<GameDBTreatment> m_treatment;
        public GameDBPointer<GameDBTreatment> m_unset;
    }

    [Fact]
    public void LookupGivesTheOneSharedEntryOrNull()
    {
        Game.Start();
        Database db = Database.Instance;
        GameDBRoomType ward = db.GetEntry<GameDBRoomType>("ROOM_TYPE_INPATIENT_WARD");
        Assert.Same(ward, db.GetEntry<GameDBRoomType>("ROOM_TYPE_INPATIENT_WARD"));
        Assert.Same(ward, db.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_NORMAL").Procedure.RequiredRoomTypes[0].Entry);
        Assert.Null(db.GetEntry<GameDBRoomType>("NO_SUCH_ID"));
        // DPT_ICU exists, but as a department, so a room type lookup finds nothing.
        Assert.Null(db.GetEntry<GameDBRoomType>("DPT_ICU"));
        Assert.Null(db.GetEntry<GameDBTweakableInt>("DLC_DOC_MODE_MODE_ENABLED"));
    }

    [Fact]
    public void EntriesComeInFileOrder()
    {
        Game.Start();
        Assert.Equal(new[] { "DPT_EMERGENCY", "DPT_ICU", "DPT_RADIOLOGY", "DPT_LAB", "DPT_NEUROLOGY" },
            Database.Instance.GetEntries<GameDBDepartment>().Select(d => d.DatabaseID));
    }

    [Fact]
    public void ReferencesCompareByEntry()
    {
        Game.Start();
        GameDBDepartment emergency = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
        GameDBDepartment icu = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");
        Assert.True(icu.SurgerySpecialization == null);
        Assert.True(emergency.SurgerySpecialization != null);
        GameDBSkill skill = emergency.FirstDoctorSpecialization;
        Assert.Same(Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_QUALIF_GENERAL_MEDICINE"), skill);

        // A default pointer compares equal to null; after the implicit conversion from an entry,
        // it equals that entry from either side and differs from another entry.
        GameDBPointer<GameDBDepartment> pointer = default(GameDBPointer<GameDBDepartment>);
        Assert.True(pointer == null);
        pointer = emergency;
        Assert.True(pointer == emergency && emergency == pointer && pointer != icu);
        Assert.True(pointer == (GameDBPointer<GameDBDepartment>)emergency);
        pointer = null;
        Assert.True(pointer == null);
    }

    [Fact]
    public void PointerIsSavedByID()
    {
        Game.Start();
        GameDBTreatment icu = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU");
        XmlSerializer serializer = new XmlSerializer(typeof(Saved));
        StringWriter writer = new StringWriter();
        serializer.Serialize(writer, new Saved { m_treatment = icu });
        // The XML carries the entry's ID, and reading it back resolves that ID to the same shared
        // entry instance.
        Assert.Contains("TRT_HOSPITALIZATION_ICU", writer.ToString());
        Saved loaded = (Saved)serializer.Deserialize(new StringReader(writer.ToString()));
        Assert.Same(icu, loaded.m_treatment.Entry);
        Assert.True(loaded.m_unset == null);
    }
}
