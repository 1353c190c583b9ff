/*
 * Road choices for the interface, with NotDefine as the default zero value.
 */
namespace Assets.Scripts.Game.Managers.Data
{
    public enum UiRoadType
    {
        NotDefine,
        Road1,
        Road2,
        Road3
    }
}
