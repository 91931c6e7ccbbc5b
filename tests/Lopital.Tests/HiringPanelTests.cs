/*
 * Tests the hiring panel through the logistics view. OpenDoctorDeskCard starts a game, switches to
 * logistics and clicks the second workspace button to open the doctor desk's hiring card. It
 * returns the active department's live list of doctor candidates, so tests see that list change.
 * Each test then checks one action against the desk's owner, the panel's visibility or the budget:
 * hiring, closing, rerolling or revealing perks.
 */
using System.Collections.Generic;
using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using Xunit;

public class HiringPanelTests
{
    // The logistics view of the new game, with the hiring card of the doctor's office desk open.
    private static List<Entity> OpenDoctorDeskCard()
    {
        Game.Start(3);
        // Clears the hired character before the card opens, so no earlier hire is recorded.
        HiringManager.Instance.HiredCharacter = null;
        Program.Run("call ViewModeController.SwitchMode LOGISTICS");
        Program.Run("frames 1");
        Program.Run("click LogisticsWorkspacePanelController[1].m_button");
        Program.Run("frames 1");
        // Returned by reference: hiring and rerolling change this same list, and the tests assert
        // on it afterwards.
        return HiringManager.Instance.m_availableCharacters[Hospital.Instance.GetActiveDepartment().GetDepartmentType()].m_availableNormalDoctors;
    }

    [Fact]
    public void HiringFromACardPutsTheCandidateOnTheDesk()
    {
        List<Entity> candidates = OpenDoctorDeskCard();
        Entity candidate = candidates[0];
        TileObject desk = HiringManager.Instance.m_workspace.GetEntity();
        Program.Run("click HiringCardCharacterPanelController[0].m_buttonHire");
        // The hired candidate owns the desk for the day shift, leaves the candidate pool and is
        // counted among the department's doctors.
        Assert.Same(candidate, desk.GetWorkspaceOwner(Shift.DAY));
        Assert.DoesNotContain(candidate, candidates);
        Assert.Contains(candidate, Hospital.Instance.GetActiveDepartment().m_departmentPersistentData.m_doctors.Select(doctor => doctor.GetEntity()));
    }

    [Fact]
    public void CloseHidesThePanelWithItsCardsAndForgetsTheDesk()
    {
        OpenDoctorDeskCard();
        Program.Run("click HiringPanelController.m_buttonClose");
        Assert.False(MonoBehaviour.sm_live.OfType<HiringCardCharacterPanelController>().First().gameObject.activeInHierarchy);
        // Closing the panel hides its cards and clears the workspace pointer.
        Assert.Null(HiringManager.Instance.m_workspace.GetEntity());
    }

    [Fact]
    public void RerollChargesTheAgencyAndReplacesTheCandidates()
    {
        List<Entity> candidates = OpenDoctorDeskCard();
        List<Entity> before = candidates.ToList();
        int balance = Hospital.Instance.m_state.m_budget.m_currentBalance;
        Program.Run("click HiringPanelController.m_buttonReroll");
        // A reroll costs 2500 and refills the list to four candidates, none of whom were offered
        // before.
        Assert.Equal(balance - 2500, Hospital.Instance.m_state.m_budget.m_currentBalance);
        Assert.Equal(4, candidates.Count);
        Assert.Empty(candidates.Intersect(before));
    }

    [Fact]
    public void RevealingPerksChargesOnceAndShowsEveryPerk()
    {
        List<Entity> candidates = OpenDoctorDeskCard();
        int balance = Hospital.Instance.m_state.m_budget.m_currentBalance;
        Program.Run("click HiringPanelController.m_buttonUncoverPerks");
        // Revealing perks costs 1000 in total, not per candidate, and leaves no hidden perks on
        // any candidate.
        Assert.Equal(balance - 1000, Hospital.Instance.m_state.m_budget.m_currentBalance);
        Assert.All(candidates, candidate => Assert.Equal(0, candidate.GetComponent<PerkComponent>().m_perkSet.GetHiddenPerkCount()));
    }
}
