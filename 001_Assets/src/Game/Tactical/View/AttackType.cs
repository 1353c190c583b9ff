namespace Game.Tactical.View
{
    /// <summary>
    /// Attack kinds, ending with Custom.
    /// </summary>
    public enum AttackType
    {
        Attack1,
        Double,
        HitInFace,
        HitInStomach,
        Knockdown,
        ThrowUp,
        Custom
    }
}
