using System.Collections.Generic;
using GLib;

namespace Lopital
{
    /// <summary>
    /// Saved state of a patient's behaviour; the fields are public so XML serialization can write
    /// and read them without extra code.
    /// </summary>
    public class BehaviorPatientStateData
    {
        public PatientState m_patientState;
        public float m_timeInState;
        public PatientEventState m_eventState;
        public PatientControlMode m_controlMode;
        public MedicalCondition m_medicalCondition;
        public EntityIDPointer<Department> m_department;

        public EntityIDPointer<Entity> m_doctor;
        public EntityIDPointer<Entity> m_labSpecialist;
        public EntityIDPointer<Entity> m_nurse;
        public EntityIDPointer<Entity> m_watchingNurse;
        public EntityIDPointer<Entity> m_visitor;
        public List<EntityIDPointer<Entity>> m_pastDoctors = new List<EntityIDPointer<Entity>>();

        public EntityIDPointer<Room> m_waitingRoom;
        public EntityIDPointer<TileObject> m_chair;
        public Vector2i m_reservedWaitingRoomTile;

        public bool m_usedQueueMachine;
        public bool m_triedToSitAndFailed;
        public float m_waitingTime;
        public float m_continuousWaitingTime;
        /// <summary>
        /// Game hour at which a spawned patient enters; it may be past 24, meaning the next day.
        /// </summary>
        public float m_fVisitTime;
        public float m_shownInControlledUITime;

        public bool m_sentAway;
        public bool m_sentHome;
        public bool m_untreated;
        public bool m_deathTriggered;

        public bool m_fromAmbulance;
        public bool m_fromLevel;
        public bool m_fromReferral;
        public bool m_finishedAtReception;

        public bool m_codeBlue;
        public bool m_bookmarked;
        public bool m_waitingForPlayer;

        public int m_collapseCount;
        public Symptom m_collapseSymptom;
        public GameDBPointer<GameDBProcedure> m_collapseProcedure;

        public GameDBPointer<GameDBTreatment> m_requestedHospitalizationTreatment;
    }
}
