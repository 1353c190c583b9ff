/*
 * Shows up to four characters from playcards on the raid road, each in one of four slots with a
 * weapon in hand and a slot-specific animator. Init binds slot indices to transforms and animator
 * controllers, and LoadAssets collects the character and weapon prefab paths and loads their
 * bundles. PlaceCharacter, called per card, then takes a random free slot, creates or reuses the
 * character, and lets AddWeapon attach the weapon and SetAnimationType choose the controller.
 * TurnOffCharacters hides the placed characters, and OnDestroy destroys them and unloads the
 * bundles.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;

using Game.Tactical.View;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using Assets.Scripts.Game.UI.Common;

using Assets.Scripts.Game.Sound;

using Evrino.MadDogs.GameParameters;

using PlaycardTemplate = Evrino.MadDogs.GameParameters.PlaycardTemplate;

namespace Game.UI.Road
{

    public class RaidVisuals : MonoBehaviour
    {
        [SerializeField]
        private GameObject leftCharacterPlace;

        [SerializeField]
        private GameObject rightCharacterPlace;

        [SerializeField]
        private GameObject topCharacterPlace;

        [SerializeField]
        private GameObject middleCharacterPlace;

        [SerializeField]
        private RuntimeAnimatorController leftPistolAnimator;

        [SerializeField]
        private RuntimeAnimatorController rightPistolAnimator;

        [SerializeField]
        private RuntimeAnimatorController middlePistolAnimator;

        [SerializeField]
        private RuntimeAnimatorController topPistolAnimator;

        [SerializeField]
        private RuntimeAnimatorController leftMachineGunAnimator;

        [SerializeField]
        private RuntimeAnimatorController rightMachineGunAnimator;

        [SerializeField]
        private RuntimeAnimatorController middleMachineGunAnimator;

        [SerializeField]
        private RuntimeAnimatorController topMachineGunAnimator;

        [SerializeField]
        private RuntimeAnimatorController leftShotGunAnimator;

        [SerializeField]
        private RuntimeAnimatorController rightShotGunAnimator;

        [SerializeField]
        private RuntimeAnimatorController middleShotGunAnimator;

        [SerializeField]
        private RuntimeAnimatorController topShotGunAnimator;

        [SerializeField]
        private RuntimeAnimatorController leftSniperAnimator;

        [SerializeField]
        private RuntimeAnimatorController rightSniperAnimator;

        [SerializeField]
        private RuntimeAnimatorController middleSniperAnimator;

        [SerializeField]
        private RuntimeAnimatorController topSniperAnimator;

        /// <summary>
        /// Slot index to slot transform: 0 left, 1 right, 2 top, 3 middle, filled by Init.
        /// </summary>
        private Dictionary<int, Transform> places = new Dictionary<int, Transform>();
        /// <summary>
        /// Each animator dictionary maps the same slot indices to the controller for that weapon
        /// class at that position.
        /// </summary>
        private Dictionary<int, RuntimeAnimatorController> runtimeAnimatorControllersPistol = new Dictionary<int, RuntimeAnimatorController>();
        private Dictionary<int, RuntimeAnimatorController> runtimeAnimatorControllersMachineGun = new Dictionary<int, RuntimeAnimatorController>();
        private Dictionary<int, RuntimeAnimatorController> runtimeAnimatorControllersShotGun = new Dictionary<int, RuntimeAnimatorController>();
        private Dictionary<int, RuntimeAnimatorController> runtimeAnimatorControllersSniper = new Dictionary<int, RuntimeAnimatorController>();
        /// <summary>
        /// Slot indices not yet taken; GetPlaceIndex removes from it and only Init refills it.
        /// </summary>
        private List<int> free = new List<int>();
        /// <summary>
        /// Every placed character transform, walked by TurnOffCharacters and destroyed in
        /// ResetCharacters.
        /// </summary>
        private List<Transform> characters = new List<Transform>();

        /// <summary>
        /// Characters and weapons already instantiated, keyed by playcard template id, so placing
        /// the same template again reuses the object instead of instantiating a new one.
        /// </summary>
        private Dictionary<string, GameObject> loadedChars = new Dictionary<string, GameObject>();
        private Dictionary<string, GameObject> loadedWeapons = new Dictionary<string, GameObject>();

        /// <summary>
        /// Asset paths gathered by LoadAssets; ResetCharacters unloads the bundles that contain
        /// them.
        /// </summary>
        private List<string> assets = new List<string>();

        /// <summary>
        /// Must run before PlaceCharacter: it refills free with 0 to 3 and binds each slot index to
        /// its transform and animators. Top is index 2 and middle is 3 in every dictionary.
        /// </summary>
        public void Init()
        {
            this.free.Clear();
            this.places.Clear();
            for (int i = 0; i < 4; i++)
            {
                this.free.Add(i);
            }
            places[0] = leftCharacterPlace.transform;
            places[1] = rightCharacterPlace.transform;
            places[2] = topCharacterPlace.transform;
            places[3] = middleCharacterPlace.transform;
            runtimeAnimatorControllersPistol[0] = leftPistolAnimator;
            runtimeAnimatorControllersPistol[1] = rightPistolAnimator;
            runtimeAnimatorControllersPistol[2] = topPistolAnimator;
            runtimeAnimatorControllersPistol[3] = middlePistolAnimator;

            runtimeAnimatorControllersMachineGun[0] = leftMachineGunAnimator;
            runtimeAnimatorControllersMachineGun[1] = rightMachineGunAnimator;
            runtimeAnimatorControllersMachineGun[2] = topMachineGunAnimator;
            runtimeAnimatorControllersMachineGun[3] = middleMachineGunAnimator;

            runtimeAnimatorControllersShotGun[0] = leftShotGunAnimator;
            runtimeAnimatorControllersShotGun[1] = rightShotGunAnimator;
            runtimeAnimatorControllersShotGun[2] = topShotGunAnimator;
            runtimeAnimatorControllersShotGun[3] = middleShotGunAnimator;

            runtimeAnimatorControllersSniper[0] = leftSniperAnimator;
            runtimeAnimatorControllersSniper[1] = rightSniperAnimator;
            runtimeAnimatorControllersSniper[2] = topSniperAnimator;
            runtimeAnimatorControllersSniper[3] = middleSniperAnimator;
        }

        /// <summary>
        /// Hides the characters but keeps them in characters and in the caches, so a later
        /// PlaceCharacter for the same template enables the hidden object again.
        /// </summary>
        public void TurnOffCharacters()
        {
            var k = this.characters.Count;
            for (int i = 0; i < k; i++)
            {
                if (this.characters[i] != null)
                {
                    this.characters[i].gameObject.Disable();
                }
            }
        }

        private void OnDestroy()
        {
            this.ResetCharacters();
        }

        /// <summary>
        /// Destroys every placed character, empties both caches, then unloads the bundles found for
        /// the recorded asset paths, passing true to Unload.
        /// </summary>
        private void ResetCharacters()
        {
            {
                var k = this.characters.Count;
                for (int i = 0; i < k; i++)
                {
                    if (this.characters[i] != null)
                    {
                        GameObject.Destroy(this.characters[i].gameObject);
                    }
                }
                this.characters.Clear();
                this.loadedChars.Clear();
                this.loadedWeapons.Clear();
                AssetBundle[] bundles = AssetBundlesManager.FindBundlesWithAsset(this.assets.ToArray());
                string[] bundlePaths = bundles.Select(x => x.name).ToArray();
                AssetBundlesManager.Unload(bundlePaths, true);
            }
        }

        /// <summary>
        /// Call before PlaceCharacter: for each card it records the character prefab path and,
        /// where one resolves, the weapon prefab path, then starts loading the bundles holding them
        /// and returns that load's progress. Cards with an empty prefab path add nothing, and paths
        /// accumulate across calls.
        /// </summary>
        public UnityWebRequestProgress LoadAssets(GameData gameData, StrategyHelpers strategyHelpers, PlaycardComponent[] data, Transform parent)
        {
            foreach (var card in data)
            {
                string path = gameData.GetPlaycardTemplate(card.TemplateId).Prefab.FullPath;

                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }
                assets.Add(path);

                // A weapon id of 0 resolves to the specialization's default weapon, so a card with
                // nothing equipped can still add a weapon path.
                WeaponTemplate weapon = this.GetWeaponTemplate(gameData, gameData.GetPlaycardTemplate(card.TemplateId), card.RangeWeaponItemId, strategyHelpers);
                if (weapon != null && weapon.Prefab != null)
                {
                    assets.Add(weapon.Prefab.FullPath);
                }
            }

            return AssetBundlesManager.LoadBundlesWithAssets(assets.ToArray());
        }

        /// <summary>
        /// Creates or reuses the card's character in a random free slot, parents it there with zero
        /// local position and unit scale, then arms and animates it through AddWeapon. Each call
        /// takes one slot, so more than four calls after Init leave free empty and GetPlaceIndex
        /// throws.
        /// </summary>
        public void PlaceCharacter(GameData gameData, PlaycardComponent data, Transform parent, StrategyHelpers strategyHelpers)
        {
            string path = gameData.GetPlaycardTemplate(data.TemplateId).Prefab.FullPath;

            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            GameObject prefab = this.GetPrefab(path);
            if (prefab == null)
            {
                return;
            }
            // The slot is taken before the cache lookup, so a reused character is moved to the
            // newly chosen slot.
            int index = this.GetPlaceIndex();
            Transform place = places[index];
            GameObject charObj = null;


            if (loadedChars.ContainsKey(data.TemplateId))
            {
                charObj = loadedChars[data.TemplateId];
                charObj.Enable();
            }
            else
            {
                // Spawned at the slot's pose, then parented and reset to the slot's local origin
                // below.
                charObj = GameObject.Instantiate(prefab, place.position, place.rotation) as GameObject;
                loadedChars.Add(data.TemplateId, charObj);
            }

            if (charObj == null)
            {
                return;
            }

            charObj.name = data.TemplateId;
            this.characters.Add(charObj.transform);
            charObj.transform.SetParent(place);
            charObj.transform.localScale = Vector3.one;
            charObj.transform.localPosition = Vector3.zero;
            this.AddWeapon(gameData, data, charObj, index, strategyHelpers);
        }

        /// <summary>
        /// Picks uniformly among the remaining slots and removes the pick, e.g. free [0, 2, 3] with
        /// r = 1 returns 2 and leaves [0, 3].
        /// </summary>
        private int GetPlaceIndex()
        {
            int r = UnityEngine.Random.Range(0, this.free.Count);
            int index = this.free[r];
            this.free.Remove(index);
            return index;
        }

        /// <summary>
        /// A weapon id of 0 means no item is equipped, so the specialization's default weapon is
        /// used. An unknown template gives null, and callers check for it before reading Prefab.
        /// </summary>
        private Evrino.MadDogs.GameParameters.WeaponTemplate GetWeaponTemplate(Evrino.MadDogs.GameParameters.GameData gameData, Evrino.MadDogs.GameParameters.PlaycardTemplate playcardTemplate, int weaponId, StrategyHelpers strategyHelpers)
        {
            var weaponTemplate = default(Evrino.MadDogs.GameParameters.WeaponTemplate);
            if (weaponId == 0)
            {
                // Pistols, automatic pistols, assault rifles and SMGs all share the default pistol
                // weapon; a specialization not listed here throws.
                switch (playcardTemplate.WeaponSpecialization)
                {
                    case Evrino.MadDogs.GameParameters.WeaponType.Pistol:
                    case Evrino.MadDogs.GameParameters.WeaponType.AutomaticPistol:
                    case Evrino.MadDogs.GameParameters.WeaponType.DoubleAutomaticPistol:
                    case Evrino.MadDogs.GameParameters.WeaponType.AssaultRifle:
                    case Evrino.MadDogs.GameParameters.WeaponType.Smg:
                        {
                            weaponTemplate = gameData.BattleSettings.DefaultPistolWeapon;
                            break;
                        }

                    case Evrino.MadDogs.GameParameters.WeaponType.MachineGun:
                        {
                            weaponTemplate = gameData.BattleSettings.DefaultMachineGunWeapon;
                            break;
                        }

                    case Evrino.MadDogs.GameParameters.WeaponType.Shotgun:
                        {
                            weaponTemplate = gameData.BattleSettings.DefaultShotgunWeapon;
                            break;
                        }

                    case Evrino.MadDogs.GameParameters.WeaponType.Sniper:
                        {
                            weaponTemplate = gameData.BattleSettings.DefaultSniperWeapon;
                            break;
                        }

                    default:
                        throw new ArgumentOutOfRangeException();
                }

            }
            else
            {
                Evrino.MadDogs.Game.Components.Strategy.WeaponComponent weaponComponent = strategyHelpers.Items.GetWeapon(weaponId);
                // Null when the equipped item's template id has no weapon template.
                weaponTemplate = !gameData.HasWeaponTemplate(weaponComponent.TemplateId) ? null : gameData.GetWeaponTemplate(weaponComponent.TemplateId);
            }
            return weaponTemplate;
        }

        /// <summary>
        /// Makes sure the character has one RaidWeaponManager, puts the weapon in its right hand,
        /// registers it with that manager and sets the animator. The animator is set even when no
        /// weapon prefab resolves.
        /// </summary>
        private void AddWeapon(GameData gameData, PlaycardComponent data, GameObject character, int index, StrategyHelpers strategyHelpers)
        {
            PlaycardTemplate playcardTemplate = gameData.GetPlaycardTemplate(data.TemplateId);

            ICharacter characterView = character.GetComponent<ICharacter>();
            {
                RaidWeaponManager raidWeaponManager = characterView.transform.gameObject.GetComponent<RaidWeaponManager>();
                if (raidWeaponManager == null)
                {
                    raidWeaponManager = characterView.transform.gameObject.AddComponent<RaidWeaponManager>();
                }
                raidWeaponManager.SetOwner(characterView);

                WeaponManager weaponManager = characterView.transform.GetComponent<WeaponManager>();
                weaponManager.SetInRaid();

                int rangeWeaponItemId = data.RangeWeaponItemId;
                WeaponTemplate weaponTemplate = this.GetWeaponTemplate(gameData, playcardTemplate, rangeWeaponItemId, strategyHelpers);
                WeaponPrefab weaponPrefab = weaponTemplate != null ? weaponTemplate.Prefab : null;
                // Starts as the card's specialization and picks the animator below; it may be
                // overridden from the weapon's controller.
                WeaponType weaponType = playcardTemplate.WeaponSpecialization;

                if (weaponPrefab != null)
                {
                    GameObject prefab = this.GetPrefab(weaponPrefab.FullPath);
                    if (prefab != null)
                    {
                        GameObject weaponObj = null;

                        // Keyed by playcard template id like the character cache, so a reused
                        // character gets its reused weapon back.
                        if (loadedWeapons.ContainsKey(playcardTemplate.Id))
                        {
                            weaponObj = loadedWeapons[playcardTemplate.Id];
                            weaponObj.Enable();
                        }
                        else
                        {
                            weaponObj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                            loadedWeapons.Add(playcardTemplate.Id, weaponObj);
                        }

                        weaponObj.name = weaponPrefab.Name;
                        IWeapon weaponView = weaponObj.GetComponent<IWeapon>();
                        
                        // A weapon whose controller is named "Pistol_controller" forces the pistol
                        // animator, e.g. a Shotgun specialist holding such a weapon gets the
                        // pistol controller for its slot instead of the shotgun one.
                        if (weaponView.controller.name == "Pistol_controller")
                            weaponType = WeaponType.DoubleAutomaticPistol;
                       

                        // World pose is set first from the hand and the weapon's pivot offset and
                        // rotation; assigning parent afterwards keeps that world pose, and the
                        // scale is then set relative to the hand.
                        weaponView.GetTransform().position = characterView.holders.RightHand.position + weaponView.pivotOffset;
                        weaponView.GetTransform().rotation = characterView.holders.RightHand.rotation * Quaternion.Euler(weaponView.pivotRotation);
                        weaponView.GetTransform().parent = characterView.holders.RightHand;
                        weaponView.GetTransform().localScale = Vector3.one * 0.35f;
                        IWeapon weapon = weaponObj.GetComponent<IWeapon>();
                        // The manager gets the template's own type, not the possibly overridden
                        // weaponType used for the animator.
                        raidWeaponManager.SetWeapon(weaponTemplate.Id, weaponTemplate.Type, weapon);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("weaponPrefab.FullPath prefab is null" + weaponPrefab.FullPath);
                    }
                }

                this.SetAnimationType(weaponType, character, index);
            }
        }

        /// <summary>
        /// Chooses the controller by weapon class and slot index, so one class can animate
        /// differently on left, right, top and middle. Needs an Animator on the character root; an
        /// unlisted weapon type throws.
        /// </summary>
        private void SetAnimationType(WeaponType weaponType, GameObject character, int index)
        {
            RuntimeAnimatorController runtimeAnimatorController = null;
            switch (weaponType)
            {
                case WeaponType.Pistol:
                case WeaponType.DoubleAutomaticPistol:
                case WeaponType.AutomaticPistol:
                case WeaponType.Smg:
                case WeaponType.AssaultRifle:
                    runtimeAnimatorController = runtimeAnimatorControllersPistol[index];
                    break;
                case WeaponType.MachineGun:
                    runtimeAnimatorController = runtimeAnimatorControllersMachineGun[index];
                    break;
                case WeaponType.Shotgun:
                    runtimeAnimatorController = runtimeAnimatorControllersShotGun[index];
                    break;
                case WeaponType.Sniper:
                    runtimeAnimatorController = runtimeAnimatorControllersSniper[index];
                    break;
                default:
                    throw new ArgumentOutOfRangeException("weaponType", weaponType, null);
            }
            var a = character.GetComponent<Animator>();
            a.runtimeAnimatorController = runtimeAnimatorController;
        }

        /// <summary>
        /// Throws instead of returning null, so a path missing from the loaded bundles stops the
        /// placement with an exception.
        /// </summary>
        private GameObject GetPrefab(string prefabPath)
        {
            GameObject prefab = null;
            prefab = AssetBundlesManager.LoadAsset<GameObject>(prefabPath);
            if (prefab == null)
            {
                throw new Exception("Bandle with asset: " + prefabPath + " not found");
            }
            return prefab;
        }
    }
}
