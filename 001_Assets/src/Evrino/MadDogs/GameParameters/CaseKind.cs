/*
 * Case categories; DailyCase is an alias with the value of Daily.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum CaseKind
    {
        Simple,
        Daily,
        StarCase,
        Premium,
        Mysterious,
        Chance,
        Gold,
        GoldenKey,
        Key,
        KeyRaid,
        VipRaid,
        DailyCase = Daily
    }
}
