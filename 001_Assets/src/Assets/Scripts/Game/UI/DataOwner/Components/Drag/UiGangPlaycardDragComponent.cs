/*
 * Lets the player drag fighter cards within the squad grid to add a fighter to the squad or swap
 * two squad places. During a drag the source owner's entity is parked in thisEntity and cleared,
 * so the source slot looks empty. OnEndDrag puts it back unless a swap or add has cleared
 * thisEntity. DragAction refuses drops on non-cards and fighters in a raid, and picks swap, add or
 * refusal from the squad membership of both cards. Swap and add run as coroutines that first
 * update the grid through UiGang, wait 0.1 s, then execute the command.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Drag
{
    using System.Collections;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Canvases;
    using Assets.Scripts.Game.UI.Common;
    using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
    using global::Assets.Scripts.Game.Sound;
    using global::Evrino.MadDogs.GameParameters;
    using global::Assets.Scripts.Game.UI.Helpers;
    using global::Evrino.MadDogs.Artemis;
    using global::Evrino.MadDogs.Game.Commands.Strategy.Playcards;
    using global::Evrino.MadDogs.Game.Components.Strategy;
    using global::Evrino.MadDogs.Game.Commands.Strategy;
    using global::Assets.Scripts.Game.UI.Common.Buttons;

    /// <summary>
    /// Drag компонент для стреляющих карточек в отряде
    /// </summary>
    public class UiGangPlaycardDragComponent : UiDragComponent
    {
        #region Serialized Unity Fields

        /// <summary>
        /// Компонент с сеткой отряда
        /// </summary>
        [SerializeField]
        private UiGang uigang;

        #endregion // Serialized Unity Fields

        #region Private Fields

        /// <summary>
        /// Сущность выбранного фаерумника
        /// </summary>
        private Entity thisEntity = null;

        /// <summary>
        /// Компонент сущности выбранного фаерумника
        /// </summary>
        private PlaycardComponent thisPlaycard = null;

        #endregion // Private Fields

        #region Methods

        /// <summary>
        /// Hides the whole draggable element for secret templates. The template comes from the live
        /// component when present, else from the owner's template.
        /// </summary>
        public override void OnDataUpdated()
        {
            base.OnDataUpdated();

            var owner = (UiPlaycardDataOwner)this.DataOwner;
            PlaycardTemplate playcardTemplate = null;
            if (owner.PlaycardComponent != null)
            {
                playcardTemplate = owner.GameData.GetPlaycardTemplate(owner.PlaycardComponent.TemplateId);
            }
            else if (owner.PlaycardTemplate != null)
            {
                playcardTemplate = owner.PlaycardTemplate;
            }

            if (playcardTemplate != null && playcardTemplate.Visibility == PlaycardTemplateVisibility.Secret)
            {
                gameObject.Disable();
            }
        }

        #region Implementation of IBeginDragHandler

        /// <summary>
        /// The base call must run first, because it reads owner.Entity before this method clears
        /// it.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            var owner = (UiPlaycardDataOwner)this.DataOwner;
            if (owner.Entity == null)
            {
                return;
            }

            // The card component is kept as well, since DragAction needs its id and squad number
            // while the owner is empty.
            this.thisEntity = owner.Entity;
            this.thisPlaycard = owner.PlaycardComponent;

            // Emptying the owner makes the source slot appear vacated while the phantom is
            // dragged.
            owner.Entity = null;
            SoundManager.PlayUiSound(UiSound.DragPlaycardStart);
        }

        #endregion

        #region Implementation of IEndDragHandler

        public override void OnEndDrag(PointerEventData eventData)
        {
            // The base call performs the raycast and DragAction, so swap and add decide, by
            // clearing thisEntity, whether the entity is put back below.
            base.OnEndDrag(eventData);

            // thisEntity is null when no drag was started or a swap or add took over the slot.
            if (this.thisEntity == null)
            {
                return;
            }

            var owner = (UiPlaycardDataOwner)this.DataOwner;
            owner.Entity = this.thisEntity;

            this.thisEntity = null;
            this.thisPlaycard = null;
        }

        #endregion

        /// <summary>
        /// Drag'n'drop карточки в отряд
        /// </summary>
        /// <param name="targetDataOwner">UiDataOwner бойца</param>
        protected override void DragAction(UiDataOwner targetDataOwner)
        {
            base.DragAction(targetDataOwner);

            // Если это не карточка, то прерываем
            var targetPlaycardDataOwner = targetDataOwner as UiPlaycardDataOwner;
            // Only card owners are valid targets; anything else plays the discard sound.
            if (targetPlaycardDataOwner == null)
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                return;
            }

            var playcard = targetPlaycardDataOwner.PlaycardComponent;
            if (playcard == null)
            {
                // In the tutorial, a drop on an empty slot other than the source adds the dragged
                // card to the first free squad place, not to the targeted slot. Outside the
                // tutorial an empty target is refused.
                if(UiTutorial.IsTutorial && targetDataOwner != this.DataOwner) this.StartCoroutine(this.AddToSquad(thisPlaycard.Id, GetFreeSlotNumber()));
                else SoundManager.PlayUiSound(UiSound.DiscardDrag);
                return;
            }

            // Swapping or adding between two filled cards is not allowed during the tutorial.
            if (UiTutorial.IsTutorial)
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                return;
            }

            // Null answers count as "not in squad".
            var firstInSquad = StrategyCommand.Check.PlaycardIsInSquad(this.StrategyGameInstance, this.thisPlaycard.Id) ?? false;
            bool secondInSquad = StrategyCommand.Check.PlaycardIsInSquad(this.StrategyGameInstance, playcard.Id) ?? false;
            // если боец в рейде
            bool isOccopation = this.thisEntity.GetComponent<OccupationComponent>() != null;
            // The dragged fighter is checked for a raid first, then the target fighter below;
            // either case shows the same popup and stops.
            if (isOccopation)
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                var popup = this.DataOwner.Canvas.UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                popup.Title = this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidTitle();
                popup.Message = this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidDescription();
                popup.AddTextButton(BuyButton.UiButtonStyleEnum.Red, this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidCloseButton());
                return;
            }

            // The target's entity is looked up by template id in the strategy items; when none is
            // found the raid check for it is skipped.
            Entity playCardEntity = UiPlaycardsHelper.GetPlaycardEntity(this.DataOwner.GameWorld.Strategy.Items, playcard.TemplateId);
            // если боец playCardEntity в рейде
            if (playCardEntity != null)
            {
                isOccopation = playCardEntity.GetComponent<OccupationComponent>() != null;
                if (isOccopation)
                {
                    SoundManager.PlayUiSound(UiSound.DiscardDrag);
                    var popup = this.DataOwner.Canvas.UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                    popup.Title = this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidTitle();
                    popup.Message = this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidDescription();
                    popup.AddTextButton(BuyButton.UiButtonStyleEnum.Red, this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidCloseButton());
                    return;
                }
            }

            // Both cards in the squad swap places. Exactly one in the squad means the outside card
            // takes the other's place. Neither in the squad is refused.
            if (firstInSquad && secondInSquad != false)
            {
                // если оба бойца в отряде

                    this.StartCoroutine(this.SwapCards(playcard));
            }
            else if (firstInSquad != secondInSquad)
            {
                this.AddToSquad(firstInSquad, playcard);
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
            }
        }
    
        /// <summary>
        /// возвращает первый ненанятый отряд, надо для туториала
        /// </summary>
        private int GetFreeSlotNumber()
        {
            // Checks squad places 1 to 3 and returns the first with no card holding that ordinal.
            // For example, with places 1 and 3 taken it returns 2; with all three taken it returns
            // 4.
            for (int i = 1; i < 4; ++i)
            {
                if (!this.GameWorld.Strategy.Items.ListPlaycards(e => this.GameWorld.Strategy.Items.GetPlaycard(e).SquadOrdinalNumber == i).Any()) return i;
            }

            return 4;
        }

        /// <summary>
        /// Меняет местами выбранный и выбираемый фаерумники
        /// </summary>
        /// <param name="secondPlaycard">Компонент выбираемого фаерумника</param>
        private IEnumerator SwapCards(PlaycardComponent secondPlaycard)
        {
            // The coroutine runs this line at once, inside DragAction, so OnEndDrag sees null and
            // does not restore the source owner's entity.
            this.thisEntity = null;

            var command = new SwapSquadNumbersCommand
                              {
                                  FirstPlaycardItemId = thisPlaycard.Id,
                                  SecondPlaycardItemId = secondPlaycard.Id
                              };

            // A failed condition logs the first reason from the full check and ends the coroutine
            // before any UI change.
            if (!command.GetCondition().CheckFast(this.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                UnityEngine.Debug.LogWarning(command.GetCondition().Check(this.StrategyGameInstance).FirstOrDefault());
                yield break;
            }

            // Squad numbers are read before the command runs, so the grid is faked with the
            // pre-swap places.
            if (this.uigang != null)
            {
                var firstSquadOrdinalNumber = this.thisPlaycard.SquadOrdinalNumber;
                var secondSquadOrdinalNumber = secondPlaycard.SquadOrdinalNumber;
                this.uigang.FakeSwapPlaycards(firstSquadOrdinalNumber, secondSquadOrdinalNumber, this.thisPlaycard.TemplateId, secondPlaycard.TemplateId);
            }

            // The short wait lets the faked grid show before the real command updates the data.
            yield return new WaitForSeconds(0.1f);

            this.StrategyGameInstance.CommandProcessor.Execute(command);
            SoundManager.PlayUiSound(UiSound.PlaycardAddedToSquad);
        }

        /// <summary>
        /// Добавляет выбранный фаерумник в отряд
        /// </summary>
        /// <param name="firstInSquad">Истина, если выбранный фаерумник в отряде</param>
        /// <param name="secondPlaycard">Компонент выбираемого фаерумника</param>
        private void AddToSquad(bool firstInSquad, PlaycardComponent secondPlaycard)
        {
            // The card outside the squad is added at the place of the card inside it. For example,
            // if the dragged card holds place 2 and the target is outside, the target's id is
            // added at place 2. If the dragged card is outside, it takes the target's place.
            var playcardItemId = !firstInSquad ? this.thisPlaycard.Id : secondPlaycard.Id;
            var playcardItemTemplateId = firstInSquad ? this.thisPlaycard.TemplateId : secondPlaycard.TemplateId;
            var squadOrdinalNumber = !firstInSquad ? secondPlaycard.SquadOrdinalNumber : this.thisPlaycard.SquadOrdinalNumber;

            var playcard = UiPlaycardsHelper.GetPlaycardEntity(GameWorld.Strategy.Items, playcardItemTemplateId);
            this.thisEntity = playcard;
            this.thisEntity = null;
            // Starts the coroutine overload below; this one only chooses the id and place.
            this.StartCoroutine(this.AddToSquad(playcardItemId, squadOrdinalNumber));
        }

        /// <summary>
        /// Добавить выбранного фаерумника в отряд
        /// </summary>
        IEnumerator AddToSquad(int playcardItemId, int suadOrdinalNumber)
        {
            // The squad id is fixed at 1; only the place number varies.
            var command = new AddToSquadCommand
                              {
                                  PlaycardItemId = playcardItemId, 
                                  SquadId = 1, 
                                  SquadOrdinalNumber = suadOrdinalNumber
                              };

            if (!command.GetCondition().CheckFast(this.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                UnityEngine.Debug.LogWarning(command.GetCondition().Check(this.StrategyGameInstance).FirstOrDefault());
                yield break;
            }

            // Shows the card in its new place right away; the real command follows after 0.1 s.
            if (this.uigang != null)
            {
                this.uigang.FakeAddToSquad(suadOrdinalNumber, playcardItemId);
            }

            yield return new WaitForSeconds(0.1f);
            this.StrategyGameInstance.CommandProcessor.Execute(command);
            SoundManager.PlayUiSound(UiSound.PlaycardAddedToSquad);
        }

        #endregion
    }
}
