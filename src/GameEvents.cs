/// <summary>
/// Game events reported to GoalManager.HandleGoal; each value is the goal type the event moves on.
/// </summary>
public enum GameEvents
{
	BREED_BIRDS_SPECIES = data.GoalData.TYPE_BREED_EXACT_BIRD,
	BREED_BIRDS_COINS = data.GoalData.TYPE_BREED,
	SPIN_ROULETTE_MULTI_BIRD = data.GoalData.TYPE_RESPIN
}
