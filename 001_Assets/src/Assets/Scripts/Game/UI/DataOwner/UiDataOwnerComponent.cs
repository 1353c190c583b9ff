/*
 * Base for UI components that get game state through a serialized UiDataOwner: Start registers the
 * component with that owner and OnDestroy unregisters it. The GameWorld, GameData and
 * StrategyGameInstance accessors throw when the owner is unassigned, and OnDataUpdated and
 * ManualUpdate are empty hooks for derived classes.
 */
using Evrino.MadDogs;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner
{
    public class UiDataOwnerComponent : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before Start, which throws if it is still null.
        /// </summary>
        [SerializeField] protected UiDataOwner DataOwner;

        protected GameWorld GameWorld
        {
            get
            {
                if (DataOwner == null)
                    throw new System.NullReferenceException("DataOwner");
                
                return DataOwner.GameWorld;
            }
        }


        protected GameData GameData
        {
            get
            {
                if (DataOwner == null)
                    throw new System.NullReferenceException("DataOwner");

                return DataOwner.GameData;
            }
        }

        protected IStrategyGameInstance StrategyGameInstance
        {
            get
            {
                if (DataOwner == null)
                    throw new System.NullReferenceException("DataOwner");
                return DataOwner.StrategyGameInstance;
            }
        }

        /// <summary>
        /// Reads through GameData, so it throws the same way when DataOwner is unassigned.
        /// </summary>
        public GameData.LocalizationStringsGetter Localization
        {
            get
            {
                return GameData.LocalizationStrings;
            }
        }

        public virtual void Start()
        {
            if (DataOwner == null)
                throw new System.Exception(" DataOwner  is null in " + GetType().Name);
                
            DataOwner.Subscribe(this);
        }
        
        /// <summary>
        /// Checks for null instead of throwing, so destroying a component without an owner raises
        /// nothing.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (DataOwner != null)
                DataOwner.Unsubscribe(this);
        }

        public virtual void OnDataUpdated() { }

        public virtual void ManualUpdate()
        {
        }
    }
}
