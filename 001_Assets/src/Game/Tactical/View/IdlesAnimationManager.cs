/*
 * Plays neutral idle animations on one character at a time, choosing at random among characters
 * that are visible, on screen and otherwise free. Initialize stores the camera controller and
 * starts the cycle after 2 seconds. After each idle, the next call only waits _delay seconds, then
 * OnPauseComplete clears the pause and picks again; OnIdleAnimationComplete reports the end of the
 * current idle. Idles are drawn from a shuffled pool without repeats until it empties, then the
 * pool is refilled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Game.Tactical.View
{
    public class IdlesAnimationManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds to wait after an idle completes before choosing the next character.
        /// </summary>
        private float _delay = 10;

        private CameraController _camController;

        private IdleType _currentIdle;
        private ICharacter _currentCard;
        private bool _isNeedPause;

        #region Idles

        /// <summary>
        /// Idles not yet played in this round; played ones move to _usedIdles until the pool runs
        /// out.
        /// </summary>
        private List<IdleType> _neutralIdles = new List<IdleType>
                                               {
                                                   IdleType.Breathe,
                                                   IdleType.Fuck,
                                                   IdleType.Hair1,
                                                   IdleType.Hair2,
                                                   IdleType.LegsRelax,
                                                   IdleType.LookAtClock,
                                                   IdleType.PhoneTalk,
                                                   IdleType.PochesalNogu,
                                                   IdleType.ShitOnshoes,
                                                   IdleType.SlapAss,
                                                   IdleType.SlozhilRuki,
                                                   IdleType.Talk1,
                                                   IdleType.Talk2,
                                                   IdleType.Talk3,
                                                   IdleType.Talk4,
                                                   IdleType.Talk5,
                                                   IdleType.Talk6,
                                                   IdleType.Talk7,
                                                   IdleType.Talk8,
                                                   IdleType.TurnHead,
                                               };

        private List<IdleType> _usedIdles = new List<IdleType>();

        #endregion

        private void Start()
        {
            _neutralIdles.Shuffle();
        }

        /// <summary>
        /// -1 until the first pick; afterwards the last chosen character is excluded, so the same
        /// one is not picked twice in a row.
        /// </summary>
        private int _currentCardId = -1;
        private ICharacter GetFreeCard()
        {
            // Eligible characters are alive, visible, inside the camera view, playing no idle, and
            // not busy, moving, stunned, inactive or frozen.
            var cards = TacticalViewInstance.Instance.allEntities
                .Select(x => x.Value).Where(x => x != null && x is ICharacter && !x.IsDead && x.Id!=_currentCardId && x.Visible && _camController.InVisible((x as ICharacter).transform.position) && !(x as ICharacter).IsBusy && (x as ICharacter).characterAnimation.GetIdle() == IdleType.None && !(x as ICharacter).IsMoving && !(x as ICharacter).IsStanned && !(x as ICharacter).IsInactive && !(x as ICharacter).IsFrozen).ToArray();

            if (cards.Length > 0)
            {
                return cards[UnityEngine.Random.Range(0, cards.Length)] as ICharacter;
            }

            return null;
        }

        private void PlayIdleNextCharacter()
        {
            // After an idle, the next call only waits _delay, and OnPauseComplete clears the flag
            // and calls back here.
            if (_isNeedPause)
            {
                this.WaitTime(OnPauseComplete, _delay);
                return;
            }
            var card = GetFreeCard();
            if (card == null)
            {
                // With no eligible character, the search retries every 2 seconds.
                this.WaitTime(PlayIdleNextCharacter, 2);
                return;
            }

            // On refill, the used idles return reshuffled, and the last one played is moved to the
            // end, so it comes last in the new round.
            if (_neutralIdles.Count == 0)
            {
                _neutralIdles = new List<IdleType>();
                _neutralIdles.AddRange(_usedIdles);
                _usedIdles = new List<IdleType>();
                _neutralIdles.Shuffle();
                _neutralIdles.Remove(_currentIdle);
                _neutralIdles.Insert(_neutralIdles.Count, _currentIdle);
            }

            _currentCard = card;
            _currentCardId = card.Id;
            _currentIdle = _neutralIdles[0];

            _usedIdles.Add(_currentIdle);
            _neutralIdles.Remove(_currentIdle);

            card.characterAnimation.PlayIdle(_currentIdle);

            _isNeedPause = true;
        }


        public void OnIdleAnimationComplete(ICharacter card)
        {
            // Only the current character's completion, or any completion once that character is
            // dead, advances the cycle; other calls are ignored.
            if (_currentCard == card || (_currentCard != null && _currentCard.IsDead))
            {
                PlayIdleNextCharacter();
            }
        }

        private void OnPauseComplete()
        {
            _isNeedPause = false;
            PlayIdleNextCharacter();
        }


        public void Initialize(CameraController camController)
        {
            _camController = camController;
            this.WaitTime(PlayIdleNextCharacter, 2);
        }
    }
}
