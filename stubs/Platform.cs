// Stand-in for the platform services: store achievements, analytics (telemetry) and the player's
// lifetime statistics. Nothing is sent anywhere; each service only records what it is told.
using System.Collections.Generic;

/// <summary>
/// Records the unlocked achievements (the database entries it is given); a repeated unlock and a
/// missing entry (null) change nothing.
/// </summary>
public class AchievementManager
{
    private static AchievementManager sm_instance;
    public static AchievementManager Instance
    {
        get
        {
            if (sm_instance == null)
            {
                sm_instance = new AchievementManager();
            }
            return sm_instance;
        }
    }

    public List<object> m_unlockedAchievements = new List<object>();

    public void UnlockCustomAchievement(object achievement)
    {
        if (achievement != null && !m_unlockedAchievements.Contains(achievement))
        {
            m_unlockedAchievements.Add(achievement);
        }
    }
}

/// <summary>
/// Records each event as its name followed by its key/value strings.
/// </summary>
public class AnalyticsManager
{
    private static AnalyticsManager sm_instance;
    public static AnalyticsManager Instance
    {
        get
        {
            if (sm_instance == null)
            {
                sm_instance = new AnalyticsManager();
            }
            return sm_instance;
        }
    }

    public List<string[]> m_events = new List<string[]>();

    public void CreateEvent(string eventName, params string[] keyValuePairs)
    {
        List<string> record = new List<string>();
        record.Add(eventName);
        record.AddRange(keyValuePairs);
        m_events.Add(record.ToArray());
    }
}

/// <summary>
/// Lifetime counters by statistic ID; an unknown ID starts at 0.
/// </summary>
public class PlayerStatistics
{
    private static PlayerStatistics sm_instance;
    public static PlayerStatistics Instance
    {
        get
        {
            if (sm_instance == null)
            {
                sm_instance = new PlayerStatistics();
            }
            return sm_instance;
        }
    }

    public Dictionary<string, int> m_statistics = new Dictionary<string, int>();

    public void IncrementStatistic(string statisticID, int amount)
    {
        int value;
        m_statistics.TryGetValue(statisticID, out value);
        m_statistics[statisticID] = value + amount;
    }
}
