/*
 * Keeps one patient's procedure state: planned examinations and treatments with their wait time,
 * skip flag and reservation status, active and finished treatments, one active examination,
 * finished examinations with a count of discovered symptoms, and lab procedures held by entity ID.
 * The queue's methods only read this state: they find the first lab procedure in a given state and
 * check whether an examination is finished, planned or active.
 */
using System.Collections.Generic;
using GLib;

namespace Lopital
{
    public class PlannedExaminationState
    {
        public GameDBPointer<GameDBExamination> m_examination;
        /// <summary>
        /// Real seconds spent waiting in the queue.
        /// </summary>
        public float m_waitTime;
        public bool m_skipped;
        public ProcedureReservationStatus m_reservationStatus;
    }

    public class PlannedTreatmentState
    {
        public GameDBPointer<GameDBTreatment> m_treatment;
        public float m_waitTime;
        public bool m_skipped;
        public ProcedureReservationStatus m_reservationStatus;
    }

    /// <summary>
    /// A given treatment; a finished hospitalization also keeps its length in game hours.
    /// </summary>
    public class TreatmentState
    {
        public GameDBPointer<GameDBTreatment> m_treatment;
        public float m_hours;
    }

    public class ExaminationState
    {
        public GameDBPointer<GameDBExamination> m_examination;
        public int m_discoveredSymptoms;
    }

    /// <summary>
    /// A patient's planned, running and done procedures and the lab samples on their way.
    /// </summary>
    public class ProcedureQueue
    {
        public List<PlannedExaminationState> m_plannedExaminationStates = new List<PlannedExaminationState>();
        public List<PlannedTreatmentState> m_plannedTreatmentStates = new List<PlannedTreatmentState>();
        public List<TreatmentState> m_activeTreatmentStates = new List<TreatmentState>();
        public List<TreatmentState> m_finishedTreatmentStates = new List<TreatmentState>();
        public GameDBPointer<GameDBExamination> m_activeExamination;
        public List<ExaminationState> m_finishedExaminations = new List<ExaminationState>();
        /// <summary>
        /// Entries are entity ID pointers whose entity can be gone, so readers check GetEntity for
        /// null before use.
        /// </summary>
        public List<EntityIDPointer<LabProcedure>> m_labProcedures = new List<EntityIDPointer<LabProcedure>>();

        public LabProcedure GetFirstLabSampleToDeliver()
        {
            return GetFirstLabProcedure(LabProcedureState.SamplingFinished);
        }

        public LabProcedure GetFirstLabProcedureWithResultReady()
        {
            return GetFirstLabProcedure(LabProcedureState.ResultsReady);
        }

        /// <summary>
        /// Scans in list order and returns the first live lab procedure in the given state, so
        /// earlier entries win; returns null for an empty list or when none match.
        /// </summary>
        private LabProcedure GetFirstLabProcedure(LabProcedureState state)
        {
            foreach (EntityIDPointer<LabProcedure> labProcedure in m_labProcedures)
            {
                // Entries whose entity no longer resolves are skipped rather than ending the scan.
                if (labProcedure.GetEntity() != null && labProcedure.GetEntity().m_state.m_labProcedureState == state)
                {
                    return labProcedure.GetEntity();
                }
            }
            return null;
        }

        /// <summary>
        /// Checks finished examinations, then planned ones, then the active one; returns true at
        /// the first match.
        /// </summary>
        public bool IsExaminationDoneOrPlanned(GameDBExamination examination)
        {
            foreach (ExaminationState examinationState in m_finishedExaminations)
            {
                if (examinationState.m_examination == examination)
                {
                    return true;
                }
            }
            foreach (PlannedExaminationState plannedExaminationState in m_plannedExaminationStates)
            {
                if (plannedExaminationState.m_examination == examination)
                {
                    return true;
                }
            }
            // Reached only when neither list matches, so the result here depends on the active
            // examination alone.
            return m_activeExamination == examination;
        }
    }
}
