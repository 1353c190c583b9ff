/*
 * Names of speech reaction sounds: SpeechReaction_Death and SpeechReaction_Hit_AB.
 */
namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public enum SoundSpeech
	{
		SpeechReaction_Death,
		SpeechReaction_Hit_AB
	}
}
