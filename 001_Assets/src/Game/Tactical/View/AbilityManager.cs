/*
 * Manages the ability behaviours of one dynamic object in the tactical view. Awake caches the
 * owner and view instance. Initialize then builds the behaviour list, either from the caller or by
 * cloning a component from each ability's prefab onto the owner, and adds a fallback
 * BaseAbilityBehaviour. The operative methods fan out to behaviours implementing
 * IOperativeAbility, and Use routes an ability event to the behaviour whose template id matches.
 */
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.UI;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Game.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Reflection;

namespace Game.Tactical.View
{
    public class AbilityManager : MonoBehaviour
    {
        private IDynamicObject owner;
        private TacticalViewInstance viewinstance;

        private BaseAbilityBehaviour _dummyAbility;

        /// <summary>
        /// Stays empty until Initialize replaces it, so the operative methods do nothing before
        /// then.
        /// </summary>
        private List<IAbilityBehaviour> customAbilityBehaviour = new List<IAbilityBehaviour>();

        public Ability Current { get; protected set; }
        public AbilityTemplate CurrentTemplate { get; protected set; }

        static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof (AbilityManager));

        private void Awake()
        {
            this.owner = this.GetComponent<IDynamicObject>();
            this.viewinstance = TacticalViewInstance.Instance;
        }

        /// <summary>
        /// Must run after Awake, because building the behaviours and adding the fallback both need
        /// owner and viewinstance. A null argument builds behaviours from the owner's ability data.
        /// </summary>
        public void Initialize(List<IAbilityBehaviour> abilities = null)
        {
            this.customAbilityBehaviour = abilities ?? this.CreateAbilitiesAssets();

           _dummyAbility = this.owner.transform.gameObject.AddComponent<BaseAbilityBehaviour>();
        }

        public void SetCurrentAbility(string abilityId)
        {
            Current = owner.cacheInfo.data.Abilities.FirstOrDefault(a => a.TemplateId == abilityId);

            CurrentTemplate = viewinstance.GetAbilityTemplate(abilityId);

            // If either lookup fails, an error is logged and no UI event is raised, but the null
            // results are still stored in Current and CurrentTemplate.
            if (Current == null || null == CurrentTemplate)
            {
                Log.Error("Ability not found! abilityId=" + abilityId);
            }
            else
            {
                UiManager.RaiseUiEvent(new UiBattleAbilityChangedEvent(owner, Current));
            }
        }

        public void ActivateOperativeAbility()
        {
            var abilities = customAbilityBehaviour.Where(x => x is IOperativeAbility).Select(x => x as IOperativeAbility);
            foreach (var ability in abilities)
            {
                ability.Activate();
            }
        }

        public void DeactivatedOperativeAbility()
        {
            var abilities = customAbilityBehaviour.Where(x => x is IOperativeAbility).Select(x => x as IOperativeAbility);
            foreach (var ability in abilities)
            {
                ability.Deactivate();
            }
        }

        /// <summary>
        /// Stops at the first operative ability that accepts the cell; with no operative abilities
        /// the result is false.
        /// </summary>
        public bool OperativeAbilityCanShotAtCell(Vector3 ortho)
        {
            var abilities = customAbilityBehaviour.Where(x => x is IOperativeAbility).Select(x => x as IOperativeAbility);
            foreach (var ability in abilities)
            {
                if (ability.CanShotAtCell(ortho))
                {
                    return true;
                }
            }

            return false;
        }

        public SequenceOfAction Use(EventWrapper evt)
        {
            var ev = evt.evt as AbilityIsUsedEvent;

            var tempId = ev.AbilityTemplateId;

            var abilityBehaviour = customAbilityBehaviour.FirstOrDefault(x => x.TemplateId == tempId);

            var sequenceOfAction = new SequenceOfAction();

            // A matching behaviour wins. Otherwise the fallback component is used, except for
            // "LastWord", which returns an empty sequence.
            if (abilityBehaviour != null)
            {
                sequenceOfAction.AddRange(abilityBehaviour.Use(evt));
            }
            else if (ev.AbilityTemplateId != "LastWord")
            {
                Log.Warn(tempId + " not found. It uses the BaseAbilityBehaviour");

                sequenceOfAction.AddRange(_dummyAbility.Use(evt));
            }

            return sequenceOfAction;
        }

        protected List<IAbilityBehaviour> CreateAbilitiesAssets()
        {
            var behaviours = new List<IAbilityBehaviour>();

            foreach (var ability in owner.cacheInfo.data.Abilities)
            {
                // Only the first ability with a given template id gets a behaviour. Abilities with
                // no prefab path, no loadable prefab or no IAbilityBehaviour component get none,
                // so Use later falls back for them.
                if (behaviours.Any(x => x.TemplateId == ability.TemplateId)) continue;

                var prefabPath = viewinstance.tacticalGame.GetAbilityPrefabPath(ability.TemplateId);

                if (string.IsNullOrEmpty(prefabPath)) continue;

                var prefab = viewinstance.GetPrefab(prefabPath);

                if (prefab != null)
                {
                    var abilityBehaviour = prefab.GetComponent<IAbilityBehaviour>();

                    if (abilityBehaviour != null)
                    {
                        // The prefab's component is cloned onto the owner, so each unit
                        // initializes its own instance.
                        var ab = this.Copy(abilityBehaviour) as IAbilityBehaviour;
                        ab.Initialize(ability, viewinstance.GetAbilityTemplate(ability.TemplateId).Type);
                        behaviours.Add(ab);
                    }
                    else
                    {
                        Log.Warn("Ability component not found! " + prefab);
                    }
                }
            }

            return behaviours;
        }

        /// <summary>
        /// Adds a component of the source's runtime type to the owner and copies the public field
        /// values across. Properties and non-public fields are not copied, and reference-typed
        /// values are shared with the source.
        /// </summary>
        public Component Copy(IAbilityBehaviour from)
        {
            var type = from.GetType();

            var tar = this.owner.transform.gameObject.AddComponent(type);

            var fields = type.GetFields();
            foreach (var field in fields)
            {
                field.SetValue(tar, field.GetValue(from));
            }

            return tar;
        }
    }
}
