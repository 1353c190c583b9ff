/*
 * Defines a weapon held by a character: its animator controller, pivot offsets, damage and attack
 * types, aim transform, and the animator node and layer used for idle and attack. Use returns a
 * SequenceOfAction for a target position, and OnShotCallback passes along an ICharacter.
 */
using System;
using UnityEngine;

namespace Game.Tactical.View
{
    public interface IWeapon
    {
        event Action<ICharacter> OnShotCallback;

        RuntimeAnimatorController controller { get; }
        Vector3 pivotOffset { get; }
        Vector3 pivotRotation { get; }
        DamageType damageType { get; }
        Transform Aim { get; }
        string WeponTemplateId { get; set; }
        ICharacter owner { get; set; }
        bool IsReloadeble { get; }
        bool Visible { get; set; }
        string AttackAimNode { get; }
        int AttackLayer { get; }
        string IdleNode { get; }
        int IdleLayer { get; }

        SequenceOfAction Use(Vector3 targetUnitPos);
        void StartShot();
        void EndShot();
        void ShotComplete();
        void Ejection();
        void Enable(bool value);
        Transform GetTransform();
        AttackType GetAttackType();
    }
}
