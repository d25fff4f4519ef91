/*
 * Plain named holder of float egg probabilities, with no parsing logic.
 */
namespace data
{
	public class BreedProbability
	{
		public string name;
		public float eggColoredProb1;
		public float eggColoredProb2;
		public float eggColoredProb3;
		public float eggParentProb;
	}
}
