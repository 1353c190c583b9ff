/*
 * Keeps a snapshot of an entity's hit, armor, action and shot points and its team, copied from
 * EntityInfo, and answers health, armor and movement queries from those numbers.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

public class EntityInfoBuffer
{
    public int HitPoints;
    public int MaxHitPoints;
    public int ArmorPoints;
    public int MaxArmorPoints;
    public int ActionPoints;
    public int ShotsLeft = -1;
    public TeamId teamId;
    public EntityInfo data;

    /// <summary>
    /// Only the components that are present are copied, and a missing one keeps its previous value,
    /// so ShotsLeft stays -1 for an entity never copied with a magazine.
    /// </summary>
    public void Copy(EntityInfo info)
    {
        data = info;
        if (info.Activity != null)
        {
            ActionPoints = info.Activity.ActionPoints;
        }

        if (info.Health != null)
        {
            HitPoints = info.Health.HitPoints;
            MaxHitPoints = info.Health.MaxHitPoints;
        }

        if (info.Armor != null)
        {
            ArmorPoints = info.Armor.ArmorPoints;
            MaxArmorPoints = info.Armor.MaxArmorPoints;
        }

        if (info.WeaponMagazine != null)
        {
            ShotsLeft = info.WeaponMagazine.ShotsLeft;
        }

        if (info.Team != null)
        {
            teamId = info.Team.Id;
        }
    }

    /// <summary>
    /// Re-reads the stored EntityInfo, so it needs a prior Copy.
    /// </summary>
    public void ReUpdate()
    {
        Copy(data);
    }

    /// <summary>
    /// Reads the live Activity component, whereas CanMove and GetMoveRange use the buffered
    /// ActionPoints.
    /// </summary>
    public bool HaveActionPoints()
    {
        return data.Activity != null && data.Activity.ActionPoints > 0;
    }

    public bool CanMove()
    {
        return data.Movement != null && data.Movement.GetMoveRange(ActionPoints) > 0;
    }

    public int GetMoveRange()
    {
        if (data.Movement == null) return 0;
        return data.Movement.GetMoveRange(ActionPoints);
    }

    public int GetHP()
    {
        return HitPoints;
    }

    /// <summary>
    /// Example: 30 of 40 hit points gives 0.75; a MaxHitPoints of 0 gives infinity or NaN, and the
    /// same holds for armor.
    /// </summary>
    public float GetHPPercent()
    {
        return HitPoints / (float) MaxHitPoints;
    }

    public int GetArmor()
    {
        return ArmorPoints;
    }

    public float GetArmorPercent()
    {
        return ArmorPoints / (float) MaxArmorPoints;
    }
}
