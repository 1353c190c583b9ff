/*
 * Owns a character's weapons and drives them through handlers that this code never calls directly.
 * Initialize takes a given list or builds melee and ranged weapons from the character's cached
 * data. AddWeapons then attaches each one to the right hand and subscribes to its shot event.
 * Reload and SwapWeapon return sequences that wait on flags cleared only by OnReloadComplete and
 * OnEquip, so those handlers must fire. ApplyBeforeUsingFunc, ApplyAtTheTimeOfUseFunc and
 * ApplyAfterUsingFunc run once at shot prepare, shot and completion, then are cleared; in a raid
 * the shot handlers do nothing.
 */
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Tactical.View
{
    public class WeaponManager : MonoBehaviour
    {
        protected static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(WeaponManager));

        /// <summary>
        /// Set in Awake from a sibling ICharacter component. Initialize, AddWeapons and
        /// CreateWeapons read it, so they must run after Awake.
        /// </summary>
        private ICharacter owner = null;
        private List<IWeapon> _weapons = new List<IWeapon>();
        /// <summary>
        /// Pending swaps in request order; each OnEquip releases the oldest one.
        /// </summary>
        private Queue<WaitSwap> _waitSwapWeapon = new Queue<WaitSwap>();

        public IWeapon CurrentWeapon { get; private set; }

        private IWeapon nextWeapon;

        /// <summary>
        /// Starts true, so IsShotComplete reports done before any shot. It is cleared at shot start
        /// and set again on completion.
        /// </summary>
        private bool _isShotComplete = true;
        private bool _waitReloadComplete;

        /// <summary>
        /// One-shot hooks: each runs at most once and is then set to null, so callers must assign
        /// it again for every attack.
        /// </summary>
        public System.Action ApplyAtTheTimeOfUseFunc;
        public System.Action ApplyBeforeUsingFunc;
        public System.Action ApplyAfterUsingFunc;

        private bool isInRaid;

        public event System.Action<ICharacter> OnShotCallback;
        public event Action OnStartReload;
        public event Action<ICharacter,bool> OnShowHideWeapon;

        private void Awake()
        {
            owner = GetComponent<ICharacter>();
        }

        public void Initialize(List<IWeapon> weapons = null)
        {
            // Passing null builds the weapons from the owner's data; either way the list is then
            // attached to the hand.
            _weapons = weapons ?? CreateWeapons();
            AddWeapons(_weapons);
        }


        public void VisibilityWeapon(bool value)
        {
            if(CurrentWeapon != null)
                CurrentWeapon.Visible = value;
        }

        public void SetInRaid()
        {
            isInRaid = true;
        }

        public void AddWeapons(List<IWeapon> weapons)
        {
            if (weapons != null)
            {
                _weapons = weapons;

                if (weapons.Count > 0)
                {
                    for (int i = 0; i < weapons.Count; i++)
                    {
                        var weapon = weapons[i];
                        // The pivot offset is added in world space without the hand's rotation,
                        // while pivotRotation is applied on top of the hand's rotation. The weapon
                        // is then parented, which keeps that world pose.
                        weapon.GetTransform().position = owner.holders.RightHand.position + weapon.pivotOffset;
                        weapon.GetTransform().rotation = owner.holders.RightHand.rotation * Quaternion.Euler(weapon.pivotRotation);
                        weapon.GetTransform().parent = owner.holders.RightHand;
                        // Each call adds another subscription, so adding the same weapon twice
                        // raises OnShotCallback twice per shot.
                        weapon.OnShotCallback += OnShot;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the pending at-use hook once, then forwards the shot to this manager's listeners.
        /// In a raid it returns before either, so the hook stays pending.
        /// </summary>
        private void OnShot(ICharacter card)
        {
            if (isInRaid)
                return;

            if (ApplyAtTheTimeOfUseFunc != null)
                ApplyAtTheTimeOfUseFunc();

            ApplyAtTheTimeOfUseFunc = null;

            if (OnShotCallback != null) OnShotCallback(card);
        }

        public IWeapon GetWeaponById(string weaponTemplateId)
        {
            // Returns the first match or null. When two weapons share a template id, the later one
            // is never found.
            return _weapons.FirstOrDefault(i => i.WeponTemplateId == weaponTemplateId);
        }

        /// <summary>
        /// Applies only to non-enemy characters. The icon shows when the weapon can reload and
        /// ShotsLeft is 0, tinted red; with ShotsLeft 2 it is hidden and tinted white.
        /// </summary>
        public void CheckReload(IWeapon weapon)
        {
            if (!owner.IsEnemy)
            {
                if (weapon != null && weapon.IsReloadeble)
                {
                    ChoiceReloadIconColor();


                    if (owner.cacheInfo.ShotsLeft == 0)
                    {
                        owner.HUD.ReloadIconVisible(true);
                    }
                    else
                    {
                        owner.HUD.ReloadIconVisible(false);
                    }
                }
                else
                {
                    owner.HUD.ReloadIconVisible(false);
                }
            }
        }

        private void ChoiceReloadIconColor()
        {
            if (owner.HUD.ReloadIcon != null)
            {
                if (owner.cacheInfo.ShotsLeft == 0)
                {
                    owner.HUD.ReloadIcon.SetIconColor(Color.red);
                }
                else
                {
                    owner.HUD.ReloadIcon.SetIconColor(Color.white);
                }
            }
        }

        public SequenceOfAction Reload(AbilityIsUsedEvent e)
        {
            // Resolves the template id from the ability and hands it to the string overload.
            var weaponId = EventQueueHandler.GetWeaponTemplateId(e.Ability);
            return Reload(weaponId);
        }

        public SequenceOfAction Reload(string weaponTemplateId)
        {
            // Returns an empty sequence when the owner is dead or the current weapon cannot
            // reload. For a living owner, CurrentWeapon must be non-null.
            if (!owner.IsDead && CurrentWeapon.IsReloadeble)
            {
                var list = new SequenceOfAction();

                list.Add(() =>
                {
                    owner.characterAnimation.PlayAnimationReload();
                    ChoiceReloadIconColor();
                    if (owner.HUD.ReloadIcon != null)
                    {
                        owner.HUD.ReloadIcon.Activate();
                    }
                    // Set inside the step rather than when the sequence is built, so the wait
                    // below starts only when the sequence runs; OnReloadComplete clears it.
                    _waitReloadComplete = true;
                    if (OnStartReload != null)
                    {
                        OnStartReload();
                    }

                    return SequenceOfAction.ActionStatus.Next;
                });

                list.Add(SequenceOfAction.While(() => _waitReloadComplete));
                

                list.Add(() =>
                {
                    // The owner is told the action finished only after the reload completion has
                    // been signalled.
                    owner.OnActionComplete();
                    return SequenceOfAction.ActionStatus.Next;
                });
                return list;
            }
            return new SequenceOfAction();
        }

        /// <summary>
        /// Switches immediately without any animation. Unknown ids and the weapon already held are
        /// ignored.
        /// </summary>
        public void SetWeapon(string weaponTemplateId)
        {
            var weapon = GetWeaponById(weaponTemplateId);
            if (weapon != null && weapon != CurrentWeapon)
            {
                CurrentWeapon = weapon;
                owner.characterAnimation.SetController(CurrentWeapon.controller);
                CheckReload(weapon);
            }
        }

        public SequenceOfAction SwapWeapon(string weaponTemplateId)
        {
            var actions = new SequenceOfAction();

            // Each call gets its own WaitSwap that starts ready. When no swap is needed, the wait
            // step passes at once; otherwise the WaitSwap is queued and OnEquip releases it.
            var _wait = new WaitSwap { isReady = true };

            actions.Add(() =>
            {
                var weapon = GetWeaponById(weaponTemplateId);
                if (weapon != null && weapon != CurrentWeapon)
                {
                    _wait.isReady = false;
                    _waitSwapWeapon.Enqueue(_wait);

                    // nextWeapon is applied by OnUnEquip: directly below when nothing is held,
                    // otherwise by a later OnUnEquip call during the swap.
                    nextWeapon = GetWeaponById(weaponTemplateId);

                    if (CurrentWeapon == null)
                    {
                        // With no weapon held there is nothing to put away, so the new weapon
                        // takes effect at once. The queued wait still needs OnEquip to finish.
                        OnUnEquip();
                    }
                    else
                    {
                        owner.characterAnimation.PlaySwapWeapon();
                    }
                    // The reload icon is checked against the incoming weapon before it becomes
                    // current.
                    CheckReload(nextWeapon);
                }
                return SequenceOfAction.ActionStatus.Next;
            });

            actions.Add(SequenceOfAction.While(() => !_wait.isReady));
            
            return actions;
        }
        
        private void OnShotAnimationPrepare()
        {
            if (isInRaid)
                return;

            // Runs the before-use hook once and clears it; in a raid it stays pending.
            if (ApplyBeforeUsingFunc != null)
                ApplyBeforeUsingFunc();

            ApplyBeforeUsingFunc = null;
        }

        private void OnShotAnimationEnd()
        {
            if (isInRaid)
                return;

            // Releases the waiting step in the weapon's Use; CurrentWeapon must be set.
            CurrentWeapon.EndShot();
        }

        private void OnShotAnimationStart()
        {
            if (isInRaid)
                return;

            // Marks the shot in progress until OnShotComplete, then lets the weapon play its flash
            // and raise its shot event.
            _isShotComplete = false;
            CurrentWeapon.StartShot();
        }

        private void OnShotComplete()
        {
            if (isInRaid)
                return;

            // Marks the shot done, then runs the after-use hook once and clears it.
            _isShotComplete = true;
            CurrentWeapon.ShotComplete();

            if (ApplyAfterUsingFunc != null)
                ApplyAfterUsingFunc();

            ApplyAfterUsingFunc = null;
        }

        public bool IsShotComplete()
        {
            return _isShotComplete;
        }

        #region Animation Event Handler

        private void OnUnEquip()
        {
            // Relies on nextWeapon set by SwapWeapon, and switches the animator to the new
            // weapon's controller.
            CurrentWeapon = nextWeapon;
            owner.characterAnimation.SetController(CurrentWeapon.controller);
        }

        private void OnEquip()
        {
            // With overlapping swaps, each call frees one waiter in request order. SnapMesh runs
            // even when nothing was queued.
            if (_waitSwapWeapon.Any())
            {
                var wait = _waitSwapWeapon.Dequeue();

                if (wait != null)
                    wait.isReady = true;
            }

            owner.SnapMesh();
        }

        private void OnHideWeapon()
        {
            if (CurrentWeapon != null)
            { 
                CurrentWeapon.Enable(false);
                if (OnShowHideWeapon != null) OnShowHideWeapon(owner, false);
            }
        }

        private void OnShowWeapon()
        {
            if (CurrentWeapon != null)
            {
                CurrentWeapon.Enable(true);
                // Visibility follows the owner, so a hidden character's weapon stays hidden after
                // being shown.
                CurrentWeapon.Visible = owner.Visible;
                if (OnShowHideWeapon != null) OnShowHideWeapon(owner, true);
            }
        }

        private void OnReloadComplete()
        {
            _waitReloadComplete = false;
        }

        private void OnShellEjection()
        {
            if (CurrentWeapon != null)
                CurrentWeapon.Ejection();
        }

        #endregion

        #region Create Weapons

        protected List<IWeapon> CreateWeapons()
        {
            // Instantiates up to two weapons, melee first and ranged second, from the owner's
            // cached data. Each is disabled until shown, and a missing prefab just leaves that
            // slot out. It reads owner, so it must run after Awake.
            var weapons = new List<IWeapon>();
            
            if (owner.cacheInfo.data.MeleeWeapon != null)
            {
                var prefabPath = TacticalGameInstanceExtend.GetWeaponPrefabPath(
                    TacticalViewInstance.Instance.tacticalGame,
                    owner.cacheInfo.data.MeleeWeapon.TemplateId
                );

                var prefab = TacticalViewInstance.Instance.GetPrefab(prefabPath);
                if (prefab != null)
                {
                    prefab = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

                    var weapon = prefab.GetComponent<IWeapon>();
                    // The template id set here is the key that GetWeaponById, SetWeapon and
                    // SwapWeapon look up.
                    weapon.WeponTemplateId = owner.cacheInfo.data.MeleeWeapon.TemplateId;
                    weapon.owner = owner;
                    weapons.Add(weapon);
                    weapon.Enable(false);
                }
            }

            if (owner.cacheInfo.data.RangedWeapon != null)
            {
                var prefabPath = TacticalGameInstanceExtend.GetWeaponPrefabPath(
                    TacticalViewInstance.Instance.tacticalGame,
                    owner.cacheInfo.data.RangedWeapon.TemplateId
                );

                var prefab = TacticalViewInstance.Instance.GetPrefab(prefabPath);
                if (prefab != null)
                {
                    prefab = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

                    var weapon = prefab.GetComponent<IWeapon>();
                    weapon.WeponTemplateId = owner.cacheInfo.data.RangedWeapon.TemplateId;
                    weapon.owner = owner;
                    weapons.Add(weapon);
                    weapon.Enable(false);
                }
            }

            return weapons;
        }

        #endregion

        
    }

    /// <summary>
    /// A reference type, so the queued instance and the closure in SwapWeapon share one flag that
    /// OnEquip sets.
    /// </summary>
    class WaitSwap
    {
        public bool isReady;
    }
}
