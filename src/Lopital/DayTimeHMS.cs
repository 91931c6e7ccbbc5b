namespace Lopital
{
    /// <summary>
    /// A time of day in whole hours and minutes.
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
