/*
 * Keeps an employee's skills as Skill entries whose float level is capped at 5, and answers
 * lookups by database entry or by ID string. Every lookup goes through GetSkill, which searches
 * the qualifications list in order, then the first and then the second specialization, and returns
 * the first entry matched. Training points turn into level at 400 points per level, and a level is
 * never raised past the cap. New specializations come from the database skills whose ID starts
 * with SKILL_DOC_SPEC_ and that the set does not hold yet, picked with Unity's random generator.
 */
using System.Collections.Generic;
using GLib;

namespace Lopital
{
    /// <summary>
    /// A skill and its level, 1 (novice) to 5 (expert). Points raise the level continuously.
    /// </summary>
    public class Skill
    {
        /// <summary>
        /// AddPoints clamps only from above, so a negative point count would lower the level with
        /// no floor.
        /// </summary>
        public const float MAX_LEVEL = 5.0f;
        /// <summary>
        /// The constant is a float, so the int points are divided as floats: 100 points add 0.25
        /// rather than 0, and level 4.9 plus 100 points gives 5.15, which is clamped to 5.
        /// </summary>
        public const float POINTS_PER_LEVEL = 400.0f;

        public GameDBPointer<GameDBSkill> m_gameDBSkill;
        public float m_level;

        public Skill()
        {
        }

        public Skill( GameDBSkill skill, float level )
        {
            m_gameDBSkill = skill;
            m_level = level;
        }

        public void AddPoints( int points, Entity owner )
        {
            m_level = System.Math.Min( MAX_LEVEL, m_level + points / POINTS_PER_LEVEL );
        }
    }

    /// <summary>
    /// The qualifications ([0] is the main one) and up to two specializations of an employee.
    /// </summary>
    public class SkillSet
    {
        public List<Skill> m_qualifications = new List<Skill>();
        public Skill m_specialization1;
        public Skill m_specialization2;

        /// <summary>
        /// GetSkill and GetFirstQualificationLevel read m_qualifications without a null check, so a
        /// null list is replaced by an empty one here.
        /// </summary>
        public void FixCompatibility( Entity owner )
        {
            if( m_qualifications == null )
            {
                m_qualifications = new List<Skill>();
            }
        }

        public bool HasSkill( string skillDatabaseID )
        {
            // The ID is resolved through the Database singleton; a null entry makes GetSkill
            // return null, so the answer is false.
            return GetSkill( Database.Instance.GetEntry<GameDBSkill>( skillDatabaseID ) ) != null;
        }

        public bool HasSkill( GameDBSkill gameDBSkill )
        {
            return GetSkill( gameDBSkill ) != null;
        }

        public float GetSkillLevel( string skillDatabaseID )
        {
            // A null entry from the lookup leads to level 0 through the overload below.
            return GetSkillLevel( Database.Instance.GetEntry<GameDBSkill>( skillDatabaseID ) );
        }

        // 0 when the skill is missing
        public float GetSkillLevel( GameDBSkill gameDBSkill )
        {
            Skill skill = GetSkill( gameDBSkill );
            return skill != null ? skill.m_level : 0.0f;
        }

        /// <summary>
        /// Qualifications are searched before the specializations, so if the same entry were held
        /// twice, the qualification's Skill is the one returned and the one that gets training
        /// points.
        /// </summary>
        public Skill GetSkill( GameDBSkill gameDBSkill )
        {
            // A null entry returns null at once, without any comparison.
            if( gameDBSkill == null )
            {
                return null;
            }

            foreach( Skill skill in m_qualifications )
            {
                if( skill.m_gameDBSkill == gameDBSkill )
                {
                    return skill;
                }
            }

            if( m_specialization1 != null && m_specialization1.m_gameDBSkill == gameDBSkill )
            {
                return m_specialization1;
            }

            if( m_specialization2 != null && m_specialization2.m_gameDBSkill == gameDBSkill )
            {
                return m_specialization2;
            }

            return null;
        }

        public float GetFirstQualificationLevel()
        {
            // An empty list gives 0; index 0 is the main qualification.
            return m_qualifications.Count > 0 ? m_qualifications[ 0 ].m_level : 0.0f;
        }

        // the best level among the alternatives the employee has, 0 when he has none
        public float GetAnyApplicableSkillLevel( DatabaseEntryRef<GameDBSkill>[] requiredSkills )
        {
            Skill best = GetBestApplicableSkill( requiredSkills );
            return best != null ? best.m_level : 0.0f;
        }

        // training goes to the best of the alternatives the employee has
        public void AddPointsToAnyApplicableSkillLevel( DatabaseEntryRef<GameDBSkill>[] requiredSkills, int points, Entity owner )
        {
            Skill best = GetBestApplicableSkill( requiredSkills );
            if( best != null )
            {
                best.AddPoints( points, owner );
            }
        }

        /// <summary>
        /// Returns the held skill with the highest level among the alternatives; the strict &gt;
        /// keeps the earliest one on a tie. Example: alternatives [A, B] at levels 2.0 and 3.5 give
        /// B, and at 3.0 and 3.0 give A. A null array or no held alternative gives null, so the
        /// level is 0 and no points are added.
        /// </summary>
        private Skill GetBestApplicableSkill( DatabaseEntryRef<GameDBSkill>[] requiredSkills )
        {
            Skill best = null;
            if( requiredSkills != null )
            {
                foreach( DatabaseEntryRef<GameDBSkill> required in requiredSkills )
                {
                    Skill skill = GetSkill( required.Entry );
                    if( skill != null && ( best == null || skill.m_level > best.m_level ) )
                    {
                        best = skill;
                    }
                }
            }
            return best;
        }

        // a random doctor specialization the doctor does not have yet
        public void AddFirstSpecialization()
        {
            GameDBSkill skill = GetRandomMissingDoctorSpecialization();
            if( skill != null )
            {
                // Starts at level 1, the novice bottom, and replaces any earlier first
                // specialization; when no candidate is left, nothing changes.
                m_specialization1 = new Skill( skill, 1.0f );
            }
        }

        // the specialization of the doctor's department, or a random one when he has that already
        public void AddSecondSpecialization( GameDBDepartment department, float level )
        {
            // Falls back to a random skill when the department is null, has no entry, or its skill
            // is already held in any slot; the level comes from the caller.
            GameDBSkill skill = department != null ? department.FirstDoctorSpecialization.Entry : null;
            if( skill == null || HasSkill( skill ) )
            {
                skill = GetRandomMissingDoctorSpecialization();
            }

            if( skill != null )
            {
                // When no candidate is left, m_specialization2 keeps its old value.
                m_specialization2 = new Skill( skill, level );
            }
        }

        private GameDBSkill GetRandomMissingDoctorSpecialization()
        {
            List<GameDBSkill> candidates = new List<GameDBSkill>();
            foreach( GameDBSkill skill in Database.Instance.GetEntries<GameDBSkill>() )
            {
                // The HasSkill check covers every slot, so a drawn specialization never duplicates
                // one the employee has.
                if( skill.DatabaseID.StartsWith( "SKILL_DOC_SPEC_" ) && !HasSkill( skill ) )
                {
                    candidates.Add( skill );
                }
            }

            // Unity's int Range excludes its upper bound, so the index stays within the list.
            return candidates.Count > 0 ? candidates[ UnityEngine.Random.Range( 0, candidates.Count ) ] : null;
        }
    }
}
