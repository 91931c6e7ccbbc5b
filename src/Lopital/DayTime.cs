namespace Lopital
{
    public class DayTimePersistentData
    {
        public int m_day = 1;
        public float m_hours = DayTime.NEW_GAME_HOUR;
    }

    /// <summary>
    /// The game clock: the day (from 1) and the hour, advanced by real seconds at a fixed rate, so
    /// converting between game hours and real seconds is linear both ways.
    /// </summary>
    public class DayTime
    {
        public const float REAL_SECONDS_PER_INGAME_HOUR = 30f;
        public const float NEW_GAME_HOUR = 6f;
        public const float DAY_SHIFT_START_HOUR = 7f;
        public const float NIGHT_SHIFT_START_HOUR = 19f;
        public const float RELEASING_PATIENTS_START_HOUR = 8f;
        public const float RELEASING_PATIENTS_END_HOUR = 17f;

        private static DayTime sm_instance;

        public DayTimePersistentData m_state;

        /// <summary>
        /// Null until a game is started or loaded.
        /// </summary>
        public static DayTime Instance
        {
            get { return sm_instance; }
        }

        public DayTime(DayTimePersistentData state)
        {
            m_state = state;
            sm_instance = this;
        }

        /// <summary>
        /// Passing midnight starts the next day.
        /// </summary>
        public void Update(float deltaTime)
        {
            m_state.m_hours += RealTimeSecondsToIngameTimeHours(deltaTime);
            while (m_state.m_hours >= 24f)
            {
                m_state.m_hours -= 24f;
                ++m_state.m_day;
            }
        }

        public int GetDay()
        {
            return m_state.m_day;
        }

        public float GetDayTimeHours()
        {
            return m_state.m_hours;
        }

        public Shift GetShift()
        {
            return IsOpenForStaff() ? Shift.DAY : Shift.NIGHT;
        }

        public bool IsOpenForStaff()
        {
            return m_state.m_hours >= DAY_SHIFT_START_HOUR && m_state.m_hours < NIGHT_SHIFT_START_HOUR;
        }

        public bool IsOpenForReleasingPatients()
        {
            return m_state.m_hours >= RELEASING_PATIENTS_START_HOUR && m_state.m_hours < RELEASING_PATIENTS_END_HOUR;
        }

        public float IngameTimeHoursToRealTimeSeconds(float hours)
        {
            return hours * REAL_SECONDS_PER_INGAME_HOUR;
        }

        public float RealTimeSecondsToIngameTimeHours(float seconds)
        {
            return seconds / REAL_SECONDS_PER_INGAME_HOUR;
        }

        /// <summary>
        /// A time of day or a duration in game hours, as hours and minutes.
        /// </summary>
        public static DayTimeHMS GetDayTimeHMS(float hours)
        {
            int minutes = (int)(hours * 60f);
            return new DayTimeHMS() { m_hours = minutes / 60, m_minutes = minutes % 60 };
        }
    }
}
