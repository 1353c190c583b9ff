/*
 * Turns tactical battle events into the floating overhead HUD for each unit: ability labels,
 * effect values, hit and miss text, damage numbers, status particles and status idle animations.
 * Awake creates the approve button and fills object pools, and later calls draw from those pools
 * by prefab name. CreateHUD builds a layout for a target and registers it in `_layouts` under the
 * target's transform. Update then moves every registered layout above its target and turns it to
 * face the camera each frame, until DestroyHUD removes it. Event handlers resolve entity IDs
 * through the TacticalViewInstance singleton and push pooled elements onto the target's layout
 * with AddFloatValue.
 */
namespace Game.Tactical.View
{
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Plugins.Logs;
    using Assets.Scripts.Game.Sound;
    using Evrino.MadDogs;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine;

    /// <summary>
    /// Inspector entry that maps an effect attribute to a sprite; when isColorized is false,
    /// CreateFloatElement(EffectAttribute, ...) replaces the requested icon tint with white.
    /// </summary>
    [System.Serializable]
    public class EffectIcons
    {
        public EffectAttribute type;
        public Sprite Icon;
        public bool isColorized = true;
    }

    /// <summary>
    /// Inspector entry that maps a status flag to a sprite; GetStatusIcon returns the first entry
    /// whose type matches.
    /// </summary>
    [System.Serializable]
    public class StatusIcons
    {
        public EffectStatus type;
        public Sprite Icon;
    }

    /// <summary>
    /// Inspector entry that maps an IconType to a sprite; when isColorized is false,
    /// CreateFloatElement(IconType, ...) leaves the icon tint untouched instead of forcing white.
    /// </summary>
    [System.Serializable]
    public class CustomIcons
    {
        public IconType type;
        public Sprite Icon;
        public bool isColorized = true;
    }

    public class HUDManager : MonoBehaviour
    {
        private static readonly ILog Log = Assets.Plugins.Logs.UnityLogManager.Default.GetLogger(typeof(HUDManager));

        /// <summary>
        /// Auto lets ShowAbilityHudInfo pick the label colour from team membership and template
        /// type; Positive and Negative force a green or red background.
        /// </summary>
        public enum AbilityTypeEffect
        {
            Auto,
            Positive,
            Negative
        }

        /// <summary>
        /// iconFontSize is the size for attribute value popups in ShowAppliedEffects;
        /// abilityFontSize is the size for every text-with-background label.
        /// </summary>
        public int iconFontSize = 24;
        public int abilityFontSize = 43;
        public GameObject PositiveVisualEffect_prefab;
        public GameObject NegativeVisualEffect_prefab;
        /// <summary>
        /// GetColorByValue picks positiveValueColor for values of zero or more and
        /// negativeValueColor for values below zero.
        /// </summary>
        public Color positiveValueColor;
        public Color negativeValueColor;
        public HUDElement FloatWithText_prefab;
        public HUDElement FloatWithBackground_prefab;

        /// <summary>
        /// Each list is searched in order with FirstOrDefault, so only the first entry for a given
        /// type counts. A type with no entry makes the matching CreateFloatElement overload return
        /// null.
        /// </summary>
        public List<EffectIcons> effectsIcons = new List<EffectIcons>();
        public List<StatusIcons> statusIcons = new List<StatusIcons>();
        public List<CustomIcons> customIcons = new List<CustomIcons>();
        public GameObject ReloadIcon_prefab;
        public GameObject OverwatchIcon_prefab;
        public GameObject WarningIcon_prefab;
        public GameObject SightIcon_prefab;
        public GameObject CautionIcon_prefab;
        public GameObject ExplosionIcon_prefab;

        /// <summary>
        /// ApproveButton is the prefab; _approveButton is the single instance made in Awake, and
        /// the show and hide calls act only on that instance.
        /// </summary>
        public HUDApproveButton ApproveButton;
        HUDApproveButton _approveButton;

        public HUDLayout HUD_prefab;

        public FireShapeParticles fireStatusEffect_prefab;
        public FireShapeParticles fireStatusEffectContinue_prefab;
        public SmokeShapeParticles poisonedStatusEffect_prefab;
        public FrozenShapeParticles frozenStatusEffect_prefab;

        public HUDSelectionArrow selectionArrow_prefab;

        /// <summary>
        /// Layouts keyed by the target's transform. Dictionary.Add throws if CreateHUD runs twice
        /// for the same target without a DestroyHUD in between.
        /// </summary>
        Dictionary<Transform, HUDLayout> _layouts = new Dictionary<Transform, HUDLayout>();

        /// <summary>
        /// Holds the sound most recently chosen by ShowAbilityLighting.
        /// </summary>
        SoundAnimations sound;

        void Awake()
        {
            // The button is parented to this manager, so the position that ShowApproveButton
            // assigns is local to the manager's transform.
            _approveButton = Instantiate(ApproveButton.gameObject, transform).GetComponent<HUDApproveButton>();
            _approveButton.IsVisible = false;
            // Sets the icon material's "_TexturePower" float to 1 once, at creation.
            _approveButton.icon.material.SetFloat("_TexturePower", 1.0f);

            // Pools are keyed by prefab, and later GetItem calls look them up by prefab name.
            // Floating labels start with 4 items each, ability flashes with 2 and each status
            // particle type with 8.
            Pool.CreatePool(FloatWithText_prefab.gameObject, 4, EmptyActionType.create);
            Pool.CreatePool(FloatWithBackground_prefab.gameObject, 4, EmptyActionType.create);
            Pool.CreatePool(PositiveVisualEffect_prefab.gameObject, 2, EmptyActionType.create);
            Pool.CreatePool(NegativeVisualEffect_prefab.gameObject, 2, EmptyActionType.create);

            Pool.CreatePool(fireStatusEffect_prefab.gameObject, 8, EmptyActionType.create);
            Pool.CreatePool(fireStatusEffectContinue_prefab.gameObject, 8, EmptyActionType.create);
            Pool.CreatePool(poisonedStatusEffect_prefab.gameObject, 8, EmptyActionType.create);
            Pool.CreatePool(frozenStatusEffect_prefab.gameObject, 8, EmptyActionType.create);
        }

        //-------------------------------------------------------------
        public void ShowApproveButton(Vector3 unitPos, bool green)
        {
            // The green flag picks the icon variant, and unitPos is written as a local position
            // under this manager.
            _approveButton.SetIconType(green);
            _approveButton.IsVisible = true;
            _approveButton.transform.localPosition = unitPos;
        }

        public void HideApproveButton()
        {
            _approveButton.IsVisible = false;
        }

        //-------------------------------------------------------------
        public HUDLayout CreateHUD(IDynamicObject target)
        {
            // The layout is created at the origin, then parented to the tactical view. Update
            // keeps it 0.2 above the top of the target's renderer bounds; for example, bounds max
            // y 1.8 gives height 2.0.
            HUDLayout layout = Instantiate(HUD_prefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<HUDLayout>();
            layout.transform.parent = TacticalViewInstance.Instance.transform;
            layout.height = target.Renderer.bounds.max.y + 0.2f;

            // Each of the five standard icons follows the same steps: create it at iconHolder's
            // pose, hide it, parent it to iconHolder and point it back at the layout.
            layout.ReloadIcon = Instantiate(ReloadIcon_prefab.gameObject, layout.iconHolder.position, layout.iconHolder.rotation).GetComponent<HUDReloadIcon>();
            layout.ReloadIcon.IsVisible = false;
            layout.ReloadIcon.transform.parent = layout.iconHolder;
            layout.ReloadIcon.layout = layout;

            layout.OverwatchIcon = Instantiate(OverwatchIcon_prefab.gameObject, layout.iconHolder.position, layout.iconHolder.rotation).GetComponent<HUDElement>();
            layout.OverwatchIcon.IsVisible = false;
            layout.OverwatchIcon.transform.parent = layout.iconHolder;
            layout.OverwatchIcon.layout = layout;

            layout.WarningIcon = Instantiate(WarningIcon_prefab.gameObject, layout.iconHolder.position, layout.iconHolder.rotation).GetComponent<HUDElement>();
            layout.WarningIcon.IsVisible = false;
            layout.WarningIcon.transform.parent = layout.iconHolder;
            layout.WarningIcon.layout = layout;

            layout.SightIcon = Instantiate(SightIcon_prefab.gameObject, layout.iconHolder.position, layout.iconHolder.rotation).GetComponent<HUDSightIcon>();
            layout.SightIcon.IsVisible = false;
            layout.SightIcon.transform.parent = layout.iconHolder;
            layout.SightIcon.layout = layout;

            layout.CautionIcon = Instantiate(CautionIcon_prefab.gameObject, layout.iconHolder.position, layout.iconHolder.rotation).GetComponent<HUDElement>();
            layout.CautionIcon.IsVisible = false;
            layout.CautionIcon.transform.parent = layout.iconHolder;
            layout.CautionIcon.layout = layout;

          
            // Only ExplosiveStuff targets get an explosion icon, which is pushed below the holder
            // to y = -(maxY * 0.5 + 0.3). For example, maxY 1.0 places it at local y -0.8. This
            // localPosition overrides the world position used at creation.
            if (target is ExplosiveStuff)
            {
                layout.ExplosionIcon = Instantiate(ExplosionIcon_prefab.gameObject, layout.transform.position, layout.transform.rotation).GetComponent<HUDElement>();
                layout.ExplosionIcon.IsVisible = false;
                layout.ExplosionIcon.transform.parent = layout.iconHolder;
                var vct = new Vector3(0, 0, 0);
                vct.y = -(target.Renderer.bounds.max.y * 0.5f + 0.3f);
                layout.ExplosionIcon.transform.localPosition = vct;


                layout.ExplosionIcon.layout = layout;
            }

            // Registering the layout here is what lets Update track it. The life element is tinted
            // green for non-enemies and red for enemies.
            _layouts.Add(target.transform, layout);
            var clr = !target.IsEnemy ? UnityEngine.Color.green : UnityEngine.Color.red;
            layout.life.SetIconColor(clr);

            return layout;
        }
        //-------------------------------------------------------------
        public void DestroyHUD(IDynamicObject target, float time = 0.0f)
        {
            // Targets without a layout are ignored. The entry is removed at once, so Update stops
            // moving the layout right away even when time delays the actual Destroy.
            if (_layouts.ContainsKey(target.transform))
            {
                _layouts[target.transform].HideSelectionArrow();
                Destroy(_layouts[target.transform].gameObject, time);
                _layouts.Remove(target.transform);
            }
        }

        //-------------------------------------------------------------
        public void ShowAbilityHudInfo(AbilityIsUsedEvent e, string target_id = null, AbilityTypeEffect typeffect = AbilityTypeEffect.Auto)
        {
            // Returns early, showing nothing, when the event has no template id, no tactical game
            // is loaded, no target id can be found, or the target is missing, hidden or inactive.
            var abilityTemplateId = e.AbilityTemplateId;
            if (string.IsNullOrEmpty(abilityTemplateId))
                return;
            if (TacticalViewInstance.Instance.tacticalGame == null)
            {
                return;
            }

            var template = TacticalViewInstance.Instance.tacticalGame.GameData.GetAbilityTemplate(abilityTemplateId);
            // A target_id passed in by the caller takes priority over the event's own target.
            if (string.IsNullOrEmpty(target_id))
                target_id = EventQueueHandler.GetEntityID(e.Target);
            if (string.IsNullOrEmpty(target_id))
                return;

            // int.Parse throws on a non-numeric id; only null and empty ids were screened out
            // above.
            var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(target_id)) as IDynamicObject;
            // fix crush
            if (null == target || target.Visible == false || target.IsInactive)
            {
                return;
            }

            // isTeamed is true only when the entity behind e.Ability resolves and shares the
            // target's teamId; it stays false when that entity cannot be found.
            bool isTeamed = false;
            var id = EventQueueHandler.GetEntityID(e.Ability);
            if (!string.IsNullOrEmpty(id))
            {
                var ability = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id)) as IDynamicObject;
                if (ability != null)
                    isTeamed = target.teamId == ability.teamId;
            }

            var layout = target.HUD;
            // Only characters with a HUD get a label. In Auto mode the background is green when
            // isTeamed is true or the template type is Buff, and red otherwise. For example, an
            // enemy's Buff on this unit still shows green.
            if (layout != null && target is ICharacter)
            {
                bool isGreen = typeffect == AbilityTypeEffect.Auto
                    ? isTeamed || (template.IsPassive() && isTeamed) || template.Type == AbilityType.Buff
                    : typeffect == AbilityTypeEffect.Positive;
                var color2 = !isGreen ? UnityEngine.Color.red : UnityEngine.Color.green;
                // AbilityName is shown when set; otherwise the template Id is used as the label.
                ShowHudInfo(layout, template.AbilityName ?? template.Id, UnityEngine.Color.white, color2, abilityFontSize);
            }
        }




        #region HUD INFO
        /// <summary>
        /// Wraps a pooled text-with-background element and queues it on the given layout.
        /// </summary>
        public void ShowHudInfo(HUDLayout layout, string text, Color textColor, Color bgColor, int fontSize)
        {
            layout.AddFloatValue(CreateTextWhithBackgroundElement(text, textColor, bgColor, fontSize));
        }

        /// <summary>
        /// Plays a pooled negative or positive flash at the target's position, then the matching
        /// ability sound if the sound system is ready. The id must parse as an integer.
        /// </summary>
        public void ShowAbilityLighting(string id, bool isPositive = false)
        {
            IDynamicObject target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id)) as IDynamicObject;
            // fix crush
            if (null == target || target.Visible == false || target.IsInactive)
            {
                return;
            }

            var Ability_prefab = !isPositive ?
                NegativeVisualEffect_prefab :
                PositiveVisualEffect_prefab;

            var gO = Pool.GetItem(Ability_prefab.name, target.transform.position);
            // The animation sound player receives the enum member's name as the sound key.
            sound = !isPositive ? SoundAnimations.NegativeAbilityAffect : SoundAnimations.PositiveAbilityAffect;
            if (SoundManager.IsReady)
                TacticalViewInstance.Instance.animationSoundPlayer.PlayAnimation(target, sound.ToString());           
        }

        /// <summary>
        /// Shows the value of an applied effect as a floating icon above a visible, active
        /// character, unless one of the suppression rules below matches.
        /// </summary>
        public void ShowAppliedEffects(EffectIsAppliedEvent e)
        {
            var id = EventQueueHandler.GetEntityID(e.Target);
            if (string.IsNullOrEmpty(id))
                return;

            var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id)) as ICharacter;
            // fix crush
            if (null == target)
            {
                return;
            }

            if (target.Visible == false || target.IsInactive)
            {
                return;
            }

            var modificationParentId = EventQueueHandler.GetWeaponModificationTemplateId(e.Source);
            var abilityTemplateId = EventQueueHandler.GetAbilityTemplateId(e.Source);
            var effAttribute = e.Attribute;

            // isWeaponModification is set from the ability template id and isMeleeModification
            // from the weapon modification template id; result marks the popup as suppressed.
            bool isWeaponModification = !string.IsNullOrEmpty(abilityTemplateId);
            bool isMeleeModification = !string.IsNullOrEmpty(modificationParentId);
            bool isMeleeAttack = !string.IsNullOrEmpty(EventQueueHandler.GetWeaponTemplateId(e.Source));
            bool result = isMeleeModification && isWeaponModification;

            // isMeleeOrRange only matters when a modification is present. It is true when a melee
            // weapon gets one of the five melee attributes, or a non-melee weapon gets any other
            // attribute. For example, a ranged weapon with Damage gives false, so the modification
            // name is skipped but the value still shows.
            bool isMeleeOrRange = true;
            if (isMeleeModification)
            {
                bool isMelee = (target.weapons.CurrentWeapon is MeleeWeapon);
                bool isMeleeModificators = e.Attribute == EffectAttribute.Bravery || e.Attribute == EffectAttribute.Accuracy
                                            || e.Attribute == EffectAttribute.CriticalDamage || e.Attribute == EffectAttribute.CriticalPercent || e.Attribute == EffectAttribute.Damage;

                isMeleeOrRange = (isMelee && isMeleeModificators) || ((!isMeleeModificators) && !(isMelee));
            }

            // Further suppression: a weapon source with no modification hides AP, Armor and
            // Initiative changes, and an effect whose source is the target itself hides Energy and
            // AP changes.
            if (isMeleeAttack && !isMeleeModification)
                result |= effAttribute == EffectAttribute.AP || effAttribute == EffectAttribute.Armor || effAttribute == EffectAttribute.Initiative;

            if (EventQueueHandler.GetEntityID(e.Source) == id)
                result |= effAttribute == EffectAttribute.Energy || effAttribute == EffectAttribute.AP;

            // The second clause also drops any effect that a weapon source applies to its own
            // holder without a modification, whatever the attribute.
            if (result || (isMeleeAttack && EventQueueHandler.GetEntityID(e.Source) == id && !isMeleeModification))
                return;

            if (!string.IsNullOrEmpty(modificationParentId))
            {
                if (isMeleeOrRange)
                {
                    var mod = TacticalViewInstance.Instance.GetWeaponModificationTemplate(modificationParentId);
                    target.HUD.AddFloatValue(CreateTextWhithBackgroundElement(mod.Item.DisplayName, Color.white, Color.green, abilityFontSize));
                }
            }


            var clr1 = GetColorByValue(e.Value);
            // The magnitude is formatted with "0.##", and the sign is shown only through colour.
            // For example, -2.5 shows "2.5" in the negative colour and 3.0 shows "3".
            target.HUD.AddFloatValue(CreateFloatElement(effAttribute, (Mathf.Abs(e.Value)).ToString("0.##"), clr1, clr1, iconFontSize));

            // A positive AP change also plays the "SpeechRegenVamp" speech line on the same
            // character.
            if (effAttribute == EffectAttribute.AP && e.Value > 0)
            {
                var originTamplate = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id)) as ICharacter;
                TacticalViewInstance.Instance.speechSoundPlayer.Play("SpeechRegenVamp", originTamplate);
            }
        }

        /// <summary>
        /// The critical label applies only to characters. A non-character target with both flags
        /// set falls through to the miss branch, and the miss sound plays only for non-melee
        /// attacks.
        /// </summary>
        public void ShowWeaponHudInfo(string targetId, bool isCritical, bool isMiss, bool isMelee)
        {
            var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(targetId)) as IDynamicObject;
            if (target != null)
            {
                if (isCritical && target is ICharacter)
                {
                    target.HUD.AddFloatValue(CreateTextWhithBackgroundElement(TacticalViewInstance.Instance.tacticalGame.GameData.LocalizationStrings.BattleCriticalHit(), Color.white, Color.red, abilityFontSize));
                }
                else if (isMiss)
                {
                    target.HUD.AddFloatValue(CreateTextWhithBackgroundElement(TacticalViewInstance.Instance.tacticalGame.GameData.LocalizationStrings.BattleMissed(), Color.white, Color.red, abilityFontSize));

                    if (SoundManager.IsReady && !isMelee)
                        TacticalViewInstance.Instance.hitsSoundPlayer.PlayMiss();
                }
            }
        }

        /// <summary>
        /// Negative attemptedHitValue means damage and positive means healing. A zero or negative
        /// value plays the hit animation toward the source, and both values are added into the
        /// cached stats.
        /// </summary>
        public void VisualizeDamage(string targetId, string changeSource, int attemptedHitValue, int attemptedArmorValue, DamageType damageType, AttackType attackType = AttackType.Attack1, bool playHitAnim = true)
        {
          
            var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(targetId)) as ICharacter;
            IDynamicObject ball = null;
            if (target != null)
            {
                Log.Debug("VisualizeDamage targetId = " + targetId + " current hitpoints=" + target.cacheInfo.HitPoints + " attemptedHitValue = " + attemptedHitValue + " damageType = " + damageType + " attackType = " + attackType);
                if (!string.IsNullOrEmpty(changeSource))
                {
                    ball = TacticalViewInstance.Instance.GetEntityByID(int.Parse(changeSource)) as IDynamicObject;
                    // A character source becomes the target's MyTarget when the two are on
                    // different teams.
                    if (ball is ICharacter)
                    {
                        if (attemptedHitValue <= 0)
                        {
                            if (playHitAnim)
                                target.Hit(ball.orthoPosition, damageType, attackType);
                        }
                        if (ball.teamId != target.teamId)
                        {
                            target.MyTarget = ball as ICharacter;
                        }
                    }
                    else
                    {
                        // A non-character or unresolved source makes the hit animation use the
                        // source's position when it exists, and otherwise the target's own
                        // position.
                        var ballPosition = target.orthoPosition;
                        if (ball != null)
                            ballPosition = ball.orthoPosition;

                        if (attemptedHitValue <= 0)
                        {
                            if (playHitAnim)
                                target.Hit(ballPosition, damageType, attackType);
                        }
                    }
                }


                if (attemptedHitValue > 0)
                {
                    TacticalViewInstance.Instance.speechSoundPlayer.Play("SpeechRegenVamp", target);
                }

                Color clr2;
                // The hit-point popup shows when the hit value is non-zero or the armor value is
                // zero, so a 0/0 call still shows "0" in the positive colour. For example, hit -5
                // with armor -2 shows "5" and "2" in the negative colour and lowers HitPoints by 5
                // and ArmorPoints by 2.
                if (attemptedHitValue != 0 || attemptedArmorValue == 0)
                {
                    clr2 = GetColorByValue(attemptedHitValue);
                    target.HUD.AddFloatValue(CreateFloatElement(EffectAttribute.AP, (Mathf.Abs(attemptedHitValue)).ToString("0.##"), clr2, Color.white));
                    target.cacheInfo.HitPoints += attemptedHitValue;

                    Log.Debug("HitPoints " + target.cacheInfo.HitPoints);

                }
                if (attemptedArmorValue != 0)
                {
                    Color clr1 = GetColorByValue(attemptedArmorValue);
                    target.HUD.AddFloatValue(CreateFloatElement(EffectAttribute.Armor, (Mathf.Abs(attemptedArmorValue)).ToString("0.##"), clr1, Color.white));
                    target.cacheInfo.ArmorPoints += attemptedArmorValue;
                }

                // The cached stats are already updated at this point, so UpdateData and the UI
                // event both see the new hit points; the event also carries the signed change.
                target.UpdateData();
                Assets.Scripts.Game.UI.UiManager.RaiseUiEvent(new Assets.Scripts.Game.Events.UiBattleCharacterGetDamageEvent(target, target.cacheInfo.HitPoints, attemptedHitValue));

                // The body impact sound plays only for damage (hit value below zero), not for
                // healing or zero.
                if(SoundManager.IsReady && attemptedHitValue < 0)
                    TacticalViewInstance.Instance.hitsSoundPlayer.Play(target.transform, Assets.Scripts.Game.Sound.Players.SurfaceType.Body);
            }
        }

        /// <summary>
        /// Compares the old and new status bit flags. Removed effects are torn down first, then
        /// newly added ones get particles and flags, then the idle animation is chosen from the new
        /// status. The entity id must parse as an integer.
        /// </summary>
        public void UpdateStatusEffect(EntityStatusEffectsChangedEvent e)
        {
            EffectStatus origStatus = e.OriginalStatusEffect;
            EffectStatus currentStatus = e.StatusEffect;

            string iD = EventQueueHandler.GetEntityID(e.Entity);
            var dest = TacticalViewInstance.Instance.GetEntityByID(int.Parse(iD)) as ICharacter;
            // fix crush
            if (dest == null)
            {
                return;
            }
            dest.UpdateStatusEffect();



            // When Frozen is cleared, one FrozenShapeParticles child is returned to its pool. When
            // Burning is cleared, every FireShapeParticles child is returned, which covers both
            // the start and continuing fire effects.
            if (TileMath.CheckBit((int)origStatus, (int)EffectStatus.Frozen) && !TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Frozen))
            {
                dest.IsFrozen = false;

                FrozenShapeParticles effect = dest.transform.GetComponentInChildren<FrozenShapeParticles>();
                if (effect != null)
                    Pool.RestoreOrDestroyItem(effect.gameObject);
            }
            if (TileMath.CheckBit((int)origStatus, (int)EffectStatus.Burning) && !TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Burning))
            {
                FireShapeParticles[] effects = dest.transform.GetComponentsInChildren<FireShapeParticles>();
                foreach (FireShapeParticles effect in effects)
                {
                    Pool.RestoreOrDestroyItem(effect.gameObject);
                }
            }
            if (TileMath.CheckBit((int)origStatus, (int)EffectStatus.Stan) && !TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Stan))
            {
                dest.IsStanned = false;
            }
            if (TileMath.CheckBit((int)origStatus, (int)EffectStatus.Poison) && !TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Poison))
            {
                var effect = dest.transform.GetComponentInChildren<SmokeShapeParticles>();
                if (null != effect)
                    Pool.RestoreOrDestroyItem(effect.gameObject);
            }

            // Visibility is rewritten on every call from the current Invisible bit, not only when
            // that bit changes.
            var invisible = TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Invisible);
            dest.Visible = !invisible;


            // Newly burning characters get two pooled fire effects, a start and a continuing one.
            // Each is parented at zero local pose and shaped to the character's renderer.
            if (TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Burning) && !TileMath.CheckBit((int)origStatus, (int)EffectStatus.Burning))
            {
                var effectIcon = Pool.GetItem(fireStatusEffect_prefab.gameObject.name);
                if (effectIcon != null)
                {
                    effectIcon.transform.parent = dest.transform;
                    effectIcon.transform.localPosition = Vector3.zero;
                    effectIcon.transform.localRotation = Quaternion.identity;
                    effectIcon.SetActive(true);

                    var script = effectIcon.GetComponent<FireShapeParticles>();
                    script.SetShape(dest.Renderer);
                }
                // continue animation
                var effectIconCont = Pool.GetItem(fireStatusEffectContinue_prefab.gameObject.name);
                if (effectIconCont != null)
                {
                    effectIconCont.transform.parent = dest.transform;
                    effectIconCont.transform.localPosition = Vector3.zero;
                    effectIconCont.transform.localRotation = Quaternion.identity;
                    effectIconCont.SetActive(true);

                    var script = effectIconCont.GetComponent<FireShapeParticles>();
                    script.SetShape(dest.Renderer);
                }
            }

            if (TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Poison) && !TileMath.CheckBit((int)origStatus, (int)EffectStatus.Poison))
            {
                var effectIcon = Pool.GetItem(poisonedStatusEffect_prefab.gameObject.name);
                if (effectIcon != null)
                {
                    effectIcon.transform.parent = dest.transform;
                    effectIcon.transform.localPosition = Vector3.zero;
                    effectIcon.transform.localRotation = Quaternion.identity;
                    effectIcon.SetActive(true);

                    var script = effectIcon.GetComponent<SmokeShapeParticles>();
                    script.SetShape(dest.Renderer);
                }
            }

            if (TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Frozen) && !TileMath.CheckBit((int)origStatus, (int)EffectStatus.Frozen))
            {
                // GetCurrentStateAndPlay returns layer states that SetAnimationState is given back
                // after baking. BakeMesh snapshots the current skinned pose into a new Mesh, which
                // shapes the ice particles.
                AnimatorLayerState[] state = dest.characterAnimation.GetCurrentStateAndPlay("Base Layer.Idles.IdleAnimation.Frozen.frozen", 0);

                Mesh mesh = new Mesh();
                dest.Renderer.BakeMesh(mesh);

                var effectIcon = Pool.GetItem(frozenStatusEffect_prefab.gameObject.name);
                if (effectIcon != null)
                {
                    effectIcon.transform.parent = dest.transform;
                    effectIcon.transform.localPosition = Vector3.zero;
                    // The frozen effect is turned -90 degrees about X, unlike the fire and smoke
                    // effects, which keep an identity rotation.
                    effectIcon.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
                    effectIcon.SetActive(true);

                    var script = effectIcon.GetComponent<FrozenShapeParticles>();
                    script.SetShape(mesh);
                }

                dest.characterAnimation.SetAnimationState(state);
                dest.IsFrozen = true;
            }
            if (TileMath.CheckBit((int)currentStatus, (int)EffectStatus.Stan) && !TileMath.CheckBit((int)origStatus, (int)EffectStatus.Stan))
            {
                dest.IsStanned = true;
            }
            // Falls back to the current idle, unless the status has just returned to Normal, in
            // which case the fallback is None.
            IdleType defIdle = dest.characterAnimation.GetIdle();
            if (origStatus != EffectStatus.Normal && currentStatus == EffectStatus.Normal)
            {
                defIdle = IdleType.None;
            }

            dest.characterAnimation.PlayIdle(EffectStatusToIdleType(currentStatus, defIdle));

            // When the status change came from a weapon modification, its display name is shown on
            // a red background.
            string modificationParentId = EventQueueHandler.GetWeaponModificationTemplateId(e.ChangeSource);
            if (!string.IsNullOrEmpty(modificationParentId))
            {
                WeaponModificationTemplate mod = TacticalViewInstance.Instance.GetWeaponModificationTemplate(modificationParentId);
                if (mod != null)
                {
                    ShowHudInfo(dest.HUD, mod.Item.DisplayName, Color.white, Color.red, abilityFontSize);
                }
            }
        }


        /// <summary>
        /// Maps status flags to an idle in priority order Frozen, Stan, Poison, Burning; for
        /// example, Frozen with Burning gives Frozen. With none of these bits set, it returns
        /// defIdle.
        /// </summary>
        private IdleType EffectStatusToIdleType(EffectStatus status, IdleType defIdle = IdleType.None)
        {
            if (TileMath.CheckBit((int)status, (int)EffectStatus.Frozen))
            {
                return IdleType.Frozen;
            }
            if (TileMath.CheckBit((int)status, (int)EffectStatus.Stan))
            {
                return IdleType.Stan;
            }
            if (TileMath.CheckBit((int)status, (int)EffectStatus.Poison))
            {
                return IdleType.Cough;
            }
            if (TileMath.CheckBit((int)status, (int)EffectStatus.Burning))
            {
                return IdleType.Burn;
            }
            return defIdle;
        }


        //-------------------------------------------------------------
        public HUDElement CreateFloatElement(EffectAttribute effect, string value, Color textColor, Color iconColor, int fontSize = 24)
        {
            EffectIcons effectIcon = GetEffectIcon(effect);
            if (effectIcon == null)
                return null;
            if (!effectIcon.isColorized)
                iconColor = Color.white;
            return CreateFloatElement(effectIcon.Icon, value, textColor, iconColor, fontSize);

        }

        public HUDElement CreateFloatElement(Sprite icon, string value, Color textColor, Color iconColor, int fontSize = 24)
        {
            // Takes a pooled text element, sets its sprite, tints, text and size, and returns it
            // with IsVisible false.
            GameObject item = Pool.GetItem(FloatWithText_prefab.gameObject.name, Vector3.zero, Quaternion.identity);
            HUDElement script = item.GetComponent<HUDElement>();
            script.icon.sprite = icon;
            script.SetIconColor(iconColor);
            script.SetTextColor(textColor);
            script.SetText(value);
            script.SetFontSize(fontSize);
            script.IsVisible = false;

            return script;
        }

        public HUDElement CreateFloatElement(IconType type, string value, Color textColor, Color iconColor, int fontSize = 24)
        {
            // Unlike the EffectAttribute overload, a non-colorized entry skips SetIconColor
            // entirely rather than setting white.
            CustomIcons effectIcon = customIcons.FirstOrDefault(x => x.type == type);
            if (effectIcon == null)
                return null;

            GameObject item = Pool.GetItem(FloatWithText_prefab.gameObject.name, Vector3.zero, Quaternion.identity);
            HUDElement script = item.GetComponent<HUDElement>();
            script.icon.sprite = effectIcon.Icon;
            if (effectIcon.isColorized)
                script.SetIconColor(iconColor);
            script.SetTextColor(textColor);
            script.SetText(value);
            script.SetFontSize(fontSize);
            script.IsVisible = false;

            return script;
        }


        /// <summary>
        /// For this element the icon colour acts as the background tint; callers pass red or green
        /// here.
        /// </summary>
        public HUDElement CreateTextWhithBackgroundElement(string value, Color textColor, Color iconColor, int fontSize = 43)
        {
            GameObject item = Pool.GetItem(FloatWithBackground_prefab.gameObject.name, Vector3.zero, Quaternion.identity);
            HUDElement script = item.GetComponent<HUDElement>();
            script.SetIconColor(iconColor);
            script.SetTextColor(textColor);
            script.SetText(value);
            script.SetFontSize(fontSize);
            script.IsVisible = false;

            return script;
        }

        //-------------------------------------------------------------
        public Color GetColorByValue(float value)
        {
            // Zero counts as positive.
            return (value >= 0) ? positiveValueColor : negativeValueColor;
        }

        public EffectIcons GetEffectIcon(EffectAttribute effect)
        {
            return effectsIcons.FirstOrDefault(x => x.type == effect);
        }

        public StatusIcons GetStatusIcon(EffectStatus status)
        {
            return statusIcons.FirstOrDefault(x => x.type == status);
        }
        #endregion

        //-------------------------------------------------------------
        void Update()
        {
            // Each frame, every layout takes its target's local x and z and its own stored height
            // for y. It also copies the main camera's rotation so it faces the viewer.
            foreach (var kp in _layouts)
            {

                Vector3 pos = kp.Key.localPosition;
                pos.y = kp.Value.height;
                kp.Value.transform.localPosition = pos;
                kp.Value.transform.rotation = TacticalViewInstance.Instance.cameraController.mainCamera.transform.rotation;
            }
        }
    }
}
