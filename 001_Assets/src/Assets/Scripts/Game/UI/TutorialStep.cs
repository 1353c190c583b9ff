namespace Assets.Scripts.Game.UI
{
    // Steps advance by one (UiTutorial.NextStep), so the reachable steps are consecutive.
    // Case, CaseReward, SquadAddPlaycard, Case2, SquadAddPlaycard2 and ProcessStart name the same
    // steps as the steps they alias; the declaration order (Case2 before CaseBoost, ProcessStart
    // last) makes ToString (the dialogue id) return the step's own name. ProcessStart is
    // CaseUnlock2: the second case's opening starts in it, and its boost button shows from then on.
    // Finished is 22: UiCanvas.ShowTutorial locks the screen only for steps below it.
    public enum TutorialStep
    {
        None,
        Battle1,
        Case,
        CaseUnlock = Case,
        CaseReward,
        CaseGet = CaseReward,
        SquadAddPlaycard,
        GangBane = SquadAddPlaycard,
        Battle2Prepare,
        Battle2,
        CaseUnlock2,
        Case2,
        CaseBoost = Case2,
        GangUpgrade,
        SquadAddPlaycard2,
        GangBola = SquadAddPlaycard2,
        WeaponEquip,
        Battle3,
        GoldCase,
        Garage,
        Comics,
        ComicsEnd,
        EnterName,
        Complete,
        Battle10,
        Battle4_0,
        Battle8,
        Finished,
        GangDrag,
        Battle3PrepareUtility,
        GarageGarage,
        GarageGarage2,
        ProcessStart = CaseUnlock2
    }
}
