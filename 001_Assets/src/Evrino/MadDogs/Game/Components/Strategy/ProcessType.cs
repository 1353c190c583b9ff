/*
 * Several names alias each of the three values, so CaseOpening, Case, OpenCase and Repair cannot
 * be told apart at runtime.
 */
namespace Evrino.MadDogs.Game.Components.Strategy
{
	public enum ProcessType
	{
		CaseOpening = 1,
		Case = CaseOpening,
		OpenCase = CaseOpening,
		Repair = CaseOpening,
		TalentTraining = 2,
		TalentCrafting = TalentTraining,
		RaidMission = 3,
		Raid = RaidMission,
		Mission = RaidMission
	}
}
