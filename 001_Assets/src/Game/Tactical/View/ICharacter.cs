/*
 * Defines the contract for a character in the tactical view, extending IDynamicObject with
 * animation, weapons, body holders, targeting and turn state. Movement comes back as a
 * SequenceOfAction built from a path of grid points. Hits, flinches and turns act on an
 * ortho-space position of the attacker. Callers can set status flags such as busy, frozen and
 * locked movement.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Tactical.Controls;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Game.Tactical.View
{
    public interface ICharacter : IDynamicObject
    {
        event OnActionCompleteEvent OnActionCompleteCallback;

        CharacterAnimation characterAnimation { get; }

        WeaponManager weapons { get; }

        BodyHolders holders { get; }

        /// <summary>
        /// Hides the base Renderer with a skinned one; code that holds the object as IDynamicObject
        /// reads the base member instead.
        /// </summary>
        new SkinnedMeshRenderer Renderer { get; }

        ICharacter MyTarget { get; set; }

        Vector3 StartSpawnPosition { get; set; }

        Vector3 targetOrthoPosition { get; set; }

        Transform FakeShadow { get; }

        Mesh GhostMesh { get; }

        int ActionCount { get; set; }

        int TurnCount { get; }

        bool IsBusy { get; set; }

        bool IsFrozen { get; set; }

        bool IsStanned { get; set; }

        bool IsLockMovement { get; set; }

        bool EnableBulletCollider { set; }

        void Hit(Vector3 fromOrtho, DamageType damageType, AttackType attackType);

        void Flinch(Vector3 fromOrtho, DamageType damageType, AttackType attackType, bool rotateToAttaker = true);

        void StopFlinch();

        float TurnImmediately(Vector3 fromOrtho);

        SequenceOfAction.ActionStatus TurnInPlace(float angle);

        SequenceOfAction MoveByPath(List<Point> path, Vector3 nearEnemyOrthoPos);

        void StartTurn();

        void EndTurn();

        void SnapMesh();

        void UpdateStatusEffect();
    }
}
