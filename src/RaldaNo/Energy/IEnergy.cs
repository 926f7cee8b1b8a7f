/*
 * An interface in RaldaNo.Energy that declares no members.
 */
namespace RaldaNo.Energy
{
	public interface IEnergy
	{
	}
}
