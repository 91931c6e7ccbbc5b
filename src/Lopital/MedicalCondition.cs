using System.Collections.Generic;
using System.Linq;
using GLib;

namespace Lopital
{
    /// <summary>
    /// One symptom of a patient. A hidden symptom is present but not yet discovered; an inactive one
    /// has been treated.
    /// </summary>
    public class Symptom
    {
        public GameDBPointer<GameDBSymptom> m_symptom;
        public bool m_hidden = true;
        public bool m_active = true;
        public bool m_suppressed;
        public bool m_killedPatient;
        /// <summary>
        /// Real seconds the symptom has been getting worse since it began or since its last
        /// collapse was handled.
        /// </summary>
        public float m_worseningTime;

        /// <summary>
        /// The colour of the symptom's danger; a symptom that can make the patient collapse has
        /// the collapse colour.
        /// </summary>
        public static UnityEngine.Color GetSymptomColor(GameDBSymptom symptom)
        {
            if (symptom.CollapseProcedureRef != null)
            {
                return UISettings.Instance.SYMPTOM_COLOR_HAZARD_COLLAPSE;
            }
            switch (symptom.Hazard)
            {
                case SymptomHazard.Low:
                    return UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
                case SymptomHazard.Medium:
                    return UISettings.Instance.SYMPTOM_COLOR_HAZARD_MEDIUM;
                case SymptomHazard.High:
                    return UISettings.Instance.SYMPTOM_COLOR_HAZARD_HIGH;
                default:
                    return UISettings.Instance.SYMPTOM_COLOR_HAZARD_NONE;
            }
        }
    }

    /// <summary>
    /// A condition the known symptoms fit, with its share of all fitting conditions in percent.
    /// </summary>
    public class PossibleDiagnosis
    {
        public GameDBPointer<GameDBMedicalCondition> m_diagnosis;
        public float m_probability;
    }

    /// <summary>
    /// The patient's actual condition, its symptoms as far as they are discovered, and the
    /// diagnosis made from them, which may be wrong.
    /// </summary>
    public class MedicalCondition
    {
        public GameDBPointer<GameDBMedicalCondition> m_gameDBMedicalCondition;
        public GameDBPointer<GameDBMedicalCondition> m_diagnosedMedicalCondition;
        public List<Symptom> m_symptoms = new List<Symptom>();
        public List<PossibleDiagnosis> m_possibleDiagnoses = new List<PossibleDiagnosis>();
        public List<GameDBPointer<GameDBMedicalCondition>> m_wrongDiagnoses;
        public bool m_ambiguous;

        public MedicalCondition()
        {
        }

        public MedicalCondition(GameDBMedicalCondition condition)
        {
            m_gameDBMedicalCondition = condition;
            foreach (var conditionSymptom in condition.Symptoms)
            {
                m_symptoms.Add(new Symptom() { m_symptom = conditionSymptom.GameDBSymptomRef.Entry });
            }
        }

        public bool HasImmobileSymptom()
        {
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_active && (symptom.m_symptom.Entry.PatientMobility == PatientMobility.IMOBILE || symptom.m_symptom.Entry.PatientMobility == PatientMobility.INTUBATED))
                {
                    return true;
                }
            }
            return false;
        }

        public SymptomHazard GetWorstPossibleHazard()
        {
            SymptomHazard worst = SymptomHazard.None;
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_active && symptom.m_symptom.Entry.Hazard > worst)
                {
                    worst = symptom.m_symptom.Entry.Hazard;
                }
            }
            return worst;
        }

        /// <summary>
        /// The worst hazard among the discovered, untreated symptoms; Unknown while nothing is
        /// discovered. With a queue, symptoms already under an active treatment do not count.
        /// </summary>
        public SymptomHazard GetWorstKnownHazard(ProcedureQueue queue)
        {
            SymptomHazard worst = SymptomHazard.Unknown;
            foreach (Symptom symptom in m_symptoms)
            {
                if (!symptom.m_hidden && symptom.m_active && symptom.m_symptom.Entry.Hazard > worst &&
                    (queue == null || !IsGiven(symptom.m_symptom.Entry, queue.m_activeTreatmentStates)))
                {
                    worst = symptom.m_symptom.Entry.Hazard;
                }
            }
            return worst;
        }

        public bool AnySymptomNeedsHospitalization()
        {
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_active && NeedsHospitalization(symptom.m_symptom.Entry))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Treated for the diagnosis: nothing planned any more, and every symptom of the diagnosed
        /// condition that has treatments got one of them (any hospitalization counts for a stay).
        /// </summary>
        public bool HasBeenTreated(ProcedureQueue queue)
        {
            if (m_diagnosedMedicalCondition == null || queue.m_plannedTreatmentStates.Count > 0)
            {
                return false;
            }

            foreach (var conditionSymptom in m_diagnosedMedicalCondition.Entry.Symptoms)
            {
                GameDBSymptom symptom = conditionSymptom.GameDBSymptomRef.Entry;
                if (symptom.Treatments != null && symptom.Treatments.Length > 0 && !IsGiven(symptom, queue.m_activeTreatmentStates) && !IsGiven(symptom, queue.m_finishedTreatmentStates))
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasCriticalHiddenSymptom()
        {
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_hidden && symptom.m_active && symptom.m_symptom.Entry.Hazard == SymptomHazard.High)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasActiveCollapseSymptom()
        {
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_active && symptom.m_symptom.Entry.CollapseProcedureRef != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The condition moves on: a symptom that can make the patient collapse, while neither
        /// treated nor suppressed, gets worse. Hidden, it shows itself after
        /// TWEAKABLE_SYMPTOM_ACTIVATION_HOURS; it makes the patient collapse after
        /// TWEAKABLE_SYMPTOM_COLLAPSE_HOURS; a collapse not handled within
        /// TWEAKABLE_COLLAPSE_DEATH_HOURS more triggers death. The symptom is given out.
        /// </summary>
        public MedicalConditionChange Update(float deltaTime, bool collapsed, out Symptom changed)
        {
            changed = null;
            foreach (Symptom symptom in m_symptoms)
            {
                if (!symptom.m_active || symptom.m_suppressed || symptom.m_symptom.Entry.CollapseProcedureRef == null)
                {
                    continue;
                }

                symptom.m_worseningTime += deltaTime;
                float hours = DayTime.Instance.RealTimeSecondsToIngameTimeHours(symptom.m_worseningTime);
                float collapseHours = Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_SYMPTOM_COLLAPSE_HOURS").Value;
                changed = symptom;
                if (collapsed)
                {
                    if (hours >= collapseHours + Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_COLLAPSE_DEATH_HOURS").Value)
                    {
                        return MedicalConditionChange.DeathTriggered;
                    }
                }
                else if (hours >= collapseHours)
                {
                    return MedicalConditionChange.Collapse;
                }
                else if (symptom.m_hidden && hours >= Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_SYMPTOM_ACTIVATION_HOURS").Value)
                {
                    symptom.m_hidden = false;
                    return MedicalConditionChange.SymptomActivated;
                }
            }
            changed = null;
            return MedicalConditionChange.None;
        }

        public Symptom GetLastCollapseSymptom()
        {
            Symptom last = null;
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_symptom.Entry.CollapseProcedureRef != null)
                {
                    last = symptom;
                }
            }
            return last;
        }

        /// <summary>
        /// The first treatment of the diagnosed main symptom, or null.
        /// </summary>
        public GameDBTreatment GetTreatment()
        {
            if (m_diagnosedMedicalCondition == null)
            {
                return null;
            }

            GameDBSymptom mainSymptom = m_diagnosedMedicalCondition.Entry.GetMainSymptom();
            if (mainSymptom == null || mainSymptom.Treatments == null || mainSymptom.Treatments.Length == 0)
            {
                return null;
            }
            return mainSymptom.Treatments[0].Entry;
        }

        public bool IsKnown(GameDBSymptom gameDBSymptom)
        {
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_symptom == gameDBSymptom && !symptom.m_hidden)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasVisibleSymptom(GameDBSymptom gameDBSymptom)
        {
            return IsKnown(gameDBSymptom);
        }

        public int GetNumberOfHiddenSymptoms()
        {
            return m_symptoms.Count(symptom => symptom.m_hidden);
        }

        /// <summary>
        /// The wrong diagnosis is remembered and dropped, so the patient is diagnosed again.
        /// </summary>
        public void UpdateWrongDiagnosis()
        {
            if (m_wrongDiagnoses == null)
            {
                m_wrongDiagnoses = new List<GameDBPointer<GameDBMedicalCondition>>();
            }
            m_wrongDiagnoses.Add(m_diagnosedMedicalCondition);
            m_diagnosedMedicalCondition = null;
        }

        /// <summary>
        /// Symptoms nothing can discover are the ones the patient complains about.
        /// </summary>
        public void ResolveComplainedAboutSymptoms()
        {
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_symptom.Entry.Examinations == null || symptom.m_symptom.Entry.Examinations.Length == 0)
                {
                    symptom.m_hidden = false;
                }
            }
        }

        /// <summary>
        /// Discovers the hidden symptoms the examination can find; returns how many.
        /// </summary>
        public int RevealSymptoms(GameDBExamination examination)
        {
            int discovered = 0;
            foreach (Symptom symptom in m_symptoms)
            {
                if (symptom.m_hidden && CanDiscover(examination, symptom.m_symptom.Entry))
                {
                    symptom.m_hidden = false;
                    ++discovered;
                }
            }
            return discovered;
        }

        /// <summary>
        /// Every symptom the treatment is listed for stops being active.
        /// </summary>
        public void TreatSymptoms(GameDBTreatment treatment)
        {
            foreach (Symptom symptom in m_symptoms)
            {
                if (IsTreatedBy(symptom.m_symptom.Entry, treatment))
                {
                    symptom.m_active = false;
                }
            }
        }

        /// <summary>
        /// Every condition that has all the known symptoms, and none an examination of the patient
        /// has ruled out, is possible; its share grows with the part of its symptoms that is known.
        /// Likeliest first, ties in database order.
        /// </summary>
        public void UpdatePossibleDiagnoses(Entity patient, bool flag)
        {
            ProcedureQueue queue = patient.GetComponent<ProcedureComponent>().m_state.m_procedureQueue;
            m_possibleDiagnoses.Clear();
            float total = 0f;
            foreach (GameDBMedicalCondition condition in Database.Instance.GetEntries<GameDBMedicalCondition>())
            {
                int known = 0;
                bool fits = true;
                foreach (Symptom symptom in m_symptoms)
                {
                    if (!symptom.m_hidden && !HasSymptom(condition, symptom.m_symptom.Entry))
                    {
                        fits = false;
                    }
                }
                foreach (var conditionSymptom in condition.Symptoms)
                {
                    if (IsKnown(conditionSymptom.GameDBSymptomRef.Entry))
                    {
                        ++known;
                    }
                    else if (IsRuledOut(conditionSymptom.GameDBSymptomRef.Entry, queue))
                    {
                        fits = false;
                    }
                }

                if (fits && known > 0)
                {
                    float share = (float)known / condition.Symptoms.Length;
                    m_possibleDiagnoses.Add(new PossibleDiagnosis() { m_diagnosis = condition, m_probability = share });
                    total += share;
                }
            }

            foreach (PossibleDiagnosis possibleDiagnosis in m_possibleDiagnoses)
            {
                possibleDiagnosis.m_probability = possibleDiagnosis.m_probability * 100f / total;
            }
            m_possibleDiagnoses = m_possibleDiagnoses.OrderByDescending(p => p.m_probability).ToList();
        }

        /// <summary>
        /// An examination that finds the symptom is done (a sample only with its results) and
        /// found nothing.
        /// </summary>
        private static bool IsRuledOut(GameDBSymptom gameDBSymptom, ProcedureQueue queue)
        {
            foreach (ExaminationState examinationState in queue.m_finishedExaminations)
            {
                GameDBExamination examination = examinationState.m_examination.Entry;
                if (CanDiscover(examination, gameDBSymptom) &&
                    (examination.LabTestingExaminationRef == null || queue.m_finishedExaminations.Exists(e => e.m_examination == examination.LabTestingExaminationRef.Entry)))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool HasSymptom(GameDBMedicalCondition condition, GameDBSymptom gameDBSymptom)
        {
            foreach (var conditionSymptom in condition.Symptoms)
            {
                if (conditionSymptom.GameDBSymptomRef.Entry == gameDBSymptom)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CanDiscover(GameDBExamination examination, GameDBSymptom gameDBSymptom)
        {
            if (gameDBSymptom.Examinations != null)
            {
                foreach (var examinationRef in gameDBSymptom.Examinations)
                {
                    if (examinationRef.Entry == examination)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool NeedsHospitalization(GameDBSymptom gameDBSymptom)
        {
            if (gameDBSymptom.Treatments != null)
            {
                foreach (var treatmentRef in gameDBSymptom.Treatments)
                {
                    if (treatmentRef.Entry.TreatmentType == TreatmentType.HOSPITALIZATION)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A symptom is treated by any of its treatments; any hospitalization stands for another.
        /// </summary>
        public static bool IsTreatedBy(GameDBSymptom gameDBSymptom, GameDBTreatment treatment)
        {
            if (gameDBSymptom.Treatments != null)
            {
                foreach (var treatmentRef in gameDBSymptom.Treatments)
                {
                    if (treatmentRef.Entry == treatment || (treatmentRef.Entry.TreatmentType == TreatmentType.HOSPITALIZATION && treatment.TreatmentType == TreatmentType.HOSPITALIZATION))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsGiven(GameDBSymptom gameDBSymptom, List<TreatmentState> treatments)
        {
            foreach (TreatmentState treatmentState in treatments)
            {
                if (IsTreatedBy(gameDBSymptom, treatmentState.m_treatment.Entry))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
