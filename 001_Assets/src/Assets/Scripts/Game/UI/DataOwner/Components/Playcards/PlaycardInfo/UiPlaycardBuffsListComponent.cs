/*
 * Builds a playcard's buff icons from pooled copies of a UiBuffComponent prototype. The effect
 * overload of SetBuff branches on the source identity type and loads the matching template from
 * game data. It then hands that template to a pooled icon, along with the canvas UiManager the
 * icon needs for its click popups. The status overload shows a status icon in a given colour.
 * Ability effects are filtered, and car effects collect the granted abilities whose use condition
 * currently holds.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo
{
	public class UiPlaycardBuffsListComponent : UiDataOwnerComponent
	{

		[SerializeField]
		private UiBuffComponent buffImage;

		[SerializeField]
		private IdentityType identityType;

        [SerializeField]
        private bool showStatusEffects;

		/// <summary>
		/// Both SetBuff overloads take the next pooled element, so buffsPool must exist before
		/// either one runs.
		/// </summary>
		private UiPool<UiBuffComponent> buffsPool;

        /// <summary>
        /// A car's granted ability is considered only if its id is already in this list.
        /// </summary>
        private List<string> addedAbilities = new List<string>();

		private void SetBuff(Evrino.MadDogs.GameParameters.EffectStatus effectStatus, UnityEngine.Color color) 
		{
			var buff = buffsPool.GetNextElement();
			buff.UiManager = DataOwner.Canvas.UiManager;
			buff.SetStatusEffect(effectStatus, color);
        }

        private void SetBuff(Effect effect, Identity source, UiPlaycardDataOwner dataOwner)
		{
            // Ability effects with a non-public description, or whose template id contains Car or
            // Talent, add no icon, so the pool does not advance for them. Source types not handled
            // below add nothing.
            if (source.Type == IdentityType.Ability)
		    {
                    var template = dataOwner.GameData.GetAbilityTemplate(source.TemplateId);
					// Убираем из списка некоторые способности
					if (template.DescriptionVisibility == AbilityTemplateDescriptionVisibility.Public && !template.Id.Contains("Car") && !template.Id.Contains("Talent"))
					{
                        var buff = buffsPool.GetNextElement();
                        buff.UiManager = dataOwner.Canvas.UiManager;
                        buff.SetEffect(effect, template);
                    }
		    }
            else if (source.Type == IdentityType.WeaponModification)
            {
				
                var template = dataOwner.GameData.GetWeaponModificationTemplate(source.TemplateId);
				var buff = buffsPool.GetNextElement();
                buff.UiManager = dataOwner.Canvas.UiManager;
                buff.SetEffect(effect, template);
            }
            else if (source.Type == IdentityType.Car)
            {
                
                var template = dataOwner.GameData.GetCarTemplate(source.TemplateId);
                var carStartingAbilities = template.GrantedAbilities;
                List<string> abilitiesToBeAdded = new List<string>();

                // For each granted car ability listed in addedAbilities, the matching ability on
                // the entity is found and its use condition is checked. For example, if A and B
                // are granted, only A is listed and A's condition holds, the popup list is [A].
                foreach (var carAbility in carStartingAbilities)
				{
                    if(addedAbilities.Contains(carAbility.Id))
                    { 

                        var ability = dataOwner.EntityInfo.Abilities.FirstOrDefault(a => a.TemplateId == carAbility.Id);
                        AbilityContext abilityContext = new AbilityContext(ability, carAbility, dataOwner.EntityInfo);
                        var condition = carAbility.CheckUseCondition(abilityContext);
                        if (condition)
                        {
                            abilitiesToBeAdded.Add(carAbility.Id);
                        }
                    }
				}
                // A car effect gets an icon even when no granted ability qualifies; its list is
                // then empty.
                var buff = buffsPool.GetNextElement();
                buff.UiManager = dataOwner.Canvas.UiManager;
                buff.SetEffect(effect, template, abilitiesToBeAdded);
            }
            else if(source.Type == IdentityType.Talent)
            {
                var template = dataOwner.GameData.GetTalentTemplate(source.TemplateId);
                var buff = buffsPool.GetNextElement();
                buff.UiManager = dataOwner.Canvas.UiManager;
                buff.SetEffect(effect, template);
            }
            else if (source.Type == IdentityType.Playcard)
            {
                var template = dataOwner.GameData.GetPlaycardTemplate(source.TemplateId);
                var buff = buffsPool.GetNextElement();
                buff.UiManager = dataOwner.Canvas.UiManager;
                buff.SetEffect(effect, template);
            }
        }
	}
}
