/*
 * Plays a chain pull: the owner throws a chain at a target and drags it to a destination while the
 * chain line follows both bodies. Use builds a SequenceOfAction that turns the owner, fires the
 * Throw trigger and then waits on _waitReady. OnSetChain, OnThrowChain, OnDragChain and
 * OnChainComplete set the flags that Update reads each frame. Clearing _waitReady in
 * OnChainComplete is what lets the sequence go on to restore controllers, weapons and HUD. All of
 * them, and Update, do nothing while ActivatedAbility is false.
 */
namespace Game.Tactical.View
{
	using UnityEngine;
	using Evrino.MadDogs;
	using Evrino.MadDogs.Game.Events;
	using System.Linq;
	using Assets.Scripts.Game.Sound;

	public class ChainAbilityBehaviour : BaseAbilityBehaviour
	{
		private static readonly ILog Log = Assets.Plugins.Logs.UnityLogManager.Default.GetLogger(typeof(ChainAbilityBehaviour));

		public GameObject chainPrefab; // префаб цепи.

		/// <summary>
		/// Set by Use and cleared only by OnChainComplete; the While step in the sequence holds
		/// until it is false.
		/// </summary>
		private bool _waitReady = false;

		private IDynamicObject target; // объект притягивания.
		private LineRenderer chain;// визиуал цепи.
		private ICharacter card;

		private Vector3 targetMovePos;
		private Vector3 deftargetPos;

		private float _linkWidth = 0.1f;
		/// <summary>
		/// Drag speed in local units per second; Use divides the pull distance by it to get
		/// _duration.
		/// </summary>
		private float _speed = 4.0f;
		private float _duration = 1.0f;

		/// <summary>
		/// Keeps Start from creating a second chain object.
		/// </summary>
		private bool _isInit = false;
		private bool _useChain = false;
		private bool _isDrag = false;
		/// <summary>
		/// Seconds elapsed in the current drag; reset in Use.
		/// </summary>
		private float _time = 0;
		

		protected override void Awake()
		{
			base.Awake();
			card = GetOwnerAsCharacter();
		}

		protected override void Start()
		{
			base.Start();

			if(!_isInit)
			{
				_isInit = true;
				var ch = Instantiate(chainPrefab, card.holders.RightHand) as GameObject; // создание визуала цепи.
				chain = ch.GetComponent<LineRenderer>();
				chain.SetVertexCount(0);   // на старте он скрыт.
				chain.SetWidth(_linkWidth, _linkWidth); // установить ширину цепи.
			}
		}
	
		public override SequenceOfAction Use(EventWrapper evt)
		{
			var ev = evt.evt as AbilityIsUsedEvent;
			ActivatedAbility = true;

			string id = evt.targetId;
			// The target id is parsed as an int; if no entity has that id, an empty sequence is
			// returned.
			target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id));
			if (target == null)
				return new SequenceOfAction() ;

			ExtractAbilityEffects(evt);

			var targetOrthoPosition = new Vector3().From(ev.TargetPosition);

			_time = 0;
			float angle = 0, torsoAngle = 0;

			_waitReady = true;
	
			// A move event from the owner to this target that is not yet withdrawn supplies the
			// destination, and it is marked withdrawn; without one, the ability's TargetPosition
			// is used.
			var EntityHasMovedEvent = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => !x.isWithdrawn &&  x.evt as EntityHasMovedEvent != null && x.sourceId == Owner.Id.ToString() && x.targetId == id);
			
			if (EntityHasMovedEvent!= null)
			{
				EntityHasMovedEvent.isWithdrawn = true;
				targetMovePos = TileMath.OrthoToUnit(new Vector3().From((EntityHasMovedEvent.evt as EntityHasMovedEvent).NewPosition));
			}
			else
			{
				targetMovePos = TileMath.OrthoToUnit(new Vector3().From(ev.TargetPosition));
			}

			Log.Debug(EntityHasMovedEvent + " " + targetMovePos);
			deftargetPos = target.GetLocalPosition();

			// Example: a 6-unit pull at speed 4 lasts 1.5 seconds, and the texture is tiled 6 /
			// 0.1 = 60 times along the chain.
			_duration = Vector3.Distance(deftargetPos, targetMovePos) / _speed;
			chain.material.SetTextureScale("_MainTex", new Vector2(Vector3.Distance(deftargetPos, targetMovePos) / _linkWidth, 1));
			
			SequenceOfAction seq = new SequenceOfAction();

			seq.Add(PlayUseSound());// звук анимации.

			seq.Add(() => 
			{
				TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(evt.evt as AbilityIsUsedEvent, null, HUDManager.AbilityTypeEffect.Auto);
				TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id.ToString(), false);
				return SequenceOfAction.ActionStatus.Next; 
			});

			seq.Add(() => 
			{
				// The body turns to the angle snapped by SnapNumber to 45°, and the leftover
				// difference is kept in torsoAngle for the next step to apply to the torso.
				angle = TileMath.GetSideAngle(Owner.orthoPosition, targetOrthoPosition, TileMath.Forward);
				torsoAngle = angle - TileMath.SnapNumber(angle, 45f);
				return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45f));	
			});

			seq.Add(() => 
			{
				return card.characterAnimation.RotateTorso(torsoAngle, 0);
			});

			seq.Add(() => 
			{
				PlaySound(SoundAnimations.AbilityChainStart);
				target.IsInactive = true;
				card.characterAnimation.animator.runtimeAnimatorController = _controller;
				card.characterAnimation.animator.SetTrigger("Throw");
				card.weapons.VisibilityWeapon(false);

				return SequenceOfAction.ActionStatus.NextFrame;
			});
			
			// Blocks the sequence until OnChainComplete clears _waitReady.
			seq.Add(SequenceOfAction.While(() => {return _waitReady;}));
			
			seq.Add(() => 
			{
				return card.characterAnimation.RotateTorsoToIdle();
			});

			seq.Add(() => 
			{
				PlaySound(SoundAnimations.AbilityChainEnd);
				card.weapons.VisibilityWeapon(true);
				if(target is ICharacter)
				{
					(target as ICharacter).weapons.VisibilityWeapon(true);
					(target as ICharacter).characterAnimation.SetController((target as ICharacter).weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
				}
				card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
				// The target stays as the owner's target only if it survived.
				card.MyTarget = target.IsDead ? null : target as ICharacter;
				Owner.OnActionComplete();
				card.characterAnimation.IsCaptureTorsoBone = false;
				ActivatedAbility = false;
				target.HUD.Visible = true;
				target.IsInactive = false;

				return SequenceOfAction.ActionStatus.NextFrame;
			
			});

			return seq;
		}

		// Цель выбрана.
		private void OnSetChain()
		{
			// Hides the target's HUD and, for characters, swaps in _targetController, turns it to
			// face the owner and hides its weapons.
			if (!ActivatedAbility) // проверки собственно для этой способности.
				return;

			target.HUD.Visible = false;
			if(target is ICharacter)
			{
				(target as ICharacter).characterAnimation.animator.runtimeAnimatorController = _targetController;//поменять контроллер.
				(target as ICharacter).TurnImmediately(Owner.orthoPosition);
				(target as ICharacter).weapons.VisibilityWeapon(false);
			}
		}

		// Бросок цепи.
		private void OnThrowChain()
		{
			if (!ActivatedAbility) // проверки собственно для этой способности.
				return;

			// Two vertices make the chain visible; Update then sets both ends each frame while
			// _useChain is true.
			chain.SetVertexCount(2);
			_useChain = true;
		}

		// Тянем цпень.
		private void OnDragChain()
		{
			if (!ActivatedAbility) // проверки собственно для этой способности.
				return;

			_isDrag = true;
		}

		// Закончили тянуть цпень.
		private void OnChainComplete()
		{
			if (!ActivatedAbility) // проверки собственно для этой способности.
				return;

			_waitReady = false;
		}

		private void Update()
		{
			if (!ActivatedAbility) // проверки собственно для этой способности.
				return;

			if (_useChain)
			{
				// The chain runs from the owner's left hand to the target's neck, or to its
				// transform for non-characters.
				chain.SetPosition(0, card.holders.LeftHand.position);
				if (target is ICharacter)
					chain.SetPosition(1, (target as ICharacter).holders.Neck.position);
				else chain.SetPosition(1, target.transform.position);
			}
			
			if(_isDrag)
			{
				_time += Time.deltaTime;
				var newPos = target.GetLocalPosition();
				// Vector3.Lerp clamps its fraction to 0–1, so the target stops exactly on
				// targetMovePos; for example, 0.75 s into a 1.5 s pull it is halfway.
				newPos = Vector3.Lerp(deftargetPos, targetMovePos, _time / _duration);
				target.SetLocalPosition(newPos, false);
				// When the pull is complete, _useChain makes the End trigger, hiding the chain and
				// the target's stopGrab trigger run once.
				if(_time / _duration >= 1) // тянуть закончили.
				{
					if(_useChain)
					{
						card.characterAnimation.animator.SetTrigger("End");
						chain.SetVertexCount(0);//спрятать цепь
						if(target is ICharacter)
							(target as ICharacter).characterAnimation.animator.SetTrigger("stopGrab");
						_useChain = false;
					}

					// A character target keeps _isDrag set until its animator is in the "end"
					// state at least 80% of the way through; Mathf.Repeat keeps only the fraction,
					// so a normalizedTime of 2.85 counts as 0.85. Other targets stop at once.
					if(target is ICharacter)
					{
						var info = (target as ICharacter).characterAnimation.animator.GetCurrentAnimatorStateInfo(0);
						if(info.IsName("end") && Mathf.Repeat(info.normalizedTime, 1f) >= .8f)
							_isDrag = false;
					}
					else
						_isDrag = false;
				}
			}
		}
	}
}
