/*
 * Runs the tactical battle view in tutorial mode, letting only the step the tutorial expects go
 * through. InitializeMap loads the mission's rules. GetRuleForTurn picks the rule turn from the
 * character's id and turn count, and the RuleAction at the character's ActionCount then decides
 * several things: which ability and tile a click or hover may use, where the hand pointer and
 * hints appear, and which grid zones are drawn. _currentPlaycardRule is shared state. It is
 * refreshed at world start, after each action and at end of turn, and it must be refreshed before
 * UpdateTutorialRule, which reads it. Picking an ability can advance ActionCount for hint-driven
 * steps.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.Events;
using System.Linq;
using Assets.Scripts.Game.Tutorial;
using Assets.Scripts.Game.UI;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Logic;
using Evrino.MadDogs.Game.Logic.CommonUtil;
using UnityEngine;
using Game;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Game;

namespace Game.Tactical.View
{
	public class TutorialTacticalViewInstance : TacticalViewInstance
    {
        /// <summary>
        /// Prefab for the pointer hand. InitHelpers makes one instance of it as _hand, and
        /// _hintHelper is an empty transform placed on hint tiles so UI hints have an anchor.
        /// </summary>
        [SerializeField]
        GameObject hand;
        Transform _hand;
        Transform _hintHelper;

        /// <summary>
        /// Tutorial rules for the mission; each entry is matched to a character by id and holds
        /// per-turn rules.
        /// </summary>
        List<TutorialRules> Rules;
        /// <summary>
        /// Rule turn for the current character's current turn. When it is null, the tutorial places
        /// no limits on input.
        /// </summary>
        RuleTurn _currentPlaycardRule;

        public TutorialTacticalViewInstance() 
        {
        }
        protected override void Awake()
        {
            base.Awake();
            zoomIn = false;
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Creates the hand and hint helper only when they are missing, so calling this again does
        /// nothing.
        /// </summary>
        void InitHelpers()
        {
            if (_hand == null)
            {
                // The hand is parented to this view and stays hidden until a rule asks for the
                // pointer.
                _hand = (Instantiate(hand, transform) as GameObject).transform;
                _hand.transform.gameObject.SetActive(false);
            }
            if (_hintHelper == null)
            {
                GameObject gh = new GameObject("hint");
                gh.transform.parent = transform;
                _hintHelper = gh.transform;
            }
        }

        protected override void InitializeMap()
        {
            // tacticalGame must be a TutorialTacticalGameInstance. Otherwise the as-cast yields
            // null and the next line throws.
            TutorialTacticalGameInstance gameInstance = tacticalGame as TutorialTacticalGameInstance;
            Rules = gameInstance.GetRules(gameInstance.MissionId);
            // Rules and helpers are set up before base.InitializeMap runs.
            InitHelpers();
            base.InitializeMap();
	        
        }

        public override void OnInitializeWorld()
        {
            base.OnInitializeWorld();
            // The rule turn is taken first because UpdateTutorialRule reads _currentPlaycardRule.
            _currentPlaycardRule = GetRuleForTurn(CurrentPlaycard);
            RuleAction rule = UpdateTutorialRule(CurrentPlaycard);
            (tacticalGame as TutorialTacticalGameInstance).OnStartGame();
            bool focusToPointer = false;
            if ( rule != null )
                focusToPointer = rule.focusToPointer;
            // focusToPointer is captured now. Three seconds later the camera follows the hand if
            // the first rule asks for it, then zooms to 0 percent.
            this.WaitTime(() =>
            {
                if (focusToPointer)
                    cameraController.Follow(_hand);
                cameraController.ZoomToPercentValue(0f);
            }, 3f);
        }
        /// <summary>
        /// Returns the first rule whose id equals the card's Id, then the first turn entry whose
        /// turn equals card.TurnCount. If any step is missing it returns null: for a card on turn 2
        /// whose rules list turns 1 and 3 only, the result is null and no limits apply.
        /// </summary>
        RuleTurn GetRuleForTurn(ICharacter card)
        {
            if (Rules == null || card == null)
                return null;
            TutorialRules rule = Rules.FirstOrDefault(x => (x.id == card.Id));
            if (rule == null)
                return null;
			if (rule.ruleTurn == null)
				return null;
			RuleTurn r = rule.ruleTurn.FirstOrDefault(x => (x.turn == card.TurnCount));
            if (r == null)
                return null;
            return r;
        }
        /// <summary>
        /// A tutorial gate comes first. The click is dropped if the rule for the current
        /// ActionCount names a different ability, or names a tile other than the one clicked. A
        /// click that passes hides the hand. Then an empty cell that can't be shot at means a
        /// ground ability or a move, and an enemy, friend or shootable cell means a target ability.
        /// </summary>
        protected override void OnClickAtTile()
        {
            if ( _cheats!=null && _cheats.Click() )
                return;
            // The clicked tile is stored before the gate, so it is updated even when the click is
            // dropped.
            _tileOnClicked = TileMath.ortho;

            if (CurrentPlaycard!=null && _currentPlaycardRule != null)
            {
                RuleAction rule = _currentPlaycardRule.GetAction(CurrentPlaycard.ActionCount);
                if (rule != null)
                {
                    if ( !string.IsNullOrEmpty(rule.abilityId) )
                        if (CurrentPlaycard.abilities.Current.TemplateId != rule.abilityId)
                            return;
                    if (rule.availableCoords != null && rule.availableCoords != _tileOnClicked.ToPoint())
                        return;

                    _hand.gameObject.SetActive(false);
                }
            }

            CellState cellState = GetCellState(TileMath.ortho);
            // A cell counts as shootable only when there is a current character and its operative
            // ability can shoot there.
            bool IsCanShot = CurrentPlaycard!=null ? CurrentPlaycard.abilities.OperativeAbilityCanShotAtCell(_tileOnClicked) : false;
            if (CellState.EMPTY == cellState && !IsCanShot )
            {
                if (CurrentPlaycard != null)
                {
                    // A ground ability is applied at the clicked tile with no target entity, and
                    // the impact zone preview is then hidden.
                    if ( CurrentPlaycard.abilities.CurrentTemplate.Type == AbilityType.Ground )
                    {
                        if (CanUseCurrentAbility(CurrentPlaycard, null, TileMath.ortho))
                        {
                            ApplyCurrentAbility(CurrentPlaycard.Id.ToString(), null, TileMath.ortho);
                            HideLastImpactZone();
                        }
                    }
                    else
                    {
                        // Moving needs a path, a live game and movement that is not locked. The
                        // fast condition check decides whether the move command runs.
                        List<Point> path = GetPath(CurrentPlaycard.orthoPosition, TileMath.ortho);
                        if (path!= null && tacticalGame != null && !CurrentPlaycard.IsLockMovement)
                        {
                            var move = CreateMoveCommand(CurrentPlaycard.Id, TileMath.ortho.ToPoint());
                            if ( move.GetCondition().CheckFast(tacticalGame) )
                            {
                                // Play SpeechAction Steps_AB 
                                speechSoundPlayer.Play("SpeechAction_Steps_AB", CurrentPlaycard);

                                tacticalGame.CommandProcessor.Execute(move);
                                // Once the move is issued, the ghost and mouse tile are cleared
                                // and the circle under the character is redrawn with its flag off.
                                isDrawGhost = false;
                                HideMouseTile();
                                mapGrid.UpdateCircleUnderCharacter(CurrentPlaycard.Id, CurrentPlaycard.orthoPosition, false);
                            }
                            else
                            {
                                // When the fast check fails, the first message from the full check
                                // is logged instead.
                                Log.Warn(move.GetCondition().Check(tacticalGame, true).First());
                            }
                            
                        }
                    }
                }
            }
            else if ( CellState.ENEMY == cellState || CellState.FRIEND == cellState || IsCanShot ) 
            {
                IDynamicObject ent = GetEntityByOrthoPosition(TileMath.ortho);
                if (ent != null)
                {
                    //Attack
                    if (!ent.Visible || ent.IsInactive)
                        return;
                    if (CanUseCurrentAbility(CurrentPlaycard, ent, TileMath.ortho))
                        ApplyCurrentAbility(CurrentPlaycard.Id.ToString(), ent.cacheInfo.data, TileMath.ortho);
                }
            }
        }
       
        /// <summary>
        /// EndTurn END
        /// </summary>
        /// <param name="card"></param>
        protected override void OnActionComplete(ICharacter card)
        {
            // The rule turn is refreshed before UpdateTutorialRule, which reads it to pick the
            // next step's action and show its pointer and hints.
            _currentPlaycardRule = GetRuleForTurn(CurrentPlaycard);
            RuleAction rule = UpdateTutorialRule(card);

            if (rule != null)
            {
                // The next step's rule sets autoTurn; with no rule for that step, it is on.
                autoTurn = rule.autoTurn;
            }
            else
            {
                autoTurn = true;
            }
            _lastMouseOverOrthoPosition = _resetPoint;
            _lastMouseClickOrthoPosition = _resetPoint;
            card.UpdateData(null);
            if (CurrentPlaycard == card)
                UpdateUI(card);
            _currentMouseOrthoPosition = null;
            // The selection arrow is green for a player character and red for an enemy, or hidden
            // when the character has no actions left.
            bool haveActions = HaveActions(card);
            if (haveActions)
                card.HUD.ShowSelectionArrow(!card.IsEnemy ? Color.green : Color.red);
            else
                card.HUD.HideSelectionArrow();

            
            // This runs only on our step with no end of turn pending. A player character that is
            // current, or acting while none is current, passes control on when it has no actions,
            // and otherwise the cursor is refreshed.
            if (IsMyStep && !_waitEndTurn)
            {
                if (!card.IsEnemy)
                {
                    if (card == CurrentPlaycard || CurrentPlaycard == null )
                    {
                        if (!haveActions )
                            NextCard();
                        else
                            UpdateCursoreState();
                    }
                }
            }

            UpdateGrid(card);
            mapGrid.UpdateCircleUnderCharacter(card.Id, card.orthoPosition, haveActions);

            // Any ability other than MeleeAttack or RangedAttack resets the UI weapon to the
            // default.
            if (card.abilities.Current.TemplateId != "MeleeAttack" && card.abilities.Current.TemplateId != "RangedAttack")
                UiManager.RaiseUiEvent(new UiBattleSetDefaultWeaponEvent());
            //Смена станка идла
            foreach (var ent in allEntities)
            {
                if (!(ent.Value is ICharacter))
                    continue;
                ICharacter charEnt = ent.Value as ICharacter;
                // Only characters whose animator IdleType is 0 are turned.
                if (charEnt.characterAnimation.animator.GetInteger("IdleType") != 0)
                    continue;
                //Вы ненавидите всех врагов. Получи ближайшего врага
                if (charEnt.MyTarget == null)
                {
                    // A character with no target takes the nearest enemy within
                    // _minDistanceLookAtChar as its target, but only if that enemy is visible, and
                    // turns to face it.
                    var nEnemy = GetNearEnemy(charEnt, _minDistanceLookAtChar);
                    if (nEnemy != null && nEnemy.Visible)
                    {
                        charEnt.MyTarget = nEnemy;
                        EventsQueue.EmitImmediatelly(new InternalRotateEntityEvent(charEnt.Id.ToString(), charEnt.Id.ToString(),
                            TileMath.GetSideAngle(charEnt.orthoPosition, nEnemy.orthoPosition, TileMath.Forward)), true);
                    }
                }
                else
                {
                    EventsQueue.EmitImmediatelly(new InternalRotateEntityEvent(charEnt.Id.ToString(), charEnt.Id.ToString(),
                        TileMath.GetSideAngle(charEnt.orthoPosition, charEnt.MyTarget.orthoPosition, TileMath.Forward)), true);
                }


            }
        }

        /// <summary>
        /// Отображение курсора и состояний
        /// EndTurn END
        /// </summary>
        /// <returns></returns>
        protected override ActionState UpdateCursoreState()
        {
            ResetCursor();

            ActionState state = ActionState.None;


            //Объект на который наводим
            Vector3 _cpos = TileMath.ortho;
            // pointsLeft is zeroed so a cost from an earlier hover is not shown again.
            pointsLeft = 0;
            UnHighlightEntities();
            HideMouseTile();
            ShowMouseTile(false, 0);
            isDrawGhost = false;

            if (!IsMyStep)
                return state;

            RuleAction rule = null;
            if (CurrentPlaycard != null && _currentPlaycardRule != null)
            {
                rule = _currentPlaycardRule.GetAction(CurrentPlaycard.ActionCount);
                if (rule != null)
                    if ( !string.IsNullOrEmpty(rule.abilityId) )
                        if (CurrentPlaycard.abilities.Current.TemplateId != rule.abilityId)
                            return state;

            }

            if (!_currentMouseOrthoPosition.HasValue)
                return state;
            else
                _cpos = _currentMouseOrthoPosition.Value;
          
            CellState targetCellState = GetCellState(_cpos);
            _mouseOverEntity = GetEntityByOrthoPosition(_cpos);

            if (CurrentPlaycard != null && !CurrentPlaycard.IsBusy)
            {
                if (CurrentPlaycard.IsEnemy)
                {
                    // For an enemy current character, the ability zone at the cursor is indicated
                    // whatever happens next.
                    IndicationFor(CurrentPlaycard, _cpos, GetCurrentAbilityZone(CurrentPlaycard, _cpos.ToPoint()));
                }
                bool HaveActionPoints = CurrentPlaycard.cacheInfo.HaveActionPoints();
                // This zone is measured from the character's own position. A ground ability
                // previews its impact only when the cursor lies inside it.
                HashSet<Point> _explosionZone = GetCurrentAbilityZone(CurrentPlaycard, (Point)CurrentPlaycard.cacheInfo.data.Position);
                if (HaveActionPoints && targetCellState != CellState.TARGET && targetCellState != CellState.BLOCK && CurrentPlaycard.abilities.CurrentTemplate.Type == AbilityType.Ground)
                {
                    // A ground ability that can't be used at the tile leaves the state at None.
                    if (!CanUseCurrentAbility(CurrentPlaycard, null, TileMath.ortho))
                        return state;
                    state = ActionState.Ground;
                    Ability ability = CurrentPlaycard.abilities.Current;
                    if (_explosionZone.Any(x => x == _cpos.ToPoint()))
                    {
                        HashSet<Point> zone = GetImpactZone((Point)CurrentPlaycard.cacheInfo.data.Position, _cpos.ToPoint(), ability);
                        IndicationFor(CurrentPlaycard, _cpos, zone);
                        ShowImpactZone(zone);
                    }
                }
                else if ((CurrentPlaycard.abilities.OperativeAbilityCanShotAtCell(_cpos) || targetCellState == CellState.FRIEND || targetCellState == CellState.ENEMY) && CurrentPlaycard.abilities.CurrentTemplate.Type == AbilityType.Target)
                {
                    //Если показываем обучение, то можно использовать только конкретное действие
                    if (rule != null && rule.availableCoords != null && rule.availableCoords != _cpos.ToPoint())
                        return state;

                    bool _canUseCurrentAbility = false;
                    if (_mouseOverEntity != null)
                    {
                        _canUseCurrentAbility = CanUseCurrentAbility(CurrentPlaycard, _mouseOverEntity, _cpos);
                        // The state is Target when the ability can be used on the entity and
                        // Invalid when it can't. It stays None when no entity is under the cursor.
                        state = _canUseCurrentAbility ? ActionState.Target : ActionState.Invalid;
                    }

                    if (HaveActionPoints)
                    {
                        HashSet<Point> impactZone = new HashSet<Point>();
                        // The impact zone is drawn only if the ability can be used and its
                        // template defines an impact zone.
                        if (_canUseCurrentAbility && null != CurrentPlaycard.abilities.CurrentTemplate.ImpactZone)
                        {
                            impactZone = GetImpactZone((Point)CurrentPlaycard.cacheInfo.data.Position, _cpos.ToPoint(), CurrentPlaycard.abilities.Current);
                            ShowImpactZone(impactZone);
                        }

                        IndicationFor(CurrentPlaycard, new Vector3().From((Point)CurrentPlaycard.cacheInfo.data.Position), _explosionZone);
                    }
                }
                else if (targetCellState == CellState.EMPTY && CurrentPlaycard.cacheInfo.CanMove() && !CurrentPlaycard.IsMoving && !CurrentPlaycard.IsLockMovement)
                {
                    List<Point> _path = null;
                    int count = 0;
                    _path = GetPath(CurrentPlaycard.orthoPosition, _cpos);
                    // The step count is one less than the path length, so a four-point path gives
                    // 3. A null path gives 0.
                    count = _path == null ? 0 : _path.Count - 1;
                    MoveCommand move = CreateMoveCommand(CurrentPlaycard.Id, _cpos.ToPoint());
                    
                    bool _isCanMove = move.GetCondition().CheckFast(tacticalGame);

                    if (_path!=null && _isCanMove)
                    {                        
                        pointsLeft = HowManyPointsIsSpentOnTravel(CurrentPlaycard, count);
                        // The indication is shown before the tile check below, so a tile the rule
                        // does not allow still shows it, but no path and no Move state.
                        IndicationFor(CurrentPlaycard, _cpos, GetCurrentAbilityZone(CurrentPlaycard, _cpos.ToPoint()));
                        if ( rule != null && rule.availableCoords != null && rule.availableCoords != _cpos.ToPoint() )
                            return state;

                        state = ActionState.Move;
                        ShowPath(_path);
                        ShowMouseTile(count>0 , pointsLeft);
                        isDrawGhost = true;
                        // Tells the UI how many points the move will spend; the else branch sends
                        // 0.
                        UiManager.RaiseUiEvent(new UiBattlePointsWillBeSpentByCountEvent(pointsLeft));
                    }
                    else
                    {                        
                        IndicationFor(CurrentPlaycard, new Vector3().From((Point)CurrentPlaycard.cacheInfo.data.Position), _explosionZone);
                        UiManager.RaiseUiEvent(new UiBattlePointsWillBeSpentByCountEvent(0));
                    }
                }
                else if (targetCellState == CellState.FRIEND)
                {
                    UiManager.RaiseUiEvent(new UiBattlePointsWillBeSpentByCountEvent(0));
                    if (rule != null && rule.availableCoords != null && rule.availableCoords != _cpos.ToPoint())
                        return state;
                    state = ActionState.Selected;
                }
            }
            else
            {
                if (targetCellState == CellState.FRIEND)
                {
                    if (rule != null && rule.availableCoords != null && rule.availableCoords != _cpos.ToPoint())
                        return state;
                    state = ActionState.Selected;
                }
            }
            return state;
        }

        /// <summary>
        /// EndTurn END
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override SequenceOfAction OnEndOfTurnEvent(EventWrapper e)
        {
            EndOfTurnEvent _e = e.evt as EndOfTurnEvent;
            TeamId nextTeam = _e.NextTeam;

            if (nextTeam == TeamId.None)
            {
                return new SequenceOfAction();
            }

            var seq = new SequenceOfAction();

            seq.Add(new SequenceOfAction.QAction(() =>
            {
                _hand.gameObject.SetActive(false);  
                return SequenceOfAction.ActionStatus.Next;
            }));

            seq.Add(SequenceOfAction.Delay(_delayBeforeEndTurn));
            seq.Add(new SequenceOfAction.QAction(() =>
            {
                hudManager.HideApproveButton();
                _currentMouseOrthoPosition = null;
                _lastMouseOverOrthoPosition = _resetPoint;
                _lastMouseClickOrthoPosition = _resetPoint;
                CurrentTeamID = nextTeam;
                _waitEndTurn = false;

                if (tacticalGame != null)
                {
                    mapGrid.IsLockGrid = false;
                    if (CurrentPlaycard != null)
                        CurrentPlaycard.EndTurn();
                    _currentSelected = null;
                    ResetGrid();
                    UiBattleEndTurnEvent endTurnEvent = new UiBattleEndTurnEvent(nextTeam);
                    UiManager.RaiseUiEvent(endTurnEvent);

                    

                    NextCard(_e.NextPlaycardId);
                    // This must run after NextCard so that the rule turn belongs to the newly
                    // selected character.
                    _currentPlaycardRule = GetRuleForTurn(CurrentPlaycard);

                    if (CurrentPlaycard != null)
                    {
                        UpdateTutorialRule(CurrentPlaycard);
                    }

                    
                }
                return SequenceOfAction.ActionStatus.Next;
            }));
            return seq;
        }

        /// <summary>
        /// Returns the rule action at the character's ActionCount, or null when there is no
        /// character, rule turn or action. On null, the hand and hints are left as they were. For a
        /// found action it sets the pointer, then the hint, camera focus and UI unlock.
        /// </summary>
        RuleAction UpdateTutorialRule(ICharacter playcard)
        {
            if (playcard == null)
                return null;
            //Если есть правило на этот ход

            if (_currentPlaycardRule == null)
                return null;
            RuleAction rule = _currentPlaycardRule.GetAction(playcard.ActionCount);
            if (rule != null)
            {
                Log.Info(string.Format("UpdateTutorial rule for character:{0}, action:{1}, showHint:{2}", playcard.cacheInfo.data.TemplateId,
                    rule.action, rule.showHint));
                
                    if (rule.showPointer && rule.availableCoords != null)
                    {
                        _hand.gameObject.SetActive(true);
                        // The tile coordinates are turned into unit space and set as a local
                        // position, since the hand is a child of this view.
                        _hand.localPosition = TileMath.OrthoToUnit(new Vector3().From((Point)rule.availableCoords));
                    }
                    else
                        _hand.gameObject.SetActive(false);

                    if (rule.showHint)
                    {
                        // A hint with a point anchors the UI hint at that tile through
                        // _hintHelper. Otherwise a hint with an event type raises that type, and
                        // failing both, only the hint index is sent.
                        if ( rule.hintPoint!=null )
                        {
                            Point coord = (Point)rule.hintPoint;
                            _hintHelper.localPosition = TileMath.OrthoToUnit(new Vector3().From(coord));
                            UiManager.RaiseUiEvent(new UiTutorialBattleHintEvent(_hintHelper, rule.hintIndex));
                        }
                        else if ( rule.hintPointerType != null )
                        {
                            var eventType = rule.hintPointerType;
                            // Activator.CreateInstance needs a public parameterless constructor.
                            // The cast throws if the type does not implement IHintEvent.
                            var hintEvent = (IHintEvent) Activator.CreateInstance(eventType);
                            hintEvent.hintIndex = rule.hintIndex;
                            UiManager.RaiseUiEvent(hintEvent);
                        }
                        else
                            UiManager.RaiseUiEvent(new UiTutorialBattleHintEvent(rule.hintIndex));
                    }
                    if ( rule.focusToPointer )
                        cameraController.Follow(_hand);
                    if ( rule.unlockUI )
                        UiManager.RaiseUiEvent(new UiTutorialUnlockUiEvent());
                
            }
            return rule;
        }

        public override SequenceOfAction OnMissionComplete(EventWrapper evt)
        {
            // The pointer is hidden before the base mission-complete sequence is built.
            _hand.gameObject.SetActive(false);  
            return base.OnMissionComplete(evt);
        }

        public override bool ReloadWeapon(ICharacter card = null)
        {
            return base.ReloadWeapon(card);
        }
      

        /// <summary>
        /// When the current step's hint points at the utility item or ability UI, picking an
        /// ability completes that step. ActionCount then goes up and the next rule is shown before
        /// base selection runs. For example, ActionCount 0 on such a step becomes 1, and step 1's
        /// pointer and hint appear.
        /// </summary>
        public override void SetCurrentAbility(string abilityid)
        {
            if (CurrentPlaycard!=null && _currentPlaycardRule!=null)
            {
                RuleAction rule = _currentPlaycardRule.GetAction(CurrentPlaycard.ActionCount);
                if (rule != null && rule.hintPointerType != null)
                {
                    if (rule.hintPointerType == typeof (UiTutorialUseUtilityItemEvent) || rule.hintPointerType == typeof (UiTutorialUseAbilityEvent))
                    {
                        CurrentPlaycard.ActionCount++;
                        UpdateTutorialRule(CurrentPlaycard);
                    }
                }
            }
            
            base.SetCurrentAbility(abilityid);
        }
        public override void UpdateGrid(IDynamicObject obj, bool showImpactZone = false)
        {
            if (tacticalGame == null)
                return;
            // Collects tiles by position. A later AddOrUpdate replaces an earlier tile at the same
            // position.
            Dictionary<Vector3, VisualGridData> ll = new Dictionary<Vector3, VisualGridData>();

            bool showMove=true;
            bool showAbilityZone = true;
            VisualGridData? selectedTile = null;

            // Enemies and a null object get no move or ability zones, only the explosion zones
            // added below.
            if (obj != null && !obj.IsEnemy)
            {
                if (obj is ICharacter)
                {
                    RuleTurn rule = GetRuleForTurn(obj as ICharacter);
                    if (rule != null)
                    {
                        RuleAction action = rule.GetAction((obj as ICharacter).ActionCount);
                        if ( action != null )
                        {
                            // showGrid is a bit field, with one bit allowing the ability zone and
                            // another allowing the move range.
                            showAbilityZone = TileMath.CheckBit((int)action.showGrid, (int)RuleShowGridTile.Ability);
                            showMove = TileMath.CheckBit((int)action.showGrid, (int)RuleShowGridTile.Move);
                            if (action.availableCoords != null)
                            {
                                selectedTile = new VisualGridData(new Vector3().From((Point)action.availableCoords), VisualTileType.SelectedTile);
                            }
                        }
                    }
                }

                
                if (obj.cacheInfo.CanMove())
                {
                    if (showMove)
                    {
                        FillMoveRangeZone(obj, ll);
                        if (selectedTile != null)
                            DictionaryExtend.AddOrUpdate(ll, selectedTile.Value.orthoPosition, selectedTile.Value );
                    }
                }
                if (showAbilityZone)
                {
                    FillAbilityZone(obj, showImpactZone, ll);
                }
            }
            
            //Забиваем зоны AI подрывников
            UpdateExplosionStuffZone(ll);
            mapGrid.UpdateGrid(ll);

            UpdateTileUnderCharacters();
           
        }

        /// <summary>
        /// The override is empty and does not call base, so the base pause handling does not run in
        /// this view.
        /// </summary>
        protected override void OnApplicationPause(bool pauseStatus)
        {
            
        }
    }
}
