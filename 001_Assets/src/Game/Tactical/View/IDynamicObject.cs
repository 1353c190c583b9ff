/*
 * Defines the shared contract for objects placed on the tactical field: identity, team, cached
 * entity info, abilities, HUD, shadow receivers and renderer. Position can be set in local space
 * or in ortho space, each with an optional first flag. Abilities run through UseAbility and death
 * through Death, and both return a SequenceOfAction. Die takes the same attack vector but returns
 * nothing.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Game.Tactical.View
{
    public interface IDynamicObject
    {
        int Id { get; }

        TeamId teamId { get; }

        EntityInfoBuffer cacheInfo { get; }

        AbilityManager abilities { get; }

        string DefaultAbilityTemplateId { get; }

        HUDLayout HUD { get; set; }

        Transform transform { get; }

        Transform TargetAim { get; }

        Renderer Renderer { get; }

        Vector3 orthoPosition { get; }

        bool IsDead { get; }

        bool IsEnemy { get; set; }

        bool IsMoving { get; }

        bool IsInactive { get; set; }

        bool Visible { get; set; }

        FastShadowReceiver.InfinitePlaneShadowReceiver receiver { get; set; }

        FastShadowReceiver.LightProjector shadowProjector { get; set; }

        Vector3 GetLocalPosition();

        void SetLocalPosition(Vector3 pos, bool first = false);

        void SetPositionOrtho(Vector3 ortho, bool first = false);

        void UpdateData(EntityInfo data = null);

        void ShowFrame(Color color);

        void HideFrame();

        SequenceOfAction UseAbility(EventWrapper e);

        SequenceOfAction Death(Vector3 vAttak);

        void Die(Vector3 vAttak);

        void OnActionComplete();
    }
}
