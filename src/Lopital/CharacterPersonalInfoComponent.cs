/*
 * Keeps a character's name, gender, occupation and insurance company in one data object that the
 * component returns for saving and takes back in its second constructor, holding that same object
 * rather than a copy. SetName replaces both name parts together, and Update does nothing.
 */
using GLib;

namespace Lopital
{
    public class CharacterPersonalInfo
    {
        public string m_firstName;
        public string m_lastName;
        public GameDBPointer<GameDBGender> m_gender;
        public GameDBPointer<GameDBOccupation> m_occupation;
        public GameDBPointer<GameDBInsuranceCompany> m_insuranceCompany;

        public string GetFullName()
        {
            // Joins the parts with one space, so "Ann" and "Lee" give "Ann Lee"; a null part
            // becomes empty, so a missing first name gives " Lee".
            return m_firstName + " " + m_lastName;
        }

        /// <summary>
        /// The gender, as the staff table shows it.
        /// </summary>
        public string GetGendrage()
        {
            return StringTable.GetInstance().GetLocalizedText(m_gender.Entry);
        }
    }

    public class CharacterPersonalInfoComponent : GLib.Component
    {
        public CharacterPersonalInfo m_personalInfo;

        public CharacterPersonalInfoComponent( Entity parent ) : base( parent )
        {
            m_personalInfo = new CharacterPersonalInfo();
        }

        public CharacterPersonalInfoComponent( Entity parent, CharacterPersonalInfo state ) : base( parent )
        {
            m_personalInfo = state;
        }

        public override object GetPersistentData()
        {
            return m_personalInfo;
        }

        public void SetName( string firstName, string lastName )
        {
            m_personalInfo.m_firstName = firstName;
            m_personalInfo.m_lastName = lastName;
        }

        public override void Update( float deltaTime )
        {
        }
    }
}
