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
        DailyCase,
        Gold,
        GoldenKey,
        Key,
        KeyRaid,
        VipRaid
    }
}
