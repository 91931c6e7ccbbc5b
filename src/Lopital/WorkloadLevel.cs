/*
 * Orders workload levels from NONE (0) up to CRITICAL (4).
 */
namespace Lopital
{
    public enum WorkloadLevel
    {
        NONE,
        LOW,
        MEDIUM,
        HIGH,
        CRITICAL
    }
}
