using System.Collections.Generic;
using GLib;

namespace Lopital
{
    public class Need
    {
        public GameDBPointer<GameDBNeed> m_need;
        public float m_currentValue;
    }

    /// <summary>
    /// Needs in a fixed order (staff: hunger, bladder, rest; patients: hunger, bladder, boredom,
    /// discomfort), the active satisfaction modifiers and the satisfaction they add up to.
    /// </summary>
    public class Mood
    {
        public List<Need> m_needs = new List<Need>();
        public List<GameDBPointer<GameDBSatisfactionModifier>> m_satisfactionModifiers = new List<GameDBPointer<GameDBSatisfactionModifier>>();
        public float m_satisfaction;
        public float m_totalSatisfaction;
    }

    public class MoodComponent : GLib.Component
    {
        public const float BASE_SATISFACTION = 75.0f;
        // need points gained per in-game hour
        public const float NEED_GROWTH_PER_HOUR = 5.0f;

        public Mood m_state;
        private bool m_keepReset;

        /// <summary>
        /// The needs follow the entity's type, which the entity has from its construction.
        /// </summary>
        public MoodComponent( Entity parent ) : base( parent )
        {
            m_state = new Mood();
            string[] needIDs = parent.Type == (uint)LopitalTypes.CharacterPatient
                ? new string[] { "NEED_HUNGER_PATIENT", "NEED_BLADDER", "NEED_BOREDOM", "NEED_DISCOMFORT" }
                : new string[] { "NEED_HUNGER_STAFF", "NEED_BLADDER", "NEED_REST" };
            foreach( string needID in needIDs )
            {
                m_state.m_needs.Add( new Need { m_need = new GameDBPointer<GameDBNeed>( needID ) } );
            }
            ResetSatisfaction();
            UpdateTotalSatisfaction();
        }

        public MoodComponent( Entity parent, Mood state ) : base( parent )
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update( float deltaTime )
        {
            if( m_keepReset )
            {
                Reset( 0.0f );
                m_keepReset = false;
            }
            else
            {
                float growth = DayTime.Instance.RealTimeSecondsToIngameTimeHours( deltaTime ) * NEED_GROWTH_PER_HOUR;
                foreach( Need need in m_state.m_needs )
                {
                    need.m_currentValue = System.Math.Min( 100.0f, need.m_currentValue + growth );
                }
            }
            UpdateTotalSatisfaction();
        }

        // a modifier is held once, however often it is added
        public void AddSatisfactionModifier( string modifierID )
        {
            if( !HasSatisfactionModifier( modifierID ) )
            {
                m_state.m_satisfactionModifiers.Add( new GameDBPointer<GameDBSatisfactionModifier>( modifierID ) );
                UpdateTotalSatisfaction();
            }
        }

        public bool HasSatisfactionModifier( string modifierID )
        {
            return m_state.m_satisfactionModifiers.Exists( m => m.m_databaseID == modifierID );
        }

        public void RemoveSatisfactionModifier( string modifierID )
        {
            m_state.m_satisfactionModifiers.RemoveAll( m => m.m_databaseID == modifierID );
            UpdateTotalSatisfaction();
        }

        public float GetTotalSatisfaction()
        {
            return m_state.m_totalSatisfaction;
        }

        public float GetTotalDiscomfort()
        {
            Need discomfort = GetNeed( "NEED_DISCOMFORT" );
            return discomfort != null ? discomfort.m_currentValue : 0.0f;
        }

        public Need GetNeed( string needID )
        {
            return m_state.m_needs.Find( n => n.m_need.m_databaseID == needID );
        }

        // holds the needs at rest for the next update (called every frame while it applies)
        public void KeepReset()
        {
            m_keepReset = true;
        }

        // sets every need to the value; a negative value means rested (0)
        public void Reset( float value )
        {
            foreach( Need need in m_state.m_needs )
            {
                need.m_currentValue = System.Math.Max( 0.0f, value );
            }
        }

        // a patient's
        public void ResetDiscomfort()
        {
            GetNeed( "NEED_DISCOMFORT" ).m_currentValue = 0.0f;
        }

        // symptoms bring no satisfaction modifiers of their own in the data, so there is none to add
        public void UpdateSymptomDiscomfortModifiers()
        {
        }

        // drops every modifier and returns to the base satisfaction
        public void ResetSatisfaction()
        {
            m_state.m_satisfactionModifiers.Clear();
            m_state.m_satisfaction = BASE_SATISFACTION;
        }

        /// <summary>
        /// Base satisfaction plus the modifiers' values, minus half the average need; 0 to 100.
        /// </summary>
        public void UpdateTotalSatisfaction()
        {
            float total = m_state.m_satisfaction;
            foreach( GameDBPointer<GameDBSatisfactionModifier> modifier in m_state.m_satisfactionModifiers )
            {
                if( modifier.Entry != null )
                {
                    total += modifier.Entry.Value;
                }
            }

            if( m_state.m_needs.Count > 0 )
            {
                float needs = 0.0f;
                foreach( Need need in m_state.m_needs )
                {
                    needs += need.m_currentValue;
                }
                total -= 0.5f * needs / m_state.m_needs.Count;
            }

            m_state.m_totalSatisfaction = System.Math.Clamp( total, 0.0f, 100.0f );
        }
    }
}
