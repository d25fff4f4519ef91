/// <summary>
/// Goal types reported by code that names them; the values are the server's "goal_type" codes
/// (Constants.GOALS_DESCRIPTION index + 1).
/// </summary>
public class GoalsTypes
{
	/// <summary>"Have {0} Fish of {1} species in tank {2}": reported with the price and the specie.</summary>
	public const int type_gain_price = data.GoalData.TYPE_HAVE_X_BIRD_Y_SPECIE_Z_CAGE;

	/// <summary>"Have {0} of {1} Fish in tank {2}": reported with the price and the bird id.</summary>
	public const int type_spicific_creature = data.GoalData.TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE;
}
