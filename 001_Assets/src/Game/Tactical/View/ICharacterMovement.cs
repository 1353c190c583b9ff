/*
 * Defines how a moving object is placed and driven across the grid. It keeps current, previous and
 * target ortho positions, moves along an array of path points or rotates in place, and raises step
 * and completion events.
 */
using Game.Tactical.Presentation;
using UnityEngine;

namespace Game.Tactical.View
{
    public interface ICharacterMovement
    {
        event OnStepEvent OnStep;

        event OnMovementComplete OnMovementCompleteCallback;

        Vector3 orthoPosition { get; set; }

        Vector3 prevOrthoPosition { get; set; }

        Vector3 targetOrthoPosition { get; set; }

        bool IsMoving { get; }

        Vector3 GetLocalPosition();

        void SetLocalPosition(Vector3 pos, bool first = false);

        void SetPositionOrtho(Vector3 ortho, bool first = false);

        SequenceOfAction Move(Vector3[] pathpoints, Vector3 nearEnemyTargetOrthoPos);

        SequenceOfAction.ActionStatus Rotate(float angle);

        void DiagonalPosition();
    }
}
