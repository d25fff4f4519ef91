/*
 * Contract for objects exposing one parameterless Update method.
 */
namespace util
{
	public interface Updateable {
	       void Update();
	}
}
