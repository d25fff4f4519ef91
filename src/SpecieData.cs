/// <summary>
/// One entry of config "specie": the specie's display name and its swim speed factor (1 is
/// normal; the fish AI divides swim times by it).
/// </summary>
public class SpecieData
{
	public string name;
	public float speed = 1f;

	/// <summary>
	/// Goal descriptions format the specie itself, so it prints as its name.
	/// </summary>
	public override string ToString ()
	{
		return name;
	}
}
