/*
 * Ambient sound themes, one for comics and one for the lock-picking cases screen.
 */
namespace Assets.Scripts.Game.Sound
{
    public enum SoundAmbients
    {
        Comics,
        UiCasesLockPicking
    }
}
