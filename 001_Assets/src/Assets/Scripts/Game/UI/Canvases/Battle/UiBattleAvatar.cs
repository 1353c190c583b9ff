/*
 * Drives one entity's avatar in the battle UI: portrait, hit points, action points, status effect,
 * specialization icon, selection frame and shoot icons. SetPlayCardInfo stores the entity and
 * refreshes every part from it, and later calls such as UpdateHitPoints, UpdateMovePoints,
 * UpdateEffects and Hit read that stored EntityInfo, so it must be set first. OnHitPointsChange is
 * the shared path that switches between the dead and living look, and Hit adds a colour tween on
 * top of it. The notHideTurns flag keeps the action-point label and selection frame shown
 * regardless of selection or points.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.Sound;
using DG.Tweening;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
	public class UiBattleAvatar : UiBattleCanvasElement
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private GameObject selectionFrame;

		[SerializeField]
		private Button button;

		[SerializeField]
		private UiLabel turnPointsLabel;

		[SerializeField]
		private UiIconLabel hitPointsLabel;

		[SerializeField]
		private Image deathImage;

		[SerializeField]
		private Image shootIcon;

        [SerializeField]
		private Image shootDefIcon;

		[SerializeField]
		private GameObject statusEffectBack;

		[SerializeField]
		private Image statusEffectImage;

		[SerializeField]
		private Image specialization;

        /// <summary>
        /// Holds at most one running hit tween; Hit completes it before starting another.
        /// </summary>
        private Tween tweenHitColor;

		public EntityInfo EntityInfo { get; private set; }
		public int Id { get; private set; }
		public bool IsDead { get; set; }
		public TeamId Team { get; private set; }
		public bool IsSelected { get; private set; }
		public bool IsMyTeam { get; private set; }

        private int currentHitPoints;

        /// <summary>
        /// Set by the tutorial check in SetTeam or by HighlightTurnPoints, and read by SetSelection
        /// and UpdateMovePoints.
        /// </summary>
        private bool notHideTurns;

		public void Start()
		{
			// The button is optional; without it the avatar has no click handler.
			if (button != null)
			{
				button.onClick.AddListener(OnAvatarClicked);
			}
		}

		private void OnAvatarClicked()
		{
			SoundManager.PlayUiSound(UiSound.BattleCharacterInfo);
            UiBattle.ShowPlaycardInfo(EntityInfo);
		}

		public void SetSprite(Sprite sprite)
		{
			icon.sprite = sprite;
		}

		public void SetHitPoints(int hp)
		{
			hitPointsLabel.Text = hp.ToString();
		}

		public void SetSelection(bool selection)
		{
			IsSelected = selection;
			selectionFrame.SetActiveFast(IsSelected || notHideTurns);
		}

		public void SetPlayCardInfo(EntityInfo info, bool isMyTeam)
		{
			EntityInfo = info;
			IsMyTeam = isMyTeam;
			Id = info.Playcard.Id;
			Team = info.Team.Id;

			// SetTeam runs last and overwrites IsMyTeam with the same value set above, which
			// UpdateMovePoints has already used.
			SetSpecialization(info.Playcard.TemplateId);
			UpdateEffects();
			UpdateHitPoints();
			UpdateMovePoints();
			SetTeam(isMyTeam);
		}

		public void SetSpecialization(string playcardTemplateId)
		{
			var playcardTemplate = GameData.GetPlaycardTemplate(playcardTemplateId);
			var uiTypeEnum = WeaponsHelper.GetUiEquipmentType(playcardTemplate.WeaponSpecialization);
			specialization.sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(uiTypeEnum);
		}

		public void UpdateHitPoints()
		{
            // The field is updated before the call, so OnHitPointsChange sees a change of zero and
            // only refreshes visuals.
            currentHitPoints = EntityInfo.Health.HitPoints;

			OnHitPointsChange(currentHitPoints);
		}

		/// <summary>
		/// Returns the difference from the stored hit points, for example 10 to 7 returns -3; zero
		/// or less counts as dead.
		/// </summary>
		private int OnHitPointsChange(int value)
		{
			int change = value - currentHitPoints;

			currentHitPoints = value;

			IsDead = currentHitPoints <= 0;

			if (IsDead)
			{
				deathImage.gameObject.SetActiveFast(true);

				// Dead avatars get the grayscale material at 0.4 alpha; the living branch puts
				// back no material and opaque white.
				icon.material = UiResourcesHelper.GetUiGrayscaleMaterial();
				var color = icon.color;
				color.a = 0.4f;
				icon.color = color;

				statusEffectBack.gameObject.Disable();
				hitPointsLabel.gameObject.Disable();
				specialization.gameObject.Disable();
			}
			else
			{
				deathImage.gameObject.SetActiveFast(false);
                icon.material = null;
			    icon.color = Color.white;

				UpdateEffects();

				hitPointsLabel.gameObject.Enable();
				specialization.gameObject.Enable();
				hitPointsLabel.Text = currentHitPoints.ToString();
			}

			return change;
		}

		public void SetTeam(bool isMyTeam)
		{
            // Only in this tutorial step and for this template is notHideTurns set; nothing in
            // SetTeam clears it again.
            if (isMyTeam && UiTutorial.IsTutorial && UiManager.UiTutorial.CurrentStep == TutorialStep.Battle1 && EntityInfo.Playcard.TemplateId == "Barger")
            {
                notHideTurns = true;
            }
	
			IsMyTeam = isMyTeam;

			var color = !isMyTeam ? UiColor.EnemyFrameColor : UiColor.AllyFrameColor;
			hitPointsLabel.IconColor = color;
			selectionFrame.GetComponent<Image>().color = color;
		}

		public void Hit(int hitPointsValue)
		{
		    // Complete moves the old tween to its end, so it cannot overwrite the icon colour
		    // after the new tween starts.
		    if (tweenHitColor != null)
		    {
		        tweenHitColor.Complete();
		    }

            IsDead = hitPointsValue <= 0;

			var change = OnHitPointsChange(hitPointsValue);

		    if (IsDead)
		    {
		        var grayColor = Color.white;
		        grayColor.a = 0.4f;

		        tweenHitColor = DOTween.To(
                    () => Color.white,
                    UpdateHitColor,
                    grayColor,
		            0.5f);
		    }else
			if (change < 0)
			{
                // Damage flashes to the damage colour and back in two yoyo loops of 0.3 seconds;
                // healing does the same, and zero change starts no tween.
                tweenHitColor = DOTween.To(
                    () => Color.white,
                    UpdateHitColor,
                    UiColor.DamageColor,
                    0.3f).SetLoops(2, LoopType.Yoyo);
			}
			else if (change > 0)
			{
                tweenHitColor = DOTween.To(
                    () => Color.white,
                    UpdateHitColor,
                    UiColor.HealColor,
                    0.3f).SetLoops(2, LoopType.Yoyo);
			}
		}

        private void UpdateHitColor(Color value)
        {
            icon.color = value;
        }

		public void UpdateMovePoints()
		{
			// Enemy avatars never show action points.
			if (!IsMyTeam)
			{
				turnPointsLabel.gameObject.Disable();
				return;
			}

			var points = EntityInfo.Activity.ActionPoints;

			turnPointsLabel.Text = points.ToString();

			// At zero points the label hides unless notHideTurns forces it.
			turnPointsLabel.gameObject.SetActiveFast(points > 0 || notHideTurns);
		}

		public void UpdateEffects()
		{
			var effectStatus = UiEffectsHelper.GetPrioritizedEffectStatus(EntityInfo);

            // Normal status hides the effect background; any other status shows the icon chosen by
            // UiEffectsHelper.
            statusEffectBack.gameObject.SetActiveFast(effectStatus != EffectStatus.Normal);

			if (effectStatus != EffectStatus.Normal)
			{
				statusEffectImage.sprite = UiResourcesHelper.LoadStatusEffectIcon(effectStatus);
			}
		}

		public void UpdateShootIcon(bool enoughPointsToShoot, bool underDefense)
		{
			// At most one shoot icon shows: the defense one when underDefense, neither when points
			// are short.
			shootIcon.gameObject.SetActiveFast(enoughPointsToShoot && !underDefense);

            shootDefIcon.gameObject.SetActiveFast(enoughPointsToShoot && underDefense);
		}

        /// <summary>
        /// Returns the action-point label's transform in both cases; false hides label and frame
        /// even when the avatar is selected.
        /// </summary>
        public Transform HighlightTurnPoints(bool b = true)
        {
            notHideTurns = b;
            if (!b)
            {
                turnPointsLabel.gameObject.SetActiveFast(false);
                selectionFrame.SetActiveFast(false);
                return turnPointsLabel.transform;
            }
            turnPointsLabel.gameObject.SetActiveFast(true);
            selectionFrame.SetActiveFast(true);
            return turnPointsLabel.transform;
        }
	}
}
