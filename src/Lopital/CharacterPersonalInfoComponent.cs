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
            return m_firstName + " " + m_lastName;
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

        public override void Update( float deltaTime )
        {
        }
    }
}
