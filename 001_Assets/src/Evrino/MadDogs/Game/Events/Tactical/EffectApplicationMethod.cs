/*
 * Add uses an effect's Value directly; Multiply uses it as a factor.
 */
namespace Evrino.MadDogs.Game.Events.Tactical
{
	public enum EffectApplicationMethod
	{
		Add,
		Multiply
	}
}
