namespace Lopital
{
    /// <summary>
    /// Hours and minutes of a time of day or of a duration.
    /// </summary>
    public struct DayTimeHMS
    {
        public int m_hours;
        public int m_minutes;

        public string ToStringHHMM()
        {
            return m_hours.ToString("00") + ":" + m_minutes.ToString("00");
        }
    }
}
