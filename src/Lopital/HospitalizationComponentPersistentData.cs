/*
 * Holds one hospitalization's saved data as public fields with no logic: the current state and
 * time spent in it, a treatment pointer, and bed and monitoring-object entity pointers. It also
 * holds several float timers and a set of status flags.
 */
using System.Collections.Generic;
using GLib;

namespace Lopital
{
  public class HospitalizationComponentPersistentData
  {
    public HospitalizationState m_hospitalizationState;
    public float m_timeInState;

    public GameDBPointer<GameDBTreatment> m_hospitalizationTreatment;
    public EntityIDPointer<TileObject> m_bed;
    public List<EntityIDPointer<TileObject>> m_monitoringObjects;

    public float m_elapsedHospitalizationTime;
    public float m_prescribedHospitalizationTime;
    public float m_playerControlwaitingTime;
    public float m_sleepTime;
    public float m_checkUpTime;

    /// <summary>
    /// Booleans default to false, and the floats default to zero, in a freshly constructed
    /// instance. Nothing here enforces combinations among the flags.
    /// </summary>
    public bool m_lunchReady;
    public bool m_lunchEaten;
    public bool m_finishedDoctorsRounds;
    public bool m_medicinePrescribed;
    public bool m_fluidstandMedicine;
    public bool m_bloodBag;
    public bool m_oxygenMask;
    public bool m_medicineReceived;
    public bool m_oustideRoom;
    public bool m_preemptiveExaminatioPlanned;
    public bool m_icuStabilization;
    public bool m_traumaStabilization;
    public bool m_waitingForBedReported;
    public bool m_unclearDepartmentReported;
    public bool m_cantReleaseFromObservationReported;
    public bool m_visitedEmergency;
    public bool m_deliveredByAmbulance;
    public RoomBedCheck m_roomBedCheck;
    public ProcedureReservationStatus m_procedureReservationStatus;
    public BedWaitingStatus m_bedWaitingStatus;
  }
}
