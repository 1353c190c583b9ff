/*
 * Runs the player-facing view of a tactical battle in Unity. Each frame, Update turns a click on
 * the grid into a cursor state and draws a preview: the move path, a ghost mesh, impact zones and
 * target marks. A second click on the same tile makes OnClickAtTile build a game command, check it
 * and execute it. Game events return as SequenceOfAction stacks from the On* handlers, which
 * update cached entity data, HUD, grid overlays and the current card. Startup runs in the
 * WaitReady coroutine, and isReady gates Update and most command methods until the world has been
 * synced.
 */
using UnityEngine;
using System.Collections;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using System.Collections.Generic;
using System.Linq;
using System;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Events;
using Assets.Scripts.Game;
using Evrino.MadDogs.Game;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI;
using Evrino.MadDogs.Api.Data.Match;
using FyberPlugin;


namespace Game.Tactical.View
{
    /// <summary>
    /// Battle view that owns every spawned entity in allEntities and the grid overlays. Map3D is
    /// required because Awake reads it with GetComponent into mapGrid, and nearly every grid call
    /// goes through that reference. Static Instance points at the first view that ran
    /// InitSingleton.
    /// </summary>
    [RequireComponent(typeof(Map3D))]
    public class TacticalViewInstance : TacticalViewBase
    {     
        public const string UI_LAYER_NAME = "UI_SetItLastPlease";
        /// <summary>
        /// Written to Application.targetFrameRate in Awake, so the whole application is capped at
        /// this rate while the view exists.
        /// </summary>
        public const int FRAME_RATE = 30;

        protected const int SHOWABILITYZONE_TIME = 5;

        /// <summary>
        /// Default text shown over a hovered entity when the current card cannot pay for its
        /// ability. WaitReady replaces it with the localized string from game data as soon as the
        /// game instance is found.
        /// </summary>
        protected string NOT_POINTS_MESSAGE = "НЕТ ОЧКОВ";

        /// <summary>
        /// Entity under the last clicked tile, set in UpdateCursoreState. ResetCursor and
        /// UnregisterObject clear it, so later HUD cleanup never touches an entity that has been
        /// removed.
        /// </summary>
        protected IDynamicObject _mouseOverEntity;
        /// <summary>
        /// Per-cell state keyed by position. The only use shown is that EndTurn clears it.
        /// </summary>
        protected Dictionary<Vector3, bool> prevStateCell = new Dictionary<Vector3, bool>();
        /// <summary>
        /// The set last passed to ShowImpactZone, kept by reference. HideLastImpactZone walks it to
        /// remove frames and warning icons from entities standing in it, then sets it back to null.
        /// </summary>
        protected HashSet<Point> _lastImpactZone;
        /// <summary>
        /// Set by EndTurn and cleared only when OnEndOfTurnEvent runs. While it is true,
        /// OnActionComplete neither moves to the next card nor recomputes the cursor.
        /// </summary>
        protected bool _waitEndTurn;
        /// <summary>
        /// When true, WaitReady zooms the camera one second after the view becomes ready.
        /// </summary>
        protected bool zoomIn = true;
        /// <summary>
        /// When true, NextCard sends EndTurn(1) once it is the player's step and no current card is
        /// left.
        /// </summary>
        protected bool autoTurn = true;

        public HUDManager hudManager { get;protected set; }
        public bool isSurrender { get; protected set; }
        public bool IsMapInitialized { get; set; }
        public bool IsMissionStarted { get; set; }

        /// <summary>
        /// Result of UpdateCursoreState. Move, Target and Ground show the approve button after the
        /// first click. None and Selected hide it.
        /// </summary>
        public enum ActionState { None, Move, Target, Ground, Selected, Invalid }

        public AnimationSoundPlayer animationSoundPlayer { get; protected set; }
        public WeaponShotSoundPlayer weaponShotSoundPlayer { get; protected set; }
        public SpeechSoundPlayer speechSoundPlayer { get; protected set; }
        public UiSoundPlayer uiSoundPlayer { get; protected set; }
        public HitsSoundPlayer hitsSoundPlayer { get; protected set; }

        public Material ghostMaterial;

        /// <summary>
        /// In test builds Awake replaces this reference with an instantiated copy. OnClickAtTile
        /// gives its Click method the first chance to consume a confirmed click.
        /// </summary>
        public Cheats _cheats;

        /// <summary>
        /// Ground transform that AddShadow assigns as the target of each character's shadow
        /// receiver.
        /// </summary>
        public Transform ground;
        [SerializeField]
        protected FastShadowReceiver.LightProjector projector_prefab;
        [SerializeField]
        protected FastShadowReceiver.InfinitePlaneShadowReceiver shadowReceiver_prefab;
        /// <summary>
        /// First Light that FindObjectOfType returns in Awake. Every shadow projector created in
        /// AddShadow uses it as its light.
        /// </summary>
        protected Light sun;
        public IdlesAnimationManager idlesManager { get; protected set; }
        [SerializeField]
        protected GameObject fakeShadow;
        /// <summary>
        /// Grid coordinate of a click on the grid this frame, otherwise null. Update resets it to
        /// null before each check, and UpdateCursoreState returns None whenever it has no value.
        /// </summary>
        protected Vector3? _currentMouseOrthoPosition;

        /// <summary>
        /// Tile of the previous first click. A later click on the same tile confirms the action.
        /// Setting it to _resetPoint means the next click is treated as a first click again.
        /// </summary>
        protected Vector3 _lastMouseClickOrthoPosition;

        protected ActionState _state = ActionState.None;

        /// <summary>
        /// Bit mask for the "World" layer. UpdateStaticObjects limits its occlusion raycasts to
        /// static scenery on that layer.
        /// </summary>
        protected LayerMask maskLayerStaticObject;

        private RaycastHit[] hits = new RaycastHit[2];
 
        /// <summary>
        /// Character last chosen by NextCard, normally the same as CurrentPlaycard. It is cleared
        /// at end of turn and on unregister. ResetCursor redraws its grid, and its tile circle gets
        /// the temp-selected colour unless it is also the current card.
        /// </summary>
        public ICharacter _currentSelected;
        /// <summary>
        /// Winning team, written by AnimationWinLose and OnTeamHasSurrendered and returned by
        /// GetLastTeam.
        /// </summary>
        protected TeamId lastBattleWinTeamId;
        /// <summary>
        /// Action points the previewed move would cost, set only in the Move branch of
        /// UpdateCursoreState. IndicationFor subtracts it, so target marks show whether the ability
        /// is still affordable after that move.
        /// </summary>
        protected int pointsLeft;
        /// <summary>
        /// True only while a valid Move preview is shown. Update draws the ghost mesh every frame
        /// while it stays set.
        /// </summary>
        protected bool isDrawGhost;
        /// <summary>
        /// Tile of the last confirmed click. While the current card is busy, the ghost is not drawn
        /// when the cursor tile equals this tile. Update resets it once the card is no longer busy.
        /// </summary>
        protected Vector3 _tileOnClicked;

        /// <summary>
        /// The first caller becomes the static instance and later calls leave it unchanged.
        /// OnDestroy sets it back to null.
        /// </summary>
        public void InitSingleton()
        {
            if(_instance == null) _instance = this;
        }

        protected virtual void Awake()
        {
            InitSingleton();

            // A single mouse tile is created here and reused for the whole battle. It is parented
            // to the view so the later SetLocalPosition calls use the view's local grid space.
            _selectedTile = (Instantiate(mouseTile_prefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<MouseTile>();
            _selectedTile.transform.parent = transform;

            mapGrid = GetComponent<Map3D>();
            Application.targetFrameRate = FRAME_RATE;

            idlesManager = GetComponent<IdlesAnimationManager>();
            hudManager = GetComponent<HUDManager>();

            // Only test builds clone the cheats object. In other builds the serialized reference
            // is kept as assigned.
            if (BuildParameters.IsTestBuild)
            {
                _cheats = (Instantiate(_cheats.gameObject) as GameObject).GetComponent<Cheats>();
            }

            // Shader globals, so every material that reads these names gets the same backlight
            // colour and direction without a per-material setup.
            Shader.SetGlobalColor("_backlightColor", BacklightColor);
            Shader.SetGlobalVector("_backlightDir", BacklightDirection);

            // NameToLayer gives a layer index and the shift turns it into a single-bit mask. For
            // example, index 8 becomes 256.
            maskLayerStaticObject = 1 << LayerMask.NameToLayer("World");

            sun = FindObjectOfType<Light>();
        }

        /// <summary>
        /// Hides and colours the mouse tile, then starts WaitReady, which does the real
        /// initialization over several frames. The sound players are fetched here because
        /// OnClickAtTile, ApplyCurrentAbility and the spawn callbacks play through them.
        /// </summary>
        protected virtual void Start()
        {
            _selectedTile.IsVisible = false;
            _selectedTile.SetColor(Map3D.COLOR_SELECTED_TILE);

            StartCoroutine(WaitReady());

            // Queue 1999 sits just before Unity's default geometry queue of 2000, so the ghost
            // mesh renders before ordinary opaque geometry.
            ghostMaterial.renderQueue = 1999;

            animationSoundPlayer = SoundManager.GetPlayer<AnimationSoundPlayer>();
            weaponShotSoundPlayer = SoundManager.GetPlayer<WeaponShotSoundPlayer>();
            speechSoundPlayer = SoundManager.GetPlayer<SpeechSoundPlayer>();
            uiSoundPlayer = SoundManager.GetPlayer<UiSoundPlayer>();
            hitsSoundPlayer = SoundManager.GetPlayer<HitsSoundPlayer>();
        }

        /// <summary>
        /// Casts from the mouse position onto the physical ground layer up to 1000 units away.
        /// TileMath is updated only on a hit; on a miss it keeps the coordinates from the previous
        /// press.
        /// </summary>
        protected void UpdateTileMath()
        {
            ray = cameraController.mainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 1000, mapGrid.physicGroundLayer))
            {
                TileMath.PrepareCoords(transform.InverseTransformPoint(hit.point));
            }
        }

        /// <summary>
        /// Per-frame input handling. It refreshes occlusion, cancels the preview while dragging or
        /// over UI, turns a grid click into a cursor state, handles first and second clicks, and
        /// draws the ghost during a Move preview.
        /// </summary>
        protected void Update()
        {
            if (!isReady) return;

            // The camera can be dragged only during the player's own step.
            cameraController.LockDragging = !IsMyStep;

            // Runs before the step check, so scenery that hides characters is faded on every
            // team's turn.
            UpdateStaticObjects();

            bool isDragging = cameraController.IsDragging;
            bool isUiRaycasted = UiManager.IsUiRaycasted();
            // Dragging the camera or pointing at UI drops the whole preview: the spend counter
            // goes to zero, the ghost stops, highlights are cleared and the hover position is
            // reset.
            if (isDragging || isUiRaycasted)
            {
                UiManager.RaiseUiEvent(new UiBattlePointsWillBeSpentByCountEvent(0));
                isDrawGhost = false;
                ResetCursor();
                _lastMouseOverOrthoPosition = _resetPoint;
                HideMouseTile();
            }

            // Grid input is handled only on the player's step with the pointer off UI. While
            // dragging, execution continues, but the click branch below is skipped.
            if (!IsMyStep || isUiRaycasted)
            {
                return;
            }

            // TileMath is refreshed only on mouse press, so TileMath.ortho keeps the last pressed
            // tile for the rest of the frame and for later frames.
            if (InputController.OnMouseDown)
            {
                UpdateTileMath();
            }

            _currentMouseOrthoPosition = null;

            if (IsClickOnGrid && ! isDragging)
            {
                _currentMouseOrthoPosition = TileMath.ortho;
                _state = UpdateCursoreState();

                // Two clicks on one tile confirm it. For example, a click on tile (3,4) stores it
                // and shows the approve button. A second click on (3,4) plays the accept sound,
                // runs OnClickAtTile and resets the stored tile, so a third click starts over.
                if (_lastMouseClickOrthoPosition == TileMath.ortho)
                {
                    uiSoundPlayer.Play(UiSound.BattleGridCellAccept);
                    OnClickAtTile();
                    _lastMouseClickOrthoPosition = _resetPoint;
                    hudManager.HideApproveButton();
                }
                else
                {
                    _lastMouseClickOrthoPosition = TileMath.ortho;
                    if (_state != ActionState.None && _state != ActionState.Selected)
                    {
                        uiSoundPlayer.Play(UiSound.BattleGridCellEmptyClick);
                        // The approve button is placed 0.1 units above the tile centre. The flag
                        // tells the HUD whether the pending action is a move.
                        hudManager.ShowApproveButton(TileMath.unit + Vector3.up * 0.1f, _state == ActionState.Move);
                    }
                    else
                    {
                        hudManager.HideApproveButton();
                    } 
                }
            }

            // The ghost is shown only for a Move preview of a card whose movement is not locked,
            // such as a card that is not using an equipment-provided ability.
            if (isDrawGhost && CurrentPlaycard != null && !CurrentPlaycard.IsLockMovement)
            {
                // Once the card is idle, the remembered click tile is cleared so the ghost can be
                // drawn anywhere again.
                if (!CurrentPlaycard.IsBusy)
                {
                    _tileOnClicked = _resetPoint;
                }
                
                if (_tileOnClicked != TileMath.ortho)
                {
                    // Drawn at the mouse tile's world position with the card's current facing and
                    // unit scale, so the ghost shows the card standing on the target tile.
                    DrawGhost(CurrentPlaycard.GhostMesh, _selectedTile.transform.position, CurrentPlaycard.Renderer.transform.rotation, Vector3.one);
                } 
            }
        }

        /// <summary>
        /// Hides the approve button, forgets the last click so the next click counts as a first
        /// click, recomputes the cursor state, and plays the rollover sound for actionable states
        /// only.
        /// </summary>
        private void UpdateState()
        {
            hudManager.HideApproveButton();
            _lastMouseClickOrthoPosition = _resetPoint;
            _state = UpdateCursoreState();
            if (_state != ActionState.None && _state != ActionState.Selected)
            {
                uiSoundPlayer.Play(UiSound.BattleGridCellRollOver);
            }
        }

        public TeamId GetLastTeam()
        {
           return lastBattleWinTeamId;
        }

        /// <summary>
        /// Clears every highlight first, then decides what a click on _currentMouseOrthoPosition
        /// would do for CurrentPlaycard and draws that preview. A ground ability wins on any tile
        /// that is not blocked or forbidden. After that come targeted abilities on shootable,
        /// targeted or busy cells, then moves on free cells. A targeted cell with nothing else
        /// possible gives Selected. It returns None outside the player's step or when there was no
        /// click.
        /// </summary>
        protected virtual ActionState UpdateCursoreState()    {
            
            ResetCursor();

            var state = ActionState.None;
            // Reset so that only a successful Move preview leaves a nonzero cost, which
            // IndicationFor and the spend-points event then read.
            pointsLeft = 0;

            UnHighlightEntities();

            HideMouseTile();
            // Repositions the mouse tile at TileMath.unit but leaves it hidden. The Move branch
            // later shows it again with the path cost.
            ShowMouseTile(false);

            isDrawGhost = false;
            
            // Проверяем, что сейчас наш ход 

            if (!IsMyStep)
            {
                return state;
            }

            Vector3 _cpos = TileMath.ortho;

            if (!_currentMouseOrthoPosition.HasValue)
                return state;

            _cpos = _currentMouseOrthoPosition.Value;

            var cell = GetCellState(_cpos);
            // The entity on the clicked tile is remembered so ResetCursor can clear its frame,
            // text and sight icon the next time the state is recomputed.
            _mouseOverEntity = GetEntityByOrthoPosition(_cpos);

            // Если карта не занята и активная карта не занята

            if (CurrentPlaycard != null && !CurrentPlaycard.IsBusy)
            {
                // For an enemy current card, targets are marked in its ability zone centred on the
                // clicked tile.
                if (CurrentPlaycard.IsEnemy)
                {
                    IndicationFor(CurrentPlaycard, _cpos, GetCurrentAbilityZone(CurrentPlaycard, _cpos.ToPoint()));
                }

                var isHavePoints = CurrentPlaycard.cacheInfo.HaveActionPoints();
                // Zone of the current ability around the card's actual position. It is used to
                // test whether the clicked tile is reachable and as the fallback area for target
                // marks.
                var range = GetCurrentAbilityZone(CurrentPlaycard, CurrentPlaycard.cacheInfo.data.Position);

                if (isHavePoints && cell != CellState.Blocked && cell != CellState.Forbidden && CurrentPlaycard.abilities.CurrentTemplate.Type == AbilityType.Ground)
                {
                    // The check uses TileMath.ortho, which equals _cpos here because
                    // _currentMouseOrthoPosition was just set from it.
                    if (!CanUseCurrentAbility(CurrentPlaycard, null, TileMath.ortho))
                    {
                        return state;
                    }

                    state = ActionState.Ground;

                    var rangeCells = range;

                    var ability = CurrentPlaycard.abilities.Current;

                    // State is Ground even when the tile is out of range, but the impact zone and
                    // its target marks are drawn only for tiles inside the range.
                    if (rangeCells.Any(x => x == _cpos.ToPoint()))
                    {
                        var zone = GetImpactZone(CurrentPlaycard.cacheInfo.data.Position, _cpos.ToPoint(), ability);
                        IndicationFor(CurrentPlaycard, _cpos, zone);
                        ShowImpactZone(zone);
                    }
                }
                else
                {
                    // The targeted branch is taken when the current ability is Targeted and the
                    // cell can be shot at or holds an entity. An empty cell never yields Target,
                    // because state changes only when an entity is found.
                    if ((CurrentPlaycard.abilities.OperativeAbilityCanShotAtCell(_cpos) || cell == CellState.Targeted || cell == CellState.Busy) && CurrentPlaycard.abilities.CurrentTemplate.Type == AbilityType.Targeted)
                    {
                        var target = false;

                        if (_mouseOverEntity != null)
                        {
                            target = CanUseCurrentAbility(CurrentPlaycard, _mouseOverEntity, _cpos);
                            state   = target ? ActionState.Target : ActionState.None;
                        }

                        // Without action points no zone or target marks are drawn, although a
                        // valid target still sets state to Target.
                        if (isHavePoints)
                        {
                            var zone = new HashSet<Point>();
                            if (target && CurrentPlaycard.abilities.CurrentTemplate.ImpactZone != null)
                            {
                                zone = GetImpactZone(CurrentPlaycard.cacheInfo.data.Position, _cpos.ToPoint(), CurrentPlaycard.abilities.Current);
                                ShowImpactZone(zone);
                            }

                            // Marks every valid target in the card's full range from its own
                            // position. The optional impact zone above is drawn in addition to
                            // this.
                            IndicationFor(CurrentPlaycard, Vector3Extend.From(Vector3.zero, CurrentPlaycard.cacheInfo.data.Position), range);
                        }
                    }

                    else if (cell == CellState.Free && CurrentPlaycard.cacheInfo.CanMove() && !CurrentPlaycard.IsMoving && !CurrentPlaycard.IsLockMovement)
                    {
                        List<Point> path = null;
                        int length = 0;

                        path = GetPath(CurrentPlaycard.orthoPosition, _cpos);
                        // The path includes the start tile, so the step count is one less than the
                        // number of points. For example, 4 points give 3 steps, and a null path
                        // gives 0.
                        length = path == null ? 0 : path.Count - 1;

                        var moveCommand = CreateMoveCommand(CurrentPlaycard.Id, _cpos.ToPoint());
                        // The same CheckFast test as OnClickAtTile, so the preview is shown only
                        // for moves the game would accept.
                        bool moveConditionCheck = moveCommand.GetCondition().CheckFast(tacticalGame);

                        if (path != null && moveConditionCheck == true)
                        {
                            state = ActionState.Move;
                            // For example, a 3-step move at speed 2 costs ceil(1.5) = 2 points.
                            pointsLeft = HowManyPointsIsSpentOnTravel(CurrentPlaycard, length);

                            // Targets are marked as seen from the destination tile. With
                            // pointsLeft already set, their marks reflect the points left after
                            // the move.
                            IndicationFor(CurrentPlaycard, _cpos, GetCurrentAbilityZone(CurrentPlaycard, _cpos.ToPoint()));
                            ShowPath(path);

                            // The tile and its cost label are shown only when the move has at
                            // least one step.
                            ShowMouseTile(length > 0, pointsLeft);

                            isDrawGhost = true;

                            UiManager.RaiseUiEvent(new UiBattlePointsWillBeSpentByCountEvent(pointsLeft));
                        }
                        else
                        {
                            // For an unreachable or rejected move, targets are marked from the
                            // card's current position instead and the spend counter is cleared.
                            IndicationFor(CurrentPlaycard, Vector3Extend.From(Vector3.zero, CurrentPlaycard.cacheInfo.data.Position), range);
                            UiManager.RaiseUiEvent(new UiBattlePointsWillBeSpentByCountEvent(0));
                        }
                    }
                    else if (cell == CellState.Targeted)
                    {
                        UiManager.RaiseUiEvent(new UiBattlePointsWillBeSpentByCountEvent(0));
                        state = ActionState.Selected;
                    }
                }
            }
            else if (cell == CellState.Targeted)
            {
                state = ActionState.Selected;
            }

            return state;
        }

        /// <summary>
        /// Graphics.DrawMesh draws for the current frame only, so Update must call this every frame
        /// while the ghost is wanted. Only the main camera draws it, on layer 0 and submesh 0. It
        /// casts no shadows, receives none and uses no light probes.
        /// </summary>
        protected void DrawGhost(Mesh mesh, Vector3 worldPos, Quaternion rotation, Vector3 scale)
        {
            if (mesh != null)
            {
                var ghostMatrix = Matrix4x4.TRS(worldPos, rotation, scale);
                Graphics.DrawMesh(mesh, ghostMatrix, ghostMaterial, 0, cameraController.mainCamera, 0, null, false, false, false);
            }
        }

        /// <summary>
        /// Removes the part of the vector from the camera to the point that lies along the camera's
        /// forward axis. This gives the point's projection onto the plane through the camera. For
        /// example, with the camera at the origin looking along +Z, point (2,3,10) becomes (2,3,0).
        /// </summary>
        private Vector3 ProjectToCameraPlane(Vector3 point)
        {
            Vector3 v = point - cameraController.transform.position;
            Vector3 n = Vector3.Project(v, cameraController.transform.forward);
            return point - n;
        }

        /// <summary>
        /// Fades static scenery that hides characters. After the map call, every visible entity
        /// that is not ExplosiveStuff casts two rays parallel to the camera's forward axis, through
        /// points offset diagonally from its position. Each ChangeOpacity component hit is flagged
        /// as overlapping a character.
        /// </summary>
        protected void UpdateStaticObjects()
        {
            mapGrid.ObjectInWorldUnoverlapByCharacter();
            foreach (var kv in allEntities)
            {
                if (kv.Value != null && !(kv.Value is ExplosiveStuff))
                {
                    var obj = kv.Value;
                    if (obj.Visible)
                    {
                        Ray ray;
                        Vector3 pos;

                        // First sample point: +0.3 tile on X and −0.3 tile on Z. With a tile size
                        // of 1, that is (+0.3, 0, −0.3) from the entity's position.
                        pos = obj.transform.position + new Vector3(TileMath.tileSize * 0.3f, 0f, -TileMath.tileSize * 0.3f);
                        Vector3 dir = ProjectToCameraPlane(pos);
                        // The origin lies on the camera plane and the direction points at the
                        // sample, so the ray runs along the camera's view direction through that
                        // point, up to 2000 units.
                        ray = new Ray(dir, (pos - dir));


                        // RaycastNonAlloc reuses the two-slot hits buffer, so at most two
                        // occluders per ray are flagged. Slots beyond the returned count keep
                        // earlier results, so only the returned count of entries is read.
                        int hitCount = Physics.RaycastNonAlloc(ray, hits, 2000, maskLayerStaticObject);
                        if(hitCount > 0)
                        {
                            for(int i = 0; i < hitCount; i++)
                            {
                                var hit = hits[i];
                                if(hit.transform == null)
                                {
                                    continue;
                                }
                                var horizontalShaderAgent = hit.transform.GetComponent<ChangeOpacity>();
                                if (horizontalShaderAgent != null)
                                {
                                    horizontalShaderAgent.IsHaveOverlapByCharacter = true;
                                }
                            }
                        }

                        // Subtracting the same vector gives the opposite diagonal corner, (−0.3,
                        // 0, +0.3) for a tile size of 1. The pair of rays covers both sides of the
                        // character.
                        pos = obj.transform.position - new Vector3(TileMath.tileSize * 0.3f, 0f, -TileMath.tileSize * 0.3f);
                        dir = ProjectToCameraPlane(pos);
                        ray = new Ray(dir, (pos - dir));
                        hitCount = Physics.RaycastNonAlloc(ray, hits, 2000, maskLayerStaticObject);
                        if (hitCount > 0)
                        {
                            for (int i = 0; i < hitCount; i++)
                            {
                                var hit = hits[i];
                                if (hit.transform == null)
                                {
                                    continue;
                                }
                                var horizontalShaderAgent = hit.transform.GetComponent<ChangeOpacity>();
                                if (horizontalShaderAgent != null)
                                {
                                    horizontalShaderAgent.IsHaveOverlapByCharacter = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Points are rounded up per started block of speed. For example, length 5 at speed 2 gives
        /// ceil(2.5) = 3. A speed of zero or less costs 0 rather than dividing by zero.
        /// </summary>
        public int HowManyPointsIsSpentOnTravel(ICharacter card, int length)
        {
            float speed = card.cacheInfo.data.Movement.Speed;
            return speed > 0 ? Mathf.CeilToInt(length / speed) : 0;
        }

        /// <summary>
        /// Tells whether the card can still use its current ability after spending pointsLeft.
        /// Enemy cards are judged only by counter-opportunity points: a base of 1 plus every active
        /// CounterOpportunityPointsModifier. Other cards need a shot left for RangedAttack and
        /// enough action points for the ability cost. A null card gives false.
        /// </summary>
        protected bool HavePointsForApplyCurrentAbility(IDynamicObject card, int pointsLeft)
        {
            if (card != null)
            {
                if (card.IsEnemy)
                {
                    var count = 1;

                    foreach (var e in card.cacheInfo.data.Effects.Active)
                    {
                        if (e.Attribute == EffectAttribute.CounterOpportunityPointsModifier)
                        {
                            // The applied value is cast to int, dropping any fraction. For
                            // example, one modifier of −1 brings the count to 0 and the result to
                            // false.
                            count += (int)e.AppliedValue;
                        }
                    }

                    return count > 0;
                }

                var ability = card.abilities.Current;

                if (ability != null && ability.TemplateId == "RangedAttack" && card.cacheInfo.ShotsLeft <= 0)
                {
                    return false;
                }

                // For example, 5 action points with a 2-point move pending leave 3, enough for an
                // ability costing 3 but not one costing 4.
                return card.cacheInfo.ActionPoints - pointsLeft >= GetCostAbility(card, ability);
            }
            return false;
        }

        // ShowPath + HidePath

        protected void ShowPath(List<Point> path)
        {
            // Grid points are converted to local unit positions and expanded into spline control
            // points. The spline is then sampled five times per control point. For example, 4
            // control points give 20 segments and 21 vertices from t = 0 to t = 1, each
            // transformed into world space.
            Vector3[] points = PathSegment.PathControlPointGenerator(path.Select(x=> TileMath.OrthoToUnit(Vector3Extend.From(Vector3.zero, x))).ToArray());
            int SmoothAmount = points.Length * 5;

            _lineOfPath.SetVertexCount(SmoothAmount + 1);

            for (int i = 0; i <= SmoothAmount; i++)
            {
                Vector3 cp = PathSegment.Interp(points, (float)i / (float)SmoothAmount);

                _lineOfPath.SetPosition(i, transform.TransformPoint(cp));
            }
        }

        /// <summary>
        /// Setting zero vertices clears the path line without destroying it.
        /// </summary>
        protected void HidePath()
        {
            _lineOfPath.SetVertexCount(0);
        }

        /// <summary>
        /// Each point becomes a LethalArea tile. The set is remembered by reference so
        /// HideLastImpactZone can undo the entity marks later.
        /// </summary>
        protected void ShowImpactZone(HashSet<Point> points)
        {
            _lastImpactZone = points;

            var tileData = new List<VisualGridData>();

            foreach (var point in points)
            {
                var orth = Vector3Extend.From(Vector3.zero, point);
                tileData.Add(new VisualGridData(orth, VisualTileType.LethalArea));
            }

            mapGrid.ShowImpactZone(tileData);
        }

        /// <summary>
        /// Clears the frame and warning icon of any entity standing on a tile of the last zone,
        /// undoing the ally marks IndicationFor draws for ground abilities. It then forgets the
        /// zone. The map's impact overlay is hidden even when no zone was remembered.
        /// </summary>
        protected void HideLastImpactZone()
        {
            if (_lastImpactZone != null)
            {
                foreach (var point in _lastImpactZone)
                {
                    var orth = Vector3Extend.From(Vector3.zero, point);

                    foreach (var kv in allEntities)
                    {
                        var entity = kv.Value;

                        if (entity != null && entity.orthoPosition == orth)
                        {
                            entity.HideFrame();
                            entity.HUD.WarningIconVisible(false);
                        }
                    }
                }

                _lastImpactZone = null;
            }

            mapGrid.HideImpactZone();
        }

        /// <summary>
        /// Does nothing while the grid is locked or there is no current card. The tile becomes
        /// visible only on visible parts of the map. A cost label is shown only for a positive
        /// value, so 0 leaves the previous label unchanged.
        /// </summary>
        protected void ShowMouseTile(bool isVisible, int pathLength = 0)
        {
            if (mapGrid.IsLockGrid) return;

            if (CurrentPlaycard == null) return;

            _selectedTile.IsVisible = mapGrid.IsVisiblePart(TileMath.ortho) ? isVisible : false;

            var localUnit = TileMath.unit;
            _selectedTile.SetLocalPosition(localUnit);

            if (pathLength > 0)
            {
                _selectedTile.ShowLength(pathLength);
            }
        }

        /// <summary>
        /// Hides the mouse tile and the path line together, so a preview is never left half-drawn.
        /// </summary>
        protected void HideMouseTile()
        {
            _selectedTile.IsVisible = false;

            HidePath();
        }
        
        /// <summary>
        /// Clears the grid overlay, puts back only the explosive-stuff zones, pushes them to the
        /// map and refreshes the circles under characters. Move starts, world syncs and turn
        /// changes use it to drop any character-specific zones.
        /// </summary>
        protected void ResetGrid()
        {
            mapGrid.ResetGrid(false);

            var updateData = new Dictionary<Vector3, VisualGridData>();

            UpdateExplosionStuffZone(updateData);

            mapGrid.UpdateGrid(updateData, true);

            UpdateTileUnderCharacters();
        }

        /// <summary>
        /// Adds the ability edge of each visible, living ExplosiveStuff to the update data. Its
        /// explosion icon is shown when the stuff belongs to the other side or the current card
        /// could use its ability on it. Otherwise the icon is hidden.
        /// </summary>
        protected void UpdateExplosionStuffZone(Dictionary<Vector3, VisualGridData> data)
        {
            // The query is turned into a list before the loop, so the loop works on a snapshot of
            // allEntities.
            var stuffEntities = allEntities.Where(x => x.Value is ExplosiveStuff).Select(x => x.Value).ToList();
            foreach (var entity in stuffEntities)
            {
                if (entity == null || !entity.Visible || entity.IsDead)
                {
                    continue;
                }

                FillEdgeOfAbility(entity, true, data);

                if (entity.IsEnemy || CanUseCurrentAbility(CurrentPlaycard, entity, entity.orthoPosition))
                {
                    entity.HUD.ExplosionIconVisible(true);
                }
                else
                {
                    entity.HUD.ExplosionIconVisible(false);
                }
            }
        }

        /// <summary>
        /// Builds a fresh overlay for one object. A visible enemy gets its ability zone. An own
        /// card gets its move range when it can move, plus its ability zone. Explosive zones are
        /// always added, so a null object leaves only those. Nothing happens before the game
        /// instance exists.
        /// </summary>
        public virtual void UpdateGrid(IDynamicObject obj, bool showImpactZone=false)
        {
            if (tacticalGame == null)
            {
                return;
            }

            var updateData = new Dictionary<Vector3, VisualGridData>();

            if (obj != null)
            {
                if (obj.IsEnemy)
                {
                    if (obj.Visible)
                    {
                        FillAbilityZone(obj, showImpactZone, updateData);
                    }
                }
                else
                {
                    var canMove = obj.cacheInfo.CanMove();

                    if (canMove)
                    {
                        FillMoveRangeZone(obj, updateData);
                    }

                    FillAbilityZone(obj, showImpactZone, updateData);
                }
            }

            UpdateExplosionStuffZone(updateData);

            mapGrid.UpdateGrid(updateData, true);
            UpdateTileUnderCharacters();
        }

        /// <summary>
        /// Unlike UpdateGrid, this adds the object's ability edge to the grid that is already
        /// shown, so it layers on the current overlay. It does nothing for a missing game, a null
        /// object or an invisible object.
        /// </summary>
        protected void ShowEdgeOfAbility(IDynamicObject obj, bool showImpactZone = false)
        {
            if (tacticalGame == null)
            {
                return;
            }

            var currentGrid = mapGrid.CurrentGrid;
            if (obj != null)
            {
                if (!obj.Visible)
                {
                    return;
                }

                FillEdgeOfAbility(obj, showImpactZone, currentGrid);

                mapGrid.UpdateGrid(currentGrid, true);
            }
        }

        /// <summary>
        /// Recolours the circle under every entity. Team colour comes first, the temp-selected
        /// colour overrides it, and the current card is set back to its team colour. An entity
        /// counts as not busy when it is not moving, visible, active and alive. The current card
        /// must also still have actions.
        /// </summary>
        public void UpdateTileUnderCharacters()
        {
            foreach (var kv in allEntities)
            {
                if (kv.Value != null)
                {
                    var character = kv.Value;

                    var notBusy = !character.IsMoving && character.Visible && ! character.IsInactive && !character.IsDead;
                    var color = Color.white;

                    if (character.IsEnemy)
                    {
                        color = Map3D.COLOR_CHAR_ENEMY_TILE;
                    }
                    else
                    {
                        color = Map3D.COLOR_CHAR_ALLY_TILE;
                    }

                    if (character == _currentSelected)
                    {
                        color = Map3D.COLOR_CHAR_TEMPSELECTED_TILE;
                    }

                    if (character == CurrentPlaycard)
                    {
                        color = (!character.IsEnemy) ? Map3D.COLOR_CHAR_ALLY_TILE : Map3D.COLOR_CHAR_ENEMY_TILE;
                        notBusy &= HaveActions(CurrentPlaycard);
                    }

                    mapGrid.UpdateCircleUnderCharacter(character.Id, character.orthoPosition, color, notBusy, character == CurrentPlaycard, notBusy);
                }
            }
        }

        /// <summary>
        /// Performs the confirmed click. Cheats get the first chance to handle it. On a free cell a
        /// Ground ability is applied or the card moves along its path. On a targeted or busy cell,
        /// or one the operative ability can shoot at, the current ability is applied to the entity
        /// there.
        /// </summary>
        protected virtual void OnClickAtTile()
        {   
            if (_cheats != null && _cheats.Click())
            {
                return;
            }

            // Remembered so Update does not draw the ghost at the tile the busy card is heading
            // to.
            _tileOnClicked = TileMath.ortho;

            var cell = GetCellState(TileMath.ortho);
            // A free cell that the current card's operative ability can shoot at is treated as a
            // target cell, not a move destination.
            var hasOperativeAbilityCanShotAtCell = CurrentPlaycard != null && CurrentPlaycard.abilities.OperativeAbilityCanShotAtCell(_tileOnClicked);

            if (cell == CellState.Free  && !hasOperativeAbilityCanShotAtCell)
            {
                if (CurrentPlaycard != null)
                {
                    if (CurrentPlaycard.abilities.CurrentTemplate.Type == AbilityType.Ground)
                    {
                        if (CanUseCurrentAbility(CurrentPlaycard, null, TileMath.ortho))
                        {
                            ApplyCurrentAbility(CurrentPlaycard.Id.ToString(), null, TileMath.ortho);
                            HideLastImpactZone();
                        }
                    }
                    else
                    {
                        var path = GetPath(CurrentPlaycard.orthoPosition, TileMath.ortho);
                        if (path != null && tacticalGame != null)
                        {
                            if (!CurrentPlaycard.IsLockMovement)
                            {
                                // The move command is rebuilt and checked again at click time,
                                // because the game state may have changed since the preview.
                                var moveCommand = CreateMoveCommand(CurrentPlaycard.Id, TileMath.ortho.ToPoint());
                                bool moveConditionCheck = moveCommand.GetCondition().CheckFast(tacticalGame);
                                if (moveConditionCheck == true)
                                {
                                    speechSoundPlayer.Play("SpeechAction_Steps_AB", CurrentPlaycard);
                                    tacticalGame.CommandProcessor.Execute(moveCommand);
                                    
                                    isDrawGhost = false;
                                    HideMouseTile();

                                    // The circle is marked as having no actions right away.
                                    // OnActionComplete restores it with the real value once the
                                    // move has finished.
                                    mapGrid.UpdateCircleUnderCharacter(CurrentPlaycard.Id, CurrentPlaycard.orthoPosition, false);
                                }
                                else
                                {
                                    // Only the first failed condition from the full check is
                                    // logged.
                                    Log.Warn(moveCommand.GetCondition().Check(tacticalGame, true).First());
                                }
                            }
                        }
                    }
                }
            }
            else if (cell == CellState.Targeted || cell == CellState.Busy || hasOperativeAbilityCanShotAtCell)
            {
                var card = GetEntityByOrthoPosition(TileMath.ortho);
                if (card != null)
                {
                    // Invisible or inactive entities on the clicked tile cannot be targeted, and
                    // the click is ignored.
                    if (!card.Visible || card.IsInactive)
                    {
                        return;
                    }

                    if (CanUseCurrentAbility(CurrentPlaycard, card, TileMath.ortho))
                    {
                        ApplyCurrentAbility(CurrentPlaycard.Id.ToString(), card.cacheInfo.data, TileMath.ortho);
                    }
                }
            }
        }

        /// <summary>
        /// For an own current card that cannot pay for its ability even without moving, shows the
        /// no-points message over the hovered entity for two seconds. The entity is captured in a
        /// local so the hide callback still reaches it after the hover changes.
        /// </summary>
        protected void ShowOpportunity()
        {
            if (_mouseOverEntity == null || CurrentPlaycard == null)
                return;

            if (!_mouseOverEntity.Visible || _mouseOverEntity.IsInactive || CurrentPlaycard.IsEnemy)
                return;

            if (!HavePointsForApplyCurrentAbility(CurrentPlaycard, 0))
            {
                _mouseOverEntity.HUD.ShowTextInfo(NOT_POINTS_MESSAGE);
                var timeToHide = 2f;
                var lastEntity = _mouseOverEntity;
                this.WaitTime(() =>
                {
                    lastEntity.HUD.HideTextInfo();
                }, timeToHide);
            }
        }

        /// <summary>
        /// Clears the preview tied to the hovered entity: impact zone, frame, text, sight icon and
        /// shoot marks. If there was a hovered entity, the selected character's grid is redrawn
        /// unless that character is moving. The mouse tile flag is set to shown before anything is
        /// drawn again.
        /// </summary>
        protected void ResetCursor()
        {  
            _isShowMouseTile = true;
            HideLastImpactZone();

            if (_mouseOverEntity != null)
            {
                _mouseOverEntity.HideFrame();
                _mouseOverEntity.HUD.HideTextInfo();
                _mouseOverEntity.HUD.SightIconVisible(false, HUDSightIcon.SightIconType.Default);

                UiManager.RaiseUiEvent(new UiBattleUpdateShootMarksEvent(_mouseOverEntity, false, false));

                if(_currentSelected != null && !_currentSelected.IsMoving)
                {
                    UpdateGrid(_currentSelected);
                }
            }

            _mouseOverEntity = null;
        }

        /// <summary>
        /// Marks each visible, active entity in Zone that the ability template accepts as a target.
        /// Entities on another team get the enemy frame, and for an own card also shoot marks, a
        /// sight icon and a cost circle. Same-team entities get a frame and warning icon for ground
        /// abilities, or a sight icon and cost circle for targeted ones. Nothing is marked when the
        /// card is null or has no current ability.
        /// </summary>
        protected void IndicationFor(IDynamicObject card, Vector3 ortho, HashSet<Point> Zone)
        {
            if (card != null)
            {
                var targetCards = new List<IDynamicObject>();
                var ability = card.abilities.Current;

                if (ability == null)
                    return;

                targetCards = GetEntitiesInZone(Zone);

                // Computed once with the pending move cost, so all marks in this call agree on
                // whether the shot is still affordable.
                var isHavePoints = HavePointsForApplyCurrentAbility(card, pointsLeft);

                foreach (var targetCard in targetCards)
                {
                    if (!targetCard.Visible || targetCard.IsInactive)
                       continue;

                    // Team is compared with the acting card, not with the player, so an enemy
                    // card's targets are the player's units.
                    var isEnemy = targetCard.teamId != card.teamId;

                    if (!card.abilities.CurrentTemplate.CheckTarget(new AbilityContext(card.abilities.Current, card.abilities.CurrentTemplate, card.cacheInfo.data), targetCard.cacheInfo.data, null))
                    {
                        continue;
                    }

                    if (isEnemy)
                    {
                        // Frame
                        targetCard.ShowFrame(COLOR_UNDERATTACK_ENEMY);

                        if (!card.IsEnemy)
                        {
                            var pointToReduce = GetCostAbility(card, ability);
                            // Line of sight is checked from the given position to the target. In a
                            // Move preview that position is the destination tile, not the card's
                            // current tile.
                            var haveObstacle = HaveObstacleInLine(ortho.ToPoint(), targetCard.cacheInfo.data.Position.ToPoint());

                            UiManager.RaiseUiEvent(new UiBattleUpdateShootMarksEvent(targetCard, isHavePoints, haveObstacle));

                            // Both branches update the cost circle the same way. They differ only
                            // in whether the sight icon shows the obstacle variant.
                            if (haveObstacle)
                            {
                                targetCard.HUD.SightIconVisible(isHavePoints, HUDSightIcon.SightIconType.WithDefine);
                                mapGrid.UpdateCircleUnderCharacterInfo(targetCard.Id, Vector3Extend.From(Vector3.zero, targetCard.cacheInfo.data.Position), pointToReduce, targetCard.Visible && !targetCard.IsMoving, isHavePoints);
                            }
                            else
                            {
                                targetCard.HUD.SightIconVisible(isHavePoints, HUDSightIcon.SightIconType.Default);
                                mapGrid.UpdateCircleUnderCharacterInfo(targetCard.Id, Vector3Extend.From(Vector3.zero, targetCard.cacheInfo.data.Position), pointToReduce, targetCard.Visible && !targetCard.IsMoving, isHavePoints);
                            }
                        }
                    }
                    else
                    {
                        // Frame
                        if (card.abilities.CurrentTemplate.Type == AbilityType.Ground) // GroundArea
                        {
                            targetCard.ShowFrame(COLOR_UNDERATTACK_ALLY);
                            targetCard.HUD.WarningIconVisible(true);
                        }
                        else if (card.abilities.CurrentTemplate.Type == AbilityType.Targeted)
                        {
                            var pointToReduce = GetCostAbility(card, ability);
                            targetCard.HUD.SightIconVisible(isHavePoints, HUDSightIcon.SightIconType.Default);
                            mapGrid.UpdateCircleUnderCharacterInfo(targetCard.Id, Vector3Extend.From(Vector3.zero, targetCard.cacheInfo.data.Position), pointToReduce, targetCard.Visible && !targetCard.IsMoving, isHavePoints);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of IndicationFor. Every registered entity loses its shoot marks, frame,
        /// sight and warning icons, and cost circle.
        /// </summary>
        protected void UnHighlightEntities()
        {
            foreach (var kv in allEntities)
            {
                var card = kv.Value;
                if (card != null)
                {
                    UiManager.RaiseUiEvent(new UiBattleUpdateShootMarksEvent(card, false, false));
                    card.HideFrame();
                    card.HUD.SightIconVisible(false, HUDSightIcon.SightIconType.Default);
                    card.HUD.WarningIconVisible(false);
                    mapGrid.UpdateCircleUnderCharacterInfo(card.Id, card.orthoPosition, 0, false, false);
                }
            }
        }

        /// <summary>
        /// Builds the command that matches the ability template's type, checks it and executes it,
        /// or logs the first failed condition. sourceId must be a numeric entity id, because
        /// int.Parse throws otherwise. For Targeted abilities targetInfo must not be null, since
        /// its Id is read. Nothing happens before the view is ready.
        /// </summary>
        public void ApplyCurrentAbility(string sourceId, EntityInfo targetInfo, Vector3 targetPosition)
        {
            if (!isReady)
            {
                return;
            }

            var source = GetEntityByID(int.Parse(sourceId)) as ICharacter;

            var ability = source != null ? source.abilities.Current : null;

            if (source != null && ability != null && tacticalGame != null)
            {
                // The template is read from game data by id, so the type switch follows the game's
                // definition of the current ability.
                var abilityTemplate = tacticalGame.GameData.GetAbilityTemplate(ability.TemplateId);

                switch (abilityTemplate.Type)
                {
                    case AbilityType.Ground:
                        {
                            var command = new UseGroundAbilityCommand()
                            {
                                StuffOrPlaycardId = source.cacheInfo.data.Playcard.Id,
                                AbilityTemplateId = ability.TemplateId,
                                TargetPosition = targetPosition.ToPoint()
                            };

                            if (command.GetCondition().CheckFast(tacticalGame))
                            {
                                tacticalGame.CommandProcessor.Execute(command);
                            }
                            else
                            {
                                Log.Warn(command.GetCondition().Check(tacticalGame, true).First());
                            }
                        }
                        break;
                    case AbilityType.Targeted:
                        {
                            // The click sound and shot-start speech play before the condition
                            // check.
                            uiSoundPlayer.Play(UiSound.BattleCharacterAttackClick);
                            speechSoundPlayer.Play("SpeechReaction_ShotStart_AB", source);

                            var command = new UseTargetedAbilityCommand()
                            {
                                StuffOrPlaycardId = source.cacheInfo.data.Playcard.Id,
                                AbilityTemplateId = ability.TemplateId,
                                TargetStuffOrPlaycardId = targetInfo.Id
                            };

                            if (command.GetCondition().CheckFast(tacticalGame))
                            {
                                tacticalGame.CommandProcessor.Execute(command);
                            }
                            else
                            {
                                Log.Warn(command.GetCondition().Check(tacticalGame, true).First());
                            }
                        }
                        break;
                    case AbilityType.Self:
                        {
                            var command = new UseSelfAbilityCommand()
                            {
                                StuffOrPlaycardId = source.cacheInfo.data.Playcard.Id,
                                AbilityTemplateId = ability.TemplateId
                            };

                            if (command.GetCondition().CheckFast(tacticalGame))
                            {
                                tacticalGame.CommandProcessor.Execute(command);
                            }
                            else
                            {
                                Log.Warn(command.GetCondition().Check(tacticalGame, true).First());
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the playback for an ability used by the source entity. During the opponent's
        /// step, a first action makes an enemy character the current card when it is a different
        /// card, or when the ability is Self or Ground. The source's own ability actions follow.
        /// The sequence is empty when the source id is empty or unknown.
        /// </summary>
        public SequenceOfAction OnApplyAbility(EventWrapper evt)
        {
            var stack = new SequenceOfAction();

            var source = string.IsNullOrEmpty(evt.sourceId) ? null : GetEntityByID(int.Parse(evt.sourceId));

            if (source != null)
            {
                stack.Add(new SequenceOfAction.QAction(() =>
                {
                    if (!IsMyStep)
                    {
                        if (source.IsEnemy && source is ICharacter)
                        {
                            var ability = GetAbilityTemplate((evt.evt as AbilityIsUsedEvent).AbilityTemplateId);
                            if (CurrentPlaycard != source || ability.Type == AbilityType.Self || ability.Type == AbilityType.Ground)
                            {
                                NextCard(source as ICharacter);
                            }
                        }
                    }

                    return SequenceOfAction.ActionStatus.Next;
                }));

                stack.AddRange(source.UseAbility(evt));

                // The Break condition is the source's death, checked against the sequence built so
                // far.
                stack.Break(() => source.IsDead);
            }

            return stack;
        }

        /// <summary>
        /// One action makes the shot's target flinch, using the weapon template taken from the miss
        /// event's ability.
        /// </summary>
        public SequenceOfAction OnMissWepon(EventWrapper evt)
        {
            var sequenceOfAction = new SequenceOfAction();
            sequenceOfAction.Add(new SequenceOfAction.QAction(() =>
            {
                var abilityTemplateId = EventQueueHandler.GetWeaponTemplateId((evt.evt as ShotMissTargetEvent).Ability);
                FlinchCharacter(evt.sourceId, evt.targetId, abilityTemplateId);

                return SequenceOfAction.ActionStatus.Next;
            }));

            return sequenceOfAction;
        }

        /// <summary>
        /// Makes the target flinch away from the attacker using the weapon's damage and attack
        /// types. If the weapon is not found, it logs and falls back to SingleHit and Attack1. An
        /// empty sourceID, or either id not resolving to a character, means no flinch. A target on
        /// another team takes the attacker as its target.
        /// </summary>
        public void FlinchCharacter(string sourceID, string targetID, string weponTemplateId, bool rotateToAttaker = true)
        {
            var targetCharacter = GetEntityByID(int.Parse(targetID)) as ICharacter;
            ICharacter attacterCharacter = null;
            if (!string.IsNullOrEmpty(sourceID))
            {
                attacterCharacter = GetEntityByID(int.Parse(sourceID)) as ICharacter;
            }

            if (targetCharacter != null && attacterCharacter != null)
            {
                var weapon = attacterCharacter.weapons.GetWeaponById(weponTemplateId);
                var type = DamageType.SingleHit;
                if (weapon != null)
                {
                    type = weapon.damageType;
                }
                else
                {
                    Debug.LogError("Weapon not fount " + weponTemplateId);
                }

                targetCharacter.Flinch(attacterCharacter.orthoPosition, type, weapon != null ? weapon.GetAttackType() : AttackType.Attack1, rotateToAttaker);
                if (attacterCharacter.teamId != targetCharacter.teamId)
                {
                    targetCharacter.MyTarget = attacterCharacter;
                }
            }
        }

        /// <summary>
        /// At play time, refreshes the character's data and then stores the new shot count from the
        /// magazine event. Unknown ids are skipped.
        /// </summary>
        public SequenceOfAction OnUpdateEntityWeaponMagazine(EventWrapper evt)
        {
            var stack = new SequenceOfAction();

            stack.Add(new SequenceOfAction.QAction(() =>
            {
                var character = GetEntityByID(int.Parse(evt.targetId)) as ICharacter;

                if (character != null)
                {
                    var e = evt.evt as EntityWeaponMagazineShotsChangedEvent;
                        
                    OnUpdateEntity(character);

                    character.cacheInfo.ShotsLeft = e.ShotsLeft;
                }

                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }

        /// <summary>
        /// Builds the playback for a move along path, whose last point is the destination, so the
        /// array must not be empty. The character faces the nearest enemy near the destination, or
        /// the destination itself. Teleport snaps in a single action. PushWall and the default type
        /// walk the path after a setup action, and only the default type also resets the grid.
        /// </summary>
        public SequenceOfAction MoveEntity(ICharacter card, Point[] path, MovementType movementType)
        {
            var stack = new SequenceOfAction();

            if (card != null && path != null)
            {
                var rotateToAttacker = Vector3Extend.From(Vector3.zero, path[path.Length - 1]);

                //проверяем есть ли поблизости туки которые враги - тогда персонаж смотри на врага
                var nearEnemy = GetCurrentNearEnemy(rotateToAttacker, _minDistanceLookAtChar);
                if (nearEnemy != null)
                {
                    rotateToAttacker = nearEnemy.orthoPosition;
                }

                // The target position is set when the sequence is built, before any of its actions
                // run.
                card.targetOrthoPosition = Vector3Extend.From(Vector3.zero, path[path.Length - 1]);

                if (movementType == MovementType.Teleport)
                {
                    stack.Add(new SequenceOfAction.QAction(() =>
                    {
                        // During the opponent's step, the moving enemy becomes the current card so
                        // the camera and selection arrow follow it.
                        if (!IsMyStep)
                        {
                            if (card.IsEnemy)
                            {
                                NextCard(card);
                            }
                        }

                        if (card.Visible)
                        {
                            ResetGrid();
                            mapGrid.UpdateCircleUnderCharacter(card.Id, card.orthoPosition, false);

                            cameraController.Follow(card.transform);

                        }
                        // A teleport places the card on its target tile at once, with no path
                        // animation.
                        card.SetPositionOrtho(card.targetOrthoPosition, false);
                        return SequenceOfAction.ActionStatus.Next;
                    }));
                }
                else if (movementType == MovementType.PushWall)
                {
                    stack.Add(new SequenceOfAction.QAction(() =>
                    {

                        if (!IsMyStep)
                        {

                            if (card.IsEnemy)
                            {
                                NextCard(card);
                            }
                        }

                        // Unlike the default move, PushWall keeps the grid overlay. It only hides
                        // this card's circle and follows it when visible.
                        if (card.Visible)
                        {
                            mapGrid.UpdateCircleUnderCharacter(card.Id, card.orthoPosition, false);
                            cameraController.Follow(card.transform);
                        }

                        card.HUD.HideSelectionArrow();

                        return SequenceOfAction.ActionStatus.Next;
                    }));

                    stack.Add(new SequenceOfAction.QAction(() =>
                    {
                        return SequenceOfAction.ActionStatus.Next;
                    }));

                    stack.AddRange(card.MoveByPath(path.ToList(), rotateToAttacker));
                }
                else
                {
                    stack.Add(new SequenceOfAction.QAction(() =>
                    {
                        if (!IsMyStep)
                        {
                            if (card.IsEnemy)
                            {
                                NextCard(card);
                            }


                        }

                        if (card.Visible)
                        {
                            // Before walking, a visible card's grid is reset, its circle is hidden
                            // and the camera follows it.
                            ResetGrid();
                            mapGrid.UpdateCircleUnderCharacter(card.Id, card.orthoPosition, false);
                            cameraController.Follow(card.transform);
                        }

                        card.HUD.HideSelectionArrow();

                        return SequenceOfAction.ActionStatus.Next;
                    }));

                    stack.Add(new SequenceOfAction.QAction(() =>
                    {
                        return SequenceOfAction.ActionStatus.Next;
                    }));

                    stack.AddRange(card.MoveByPath(path.ToList(),  rotateToAttacker));
                }
            }

            return stack;
        }

        /// <summary>
        /// Entry from the event queue. It returns an empty sequence when the entity is unknown or
        /// the event reports no change of position.
        /// </summary>
        public SequenceOfAction MoveEntity(EventWrapper evt)
        {
            var e = evt.evt as EntityHasMovedEvent;
            var entity = GetEntityByID(int.Parse(evt.targetId)) as ICharacter;

            Log.Debug("*** MoveEntity");
            Log.Debug(e);

            if (entity != null && e.OldPosition != e.NewPosition)
            {
                return MoveEntity(entity, e.Path, e.MovementType);
            }

            return new SequenceOfAction();
        }

        /// <summary>
        /// Rotates a known character by the event's angle, snapped with a step of 45. The action's
        /// status is whatever TurnInPlace returns.
        /// </summary>
        public SequenceOfAction OnRotate(EventWrapper evt)
        {
            var card = GetEntityByID(int.Parse(evt.sourceId)) as ICharacter;

            if (card != null)
            {
                var stack = new SequenceOfAction();
                stack.Add(new SequenceOfAction.QAction(() =>
                {
                    return card.TurnInPlace(TileMath.SnapNumber((evt.evt as InternalRotateEntityEvent).angle,45));
                }));

                return stack;
            }

            return new SequenceOfAction();
        }

        /// <summary>
        /// Sends each living character that is neither stunned nor frozen back to its spawn tile.
        /// One internal event per character wraps a Standard move along the computed path.
        /// </summary>
        protected void MoveToSpawn(List<ICharacter> cards)
        {
            foreach (var card in cards)
            {
                if (card == null || card.IsDead || card.IsStanned || card.IsFrozen)
                {
                    continue;
                }

                var path = GetPath(card.orthoPosition, card.StartSpawnPosition);

                if (path != null && path.Count > 0)
                {
                    EventsQueue.EmitImmediatelly(new InternalEvent(card.Id.ToString(), card.Id.ToString(), (e) =>
                    {
                        return MoveEntity(card, path.ToArray(), MovementType.Standart);
                    }), false);
                }
            }
        }

        /// <summary>
        /// Called through OnActionCompleteCallback, registered in SpawnPlaycard, after a character
        /// finishes an action. It refreshes the character's data, arrow, grid and circle. It
        /// advances or recomputes the cursor for the player's card, and turns idle characters
        /// toward their targets.
        /// </summary>
        protected virtual void OnActionComplete(ICharacter card)
        {
            // Both remembered positions are reset so the next click after an action starts a new
            // selection.
            _lastMouseOverOrthoPosition = _resetPoint;
            _lastMouseClickOrthoPosition = _resetPoint;

            card.UpdateData();

            if (CurrentPlaycard == card)
            {
                UpdateUI(card);
            }

            _currentMouseOrthoPosition = null;

            var haveActions = HaveActions(card);

            if (haveActions)
            {
                card.HUD.ShowSelectionArrow(!card.IsEnemy ? Color.green : Color.red);
            }
            else
            {
                card.HUD.HideSelectionArrow();
            }

            // Если ходят не боты, у карты нет действий, и карта есть current  => то ход переходит к следующей карте        
            if (IsMyStep && !_waitEndTurn && !card.IsEnemy && card == CurrentPlaycard)
            {
                if (!haveActions)
                {
                    NextCard();
                }
                else
                {
                    // The card still has actions, so the cursor preview is rebuilt with its new
                    // points and position.
                    UpdateCursoreState();
                }
            }

            UpdateGrid(card);
            mapGrid.UpdateCircleUnderCharacter(card.Id, card.orthoPosition, haveActions);

            // Reads the current ability's template id, so the card must have a current ability.
            // Abilities other than melee and ranged attacks put the UI back to its default weapon.
            if (card.abilities.Current.TemplateId != "MeleeAttack" && card.abilities.Current.TemplateId != "RangedAttack")
            {
                UiManager.RaiseUiEvent(new UiBattleSetDefaultWeaponEvent());
            }

            foreach (var entity in allEntities)
            {
                if(entity.Value is ICharacter)
                {
                    var character = entity.Value as ICharacter;
                    // Only characters in the Common idle turn to face someone. Characters in other
                    // idles, such as Victory, are left as they are.
                    if (character.characterAnimation.animator.GetInteger("IdleType") != (int)IdleType.Common)
                    {
                        continue;
                    }
                                       
                    if (character.MyTarget == null)
                    {
                        //ищем ближайшего врага
                        var nearEnemy = GetNearEnemy(character, _minDistanceLookAtChar);
                        if (nearEnemy != null)
                        {
                            if (nearEnemy.Visible == false)
                            {
                                continue;
                            }
                            character.MyTarget = nearEnemy;
                            EventsQueue.EmitImmediatelly(new InternalRotateEntityEvent(character.Id.ToString(), character.Id.ToString(), TileMath.GetSideAngle(character.orthoPosition, nearEnemy.orthoPosition,TileMath.Forward)), true);

                        }
                    }
                    else
                    {
                        // A character that already has a target turns toward its current position,
                        // so it keeps facing the target as it moves.
                        EventsQueue.EmitImmediatelly(new InternalRotateEntityEvent(character.Id.ToString(), character.Id.ToString(), TileMath.GetSideAngle(character.orthoPosition, character.MyTarget.orthoPosition, TileMath.Forward)), true);
                    }
                }
            }
        }

        public void UpdateCaptureZone(PlaycardCaptureCounterChangedEvent e)
        {
            if (e.OriginalCounter <= e.Counter)
            {
            }
        }

        /// <summary>
        /// Tells whether a card can still act. It returns false for null or dead cards and true
        /// when action points remain. Otherwise each ability is tried through CheckFast: Ground at
        /// its first use point only, Targeted at every target until one passes, and Self directly.
        /// For example, a card with 0 points but an allowed Self ability returns true.
        /// </summary>
        protected bool HaveActions(ICharacter card)
        {
            if (card == null)
            {
                return false;
            } 

            if (card.IsDead)
            {
                return false;
            }

            if (card.cacheInfo.HaveActionPoints())
            {
                return true;
            }

            foreach (var ability in card.cacheInfo.data.Abilities)
            {
                var template = tacticalGame.GameData.GetAbilityTemplate(ability.TemplateId);

                switch (template.Type)
                {
                    case AbilityType.Ground:
                        {
                            var zone = tacticalGame.GameWorld.Tactical.Playcards.GetAbilityUsePoints(ability, card.cacheInfo.data.Position);

                            if (zone.Count == 0)
                            {
                                break;
                            }

                            var command = new UseGroundAbilityCommand()
                            {
                                StuffOrPlaycardId = card.cacheInfo.data.Playcard.Id,
                                AbilityTemplateId = ability.TemplateId,
                                TargetPosition = zone.First()
                            };
                            
                            if (command.GetCondition().CheckFast(tacticalGame))
                            {
                                return true;
                            }
                        }
                        break;
                    case AbilityType.Targeted:
                        {
                            var entities = tacticalGame.GameWorld.Tactical.Playcards.GetAbilityTargets(card.cacheInfo.data, ability);

                            if (entities.Count == 0)
                            {
                                break;
                            }

                            foreach (var targetEntity in entities)
                            {
                                var command = new UseTargetedAbilityCommand()
                                {
                                    StuffOrPlaycardId = card.cacheInfo.data.Playcard.Id,
                                    AbilityTemplateId = ability.TemplateId,
                                    TargetStuffOrPlaycardId = targetEntity.Id
                                };

                                if (command.GetCondition().CheckFast(tacticalGame))
                                {
                                    return true;
                                }
                            }
                        }
                        break;
                    case AbilityType.Self:
                        {
                            var command = new UseSelfAbilityCommand()
                            {
                                StuffOrPlaycardId = card.cacheInfo.data.Playcard.Id,
                                AbilityTemplateId = ability.TemplateId
                            };

                            if (command.GetCondition().CheckFast(tacticalGame))
                            {
                                return true;
                            }

                        }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Missing ids stay −1, and equal ids mean suicide. For example, both ids empty gives −1 ==
        /// −1, so the death is treated as suicide with no knock-back.
        /// </summary>
        public SequenceOfAction OnDie(EventWrapper evt)
        {
            Log.Debug("OnDie 0");
            int deadManAttacker = -1;
            int deadMan = -1;


            if (!string.IsNullOrEmpty(evt.sourceId)){
                deadManAttacker = int.Parse(evt.sourceId);
            }

            if (!string.IsNullOrEmpty(evt.targetId))
            {
                deadMan = int.Parse(evt.targetId);
            }

            return OnDie(deadManAttacker,deadMan, deadManAttacker == deadMan);
        }

        /// <summary>
        /// Builds death playback for a registered entity; unknown ids give an empty sequence. The
        /// first action clears the cursor, unregisters the entity and plays death speech for
        /// characters. The death impulse points from killer to victim with length 10. It is zero
        /// for suicide or an unknown killer, since a zero vector normalizes to zero.
        /// </summary>
        public SequenceOfAction OnDie(int sourceId, int targetId, bool suicide = false)
        {
            var sequenceOfActions = new SequenceOfAction();

            Log.Debug("OnDie " + targetId + " " + allEntities.ContainsKey(targetId));

            IDynamicObject card;
            if (allEntities.TryGetValue(targetId, out card))
            {
                sequenceOfActions.Add(new SequenceOfAction.QAction(() =>
                {
                    ResetCursor();
                    UnregisterObject(card);

                    if (card is ICharacter)
                    {
                        speechSoundPlayer.Play(SoundSpeech.SpeechReaction_Death.ToString(), card as ICharacter);
                    }
                    return SequenceOfAction.ActionStatus.Next;
                }));

                if (suicide)
                {
                    sequenceOfActions.AddRange(card.Death(Vector3.zero));
                }
                else
                {
                    Log.Debug("OnDie Death " + targetId);
                    var me = GetEntityByID(sourceId);
                    
                    var v = Vector3.zero;
                    if (me != null)
                    {
                        v = card.transform.position - me.transform.position;
                    }
                    sequenceOfActions.AddRange(card.Death(v.normalized * 10));
                }

                // The next card is chosen while the sequence is built, before the death actions
                // play.
                if (card == CurrentPlaycard)
                {
                    NextCard();
                }
            }

            return sequenceOfActions;
        }

        /// <summary>
        /// Removes an entity from the view. It clears the hover reference, destroys the HUD after 3
        /// seconds for characters or at once for stuff, and drops the entity from allEntities. The
        /// circle is hidden and, for characters, selection and current card are cleared and the UI
        /// is told. On a second call the HUD and map steps are skipped.
        /// </summary>
        public void UnregisterObject(IDynamicObject obj)
        {
            Log.Debug("UnregisterObject " + obj.Id);

            if (obj == _mouseOverEntity)
            {
                _mouseOverEntity = null;
            }

            if (allEntities.ContainsKey(obj.Id))
            {
                var timeDestory = obj is ICharacter ? 3 : 0;
                hudManager.DestroyHUD(obj, timeDestory);
                allEntities.Remove(obj.Id);
            }

            mapGrid.UpdateCircleUnderCharacter(obj.Id, obj.orthoPosition, false);

            if (obj is ICharacter)
            {
                if (_currentSelected == obj) _currentSelected = null;
                if (CurrentPlaycard == obj) CurrentPlaycard = null;

                UiManager.RaiseUiEvent(new UiBattleCharacterGetDamageEvent(obj as ICharacter, 0, 0));
                UiManager.RaiseUiEvent(new UiBattleUpdateCharacterEvent(obj as ICharacter));
            }
        }

        /// <summary>
        /// Records the winner. Under elimination victory, losing characters walk back to spawn.
        /// Winning characters play the victory idle.
        /// </summary>
        protected void AnimationWinLose(BattleResolutionEvent e)
        {
            var activeTeam = e.WinningTeam;

            lastBattleWinTeamId = activeTeam;
            
            if (e.VictoryType == MissionVictoryType.Elimination)
            {
                var bads = allEntities.Where(x => x.Value != null && x.Value.teamId != activeTeam && x.Value is ICharacter).Select(x => x.Value as ICharacter).ToList();
                MoveToSpawn(bads);
            }

            var winners = allEntities.Where(x => x.Value != null && x.Value.teamId == activeTeam && x.Value is ICharacter).Select(x => x.Value as ICharacter).ToList();
            VictoryAnimation(winners);

        }
       
        /// <summary>
        /// Plays the win and lose animations, waits 2 time units, then tells the UI the battle is
        /// complete.
        /// </summary>
        public virtual SequenceOfAction OnMissionComplete(EventWrapper evt)
        {
            var stack = new SequenceOfAction();

            stack.Add(new SequenceOfAction.QAction(() =>
            {
                Log.Debug("!!!!!!!!!!!! OnMissionComplete ");

                AnimationWinLose(evt.evt as BattleResolutionEvent);

                return SequenceOfAction.ActionStatus.Next;
            }));

            stack.Add(SequenceOfAction.Delay(2));
            stack.Add(new SequenceOfAction.QAction(() =>
            {
                UiManager.RaiseUiEvent(new UiBattleCompleteEvent());
                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }

        public SequenceOfAction OnTeamHasSurrendered(EventWrapper evt)
        {
            // The winner is recorded when the sequence is built. When the action runs, the UI
            // completion event fires and the queue is cleared, dropping any events still pending.
            var e = evt.evt as BattleResolutionEvent;
            lastBattleWinTeamId = e.WinningTeam;

            var stack = new SequenceOfAction();
            stack.Add(new SequenceOfAction.QAction(() =>
            {
                UiManager.RaiseUiEvent(new UiBattleCompleteEvent());
                EventsQueue.Clear();
                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }

        /// <summary>
        /// Passes the status-effect change to the HUD manager when the action runs.
        /// </summary>
        public SequenceOfAction OnEntityStatusEffectsChangedEvent(EventWrapper evt)
        {
            var stack = new SequenceOfAction();

            stack.Add(new SequenceOfAction.QAction(() =>
            {
                var e = evt.evt as EntityStatusEffectsChangedEvent;
                hudManager.UpdateStatusEffect(e);
                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }

        /// <summary>
        /// Stores the new armor in the cached info and refreshes the character when the action
        /// runs. Unknown ids are skipped.
        /// </summary>
        public SequenceOfAction OnUpdateEntityArmor(EventWrapper evt)
        {
            var stack = new SequenceOfAction();

            stack.Add(new SequenceOfAction.QAction(() =>
            {
                var card = GetEntityByID(int.Parse(evt.targetId)) as ICharacter;

                if (card != null)
                {
                    var e = evt.evt as EntityArmorPointsChangedEvent;
                    card.cacheInfo.ArmorPoints = e.ArmorPoints;
                    OnUpdateEntity(card);
                }

                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }

        /// <summary>
        /// Same as OnUpdateEntityArmor for the maximum armor value.
        /// </summary>
        public SequenceOfAction OnUpdateEntityMaxArmor(EventWrapper evt)
        {
            var stack = new SequenceOfAction();

            stack.Add(new SequenceOfAction.QAction(() =>
            {
                var card = GetEntityByID(int.Parse(evt.targetId)) as ICharacter;

                if (card != null)
                {
                    var e = evt.evt as EntityMaxArmorPointsChangedEvent;
                    card.cacheInfo.MaxArmorPoints = e.MaxArmorPoints;
                    OnUpdateEntity(card);
                }

                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }
        
        /// <summary>
        /// Hides each winner's HUD and weapon, starts the victory idle and plays victory speech.
        /// The Common-idle check in OnActionComplete then stops these characters from being turned.
        /// </summary>
        protected void VictoryAnimation(List<ICharacter> winners)
        {
            foreach (var w in winners)
            {
                w.HUD.Visible = false;
                w.weapons.VisibilityWeapon(false);
                w.characterAnimation.PlayIdle(IdleType.Victory);
                speechSoundPlayer.Play("SpeechVictory", w);
            }
        }

        /// <summary>
        /// Stores the new action points and refreshes the character and the points UI. For the
        /// player's selected idle card, the grid and cursor preview are rebuilt so ranges and costs
        /// match the new points.
        /// </summary>
        public SequenceOfAction OnUpdateEntityActionPoints(EventWrapper evt)
        {
            var stack = new SequenceOfAction();

            stack.Add(new SequenceOfAction.QAction(() =>
            {
                var card = GetEntityByID(int.Parse(evt.targetId)) as ICharacter;

                if (card != null)
                {
                    var e = evt.evt as EntityActionPointsChangedEvent;
                    card.cacheInfo.ActionPoints = e.ActionPoints;
                    OnUpdateEntity(card);

                    UiManager.RaiseUiEvent(new UiBattleMovePointsChangedEvent(card));
                    if (!card.IsEnemy && card == _currentSelected && !card.IsBusy)
                    {
                        UpdateGrid(card);
                        UpdateCursoreState();
                    }
                }

                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }

        /// <summary>
        /// Refreshes the character's data, ignoring null.
        /// </summary>
        protected void OnUpdateEntity(ICharacter source)
        {
            if (source != null)
            {
                source.UpdateData();
            }
        }

        /// <summary>
        /// The id is parsed inside the action, so a non-numeric id throws only when the sequence
        /// runs.
        /// </summary>
        public SequenceOfAction OnMaxHitPointsChanged(string id, EntityMaxHitPointsChangedEvent e)
        {
            SequenceOfAction stack = new SequenceOfAction();

            stack.Add(new SequenceOfAction.QAction(() =>
            {
                var character = GetEntityByID(int.Parse(id)) as ICharacter;

                if (character != null)
                {
                    character.cacheInfo.MaxHitPoints = e.MaxHitPoints;
                    OnUpdateEntity(character);
                }

                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }

        /// <summary>
        /// Applies a hit-point change when the action runs. A delta of zero or less plays a hit
        /// reaction unless the source is the target itself. A missing event counts as delta 0, so
        /// it also plays a hit. The cached hit points, floating texts and damage UI are then
        /// updated.
        /// </summary>
        public SequenceOfAction OnHitPointsChanged(EventWrapper evt)
        {
            var sequense = new SequenceOfAction
            {
                new SequenceOfAction.QAction(() =>
                {
                    var evntMain = evt.evt as EntityHitPointsChangedEvent;

                    var card = GetEntityByID(int.Parse(evt.targetId)) as ICharacter;
                    ICharacter attack = null;

                    if (card != null)
                    {
                        var hitpoints = (evntMain == null ? 0 : evntMain.Delta);
                        var isActive = true;
                        if (hitpoints <= 0)
                        {
                            // The defaults are used when there is no known attacker: the hit comes
                            // from the card's own tile with SingleHit and Attack1. A known
                            // attacker supplies its position and its current weapon's damage and
                            // attack types.
                            Vector3 pos = card.orthoPosition;
                            DamageType type = DamageType.SingleHit;
                            AttackType atype = AttackType.Attack1;
                            if (!string.IsNullOrEmpty(evt.sourceId))
                            {
                                attack = GetEntityByID(int.Parse(evt.sourceId)) as ICharacter;
                                if (attack != null)
                                {
                                    pos = attack.orthoPosition;
                                    type = attack.weapons.CurrentWeapon.damageType;
                                    atype = attack.weapons.CurrentWeapon.GetAttackType();

                                    // A self-inflicted change, where attacker and target ids
                                    // match, updates numbers but plays no hit animation.
                                    isActive = !(attack.Id == card.Id);
                                    if (attack.teamId != card.teamId)
                                    {
                                        //атакующий становится целью врагу
                                        card.MyTarget = attack;
                                    }
                                    
                                }                                
                            }
          
                            if (isActive)
                            {
                                card.Hit(pos,type,atype);
                            }
                        }
                        
                        if (evntMain != null)
                        {
                            card.cacheInfo.HitPoints = evntMain.HitPoints;

                            // When the change came from a weapon modification, that modification's
                            // display name floats above the card as well as the number.
                            string changeSource = EventQueueHandler.GetWeaponModificationTemplateId(evntMain.ChangeSource);
                            if (!string.IsNullOrEmpty(changeSource))
                            {
                                var weponModification = Instance.GetWeaponModificationTemplate(changeSource);
                                card.HUD.AddFloatValue(hudManager.CreateTextWhithBackgroundElement(weponModification.Item.DisplayName, Color.white, Color.green, hudManager.abilityFontSize));
                            }
                        }


                        Color color = hudManager.GetColorByValue(hitpoints);
                        // The delta is written with at most two decimal places, in a colour chosen
                        // by its value.
                        card.HUD.AddFloatValue(hudManager.CreateFloatElement(EffectAttribute.HitPointsModifier, hitpoints.ToString("0.##"), color, Color.white, 24));

                        card.UpdateData();
                        UiManager.RaiseUiEvent(new UiBattleCharacterGetDamageEvent(card, card.cacheInfo.HitPoints, hitpoints));

                        Log.Debug("OnHitPointsChanged target = " + card.Id + " HitPoints = " + card.cacheInfo.HitPoints);
                    }
                    return SequenceOfAction.ActionStatus.Next;
                })
            };

            return sequense;
        }

        /// <summary>
        /// Shows the overwatch icon only for the player's own cards. The interrupt and end handlers
        /// hide it for any card.
        /// </summary>
        public SequenceOfAction OnOverwatchStarted(EventWrapper evt)
        {         
            var sequenceOfAction = new SequenceOfAction();

            var card = GetEntityByID(int.Parse(evt.sourceId)) as ICharacter;

            if (card != null && !card.IsEnemy)
            {
                sequenceOfAction.Add(new SequenceOfAction.QAction(() =>
                {
                    card.HUD.OverwatchIconVisible(true);
                    return SequenceOfAction.ActionStatus.Next;
                }));
            }

            return sequenceOfAction;
        }

        public SequenceOfAction OnOverwatchInterrupted(EventWrapper evt)
        {
            var sequenceOfAction = new SequenceOfAction();

            var card = GetEntityByID(int.Parse(evt.sourceId)) as ICharacter; 

            if (card != null)
            {
                sequenceOfAction.Add(new SequenceOfAction.QAction(() =>
                {
                    card.HUD.OverwatchIconVisible(false);

                    return SequenceOfAction.ActionStatus.Next;
                }));
            }

            return sequenceOfAction;
        }

        /// <summary>
        /// Builds the overwatch reaction when both source and target exist. A character source
        /// turns toward the target first. The sequence then ends with OverwatchLoop. A null target
        /// id or unknown entities give an empty sequence.
        /// </summary>
        public SequenceOfAction OnOverwatchTriggered(string sourceID, string targetID, Point pos)
        {
            var sourceObj = GetEntityByID(int.Parse(sourceID));
            if (sourceObj != null)
            {
                if (targetID != null)
                {
                    var cardTarget = GetEntityByID(int.Parse(targetID)) as ICharacter;
                    if (cardTarget != null)
                    {
                        var stack = new SequenceOfAction();

                        if (sourceObj is ICharacter)
                        {
                            stack.Add(new SequenceOfAction.QAction(() =>
                            {
                                return RotateToAttacker(sourceObj as ICharacter, cardTarget);
                            }));
                        }

                        stack.Add(new SequenceOfAction.QAction(() =>
                        {
                            return OverwatchLoop(sourceObj, cardTarget,pos);
                        }));

                        return stack;
                    }
                }
            }

            return new SequenceOfAction(); 
        }

        /// <summary>
        /// Returns Next once the target is gone, dead or standing on the trigger point. Otherwise
        /// it returns Pending.
        /// </summary>
        private SequenceOfAction.ActionStatus OverwatchLoop(IDynamicObject source, IDynamicObject target, Point pos)
        {
            if (target == null || target.IsDead || target.orthoPosition.ToPoint() == pos)
            {
                return SequenceOfAction.ActionStatus.Next;
            }

            return SequenceOfAction.ActionStatus.Pending;
        }

        public SequenceOfAction OnOverwatchEnd(EventWrapper evt)
        {
            var sequenceOfAction = new SequenceOfAction();

            var card = GetEntityByID(int.Parse(evt.sourceId)) as ICharacter; ;

            if (card != null)
            {
                sequenceOfAction.Add(new SequenceOfAction.QAction(() =>
                {
                    card.HUD.OverwatchIconVisible(false);
                    return SequenceOfAction.ActionStatus.Next;
                }));
            }

            return sequenceOfAction;
        }

        /// <summary>
        /// Uses an ability from the UI for the current card and executes it when its check passes.
        /// Otherwise it logs the first failed condition. It does nothing before the view is ready.
        /// </summary>
        public void UseAbility(Ability ability)
        {
            if (!isReady)
            {
                return;
            }

            Command command;
            if (GetAndCheckAbilityCommand(ability, out command))
            {
                tacticalGame.CommandProcessor.Execute(command);
            }
            else if(command != null)
            {
                Debug.LogWarning(command.GetCondition().Check(tacticalGame, true).First());
            }
        }

        /// <summary>
        /// Builds a command for the current card, which must exist. Ground abilities target the
        /// card's own position and Targeted abilities target the card itself. Passive Targeted or
        /// Self abilities, and unknown types, throw ArgumentOutOfRangeException. It returns the
        /// CheckFast result, so the out command is set whenever it returns.
        /// </summary>
        public bool GetAndCheckAbilityCommand(Ability ability, out Command useAbilityCommand)
        {
            var abilityTemplate = tacticalGame.GameData.GetAbilityTemplate(ability.TemplateId);

            switch (abilityTemplate.Type)
            {
                case AbilityType.Ground:
                    useAbilityCommand = new UseGroundAbilityCommand
                    {
                        StuffOrPlaycardId = CurrentPlaycard.Id,
                        AbilityTemplateId = ability.TemplateId,
                        TargetPosition = CurrentPlaycard.cacheInfo.data.Position
                    };
                    break;
                case AbilityType.Targeted:
                    {
                        if (abilityTemplate.IsPassive())
                        {
                            throw new ArgumentOutOfRangeException("GetAndCheckAbilityCommand: NOT use PASSIVE abilities!");
                        }

                        useAbilityCommand = new UseTargetedAbilityCommand
                        {
                            StuffOrPlaycardId = CurrentPlaycard.Id,
                            AbilityTemplateId = ability.TemplateId,
                            TargetStuffOrPlaycardId = CurrentPlaycard.Id
                        };
                    }
                    break;
                case AbilityType.Self:
                    {
                        if (abilityTemplate.IsPassive())
                        {
                            throw new ArgumentOutOfRangeException("GetAndCheckAbilityCommand: NOT use PASSIVE abilities!");
                        }

                        useAbilityCommand = new UseSelfAbilityCommand
                        {
                            StuffOrPlaycardId = CurrentPlaycard.Id,
                            AbilityTemplateId = ability.TemplateId
                        };
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("GetAndCheckAbilityCommand: have not case for " + abilityTemplate.Type);
            }

            return useAbilityCommand.GetCondition().CheckFast(tacticalGame);
        }

        /// <summary>
        /// Locks the grid, marks the turn as ending, clears the per-cell cache and the overlay,
        /// then sends EndTurnCommand for the current team. The lock and _waitEndTurn are released
        /// only in OnEndOfTurnEvent. The delay is stored for that handler.
        /// </summary>
        public void EndTurn(float delayBeforeEndTurn = 0)
        {
            if (!isReady)
            {
                return;
            }

            UiManager.RaiseUiEvent(new UiBattleOnTurnIsEndEvent());
            mapGrid.IsLockGrid = true;
            _waitEndTurn = true;
            prevStateCell.Clear();

            ResetGrid();

            _delayBeforeEndTurn = delayBeforeEndTurn;
            if (tacticalGame != null)
            {
                var command = new EndTurnCommand { Team = CurrentTeamID };
                if (command.GetCondition().CheckFast(tacticalGame))
                {
                    tacticalGame.CommandProcessor.Execute(command);
                }
                else
                {
                    Log.Warn("EndTurnCommand fail " + CurrentTeamID);
                }
            }
        }

        /// <summary>
        /// Sends the Reload Self ability for the given card, or the current card when none is
        /// given. It returns whether the check passed, and on failure logs every condition result.
        /// It returns false before the game exists or the view is ready.
        /// </summary>
        public virtual bool ReloadWeapon(ICharacter card = null)
        {
            if (tacticalGame == null || !isReady)
            {
                return false;
            }

            var success = false;

            if (card == null)
            {
                card = CurrentPlaycard;
            }

            var command = new UseSelfAbilityCommand
            {
                StuffOrPlaycardId = card.Id,
                AbilityTemplateId = "Reload"
            };

            success = command.GetCondition().CheckFast(tacticalGame);
            if (success)
            {
                tacticalGame.CommandProcessor.Execute(command);
            }
            else
            {  
                var result = command.GetCondition().Check(tacticalGame, true);
                foreach (var r in result)
                {
                    Debug.Log(r + " " + r.Result);
                }
            }

            return success;
        }
                 
        /// <summary>
        /// Returns the cached entity data of the current card, or null when there is none.
        /// </summary>
        public EntityInfo GetCurrentPlaycardInfo()
        {
            if (CurrentPlaycard != null)
                return CurrentPlaycard.cacheInfo.data;

            return null;
        }

        /// <summary>
        /// Switches the current card to another ability through the event queue. It does nothing
        /// with no current card or when that ability is already current. The queued sequence sets
        /// the ability, locks movement for equipment-provided abilities, and redraws grid and
        /// cursor. For melee and ranged attacks it also swaps to the matching weapon.
        /// </summary>
        public virtual void SetCurrentAbility(string abilityid)
        {
            if (CurrentPlaycard == null)
            {
                return;
            }

            if (CurrentPlaycard.abilities.Current == null ||abilityid != CurrentPlaycard.abilities.Current.TemplateId)
            {
                var cardid = CurrentPlaycard.Id;
                var card = GetEntityByID(cardid) as ICharacter;

                var targetId = card != null ? card.Id.ToString() : null;
                if (card == null)
                {
                    Log.Error("Playcard with id " + cardid + " not found");
                    return;
                }

                var stack = new SequenceOfAction();

                stack.Add(new SequenceOfAction.QAction(() =>
                {
                    _lastMouseOverOrthoPosition = _resetPoint;

                    card.abilities.SetCurrentAbility(abilityid);
                    if (card.abilities.Current != null)
                    {
                        // Abilities provided by equipment lock movement, which Update and
                        // UpdateCursoreState check before previewing or drawing a move.
                        card.IsLockMovement = card.abilities.Current.ProvidedBy.Type == IdentityType.Equipment;
                    }

                    return SequenceOfAction.ActionStatus.Next;
                }));

                stack.Add(new SequenceOfAction.QAction(() =>
                {
                    UpdateGrid(card);
                    UpdateCursoreState();
                    return SequenceOfAction.ActionStatus.Next;
                }));

                if ("RangedAttack" == abilityid)
                {
                    if (CurrentPlaycard.cacheInfo.data.RangedWeapon != null)
                    {
                        string weapon = CurrentPlaycard.cacheInfo.data.RangedWeapon.TemplateId;
                        stack.AddRange(SwapWeapon(targetId, weapon));
                    }
                }
                else if ("MeleeAttack" == abilityid)
                {
                    if (CurrentPlaycard.cacheInfo.data.MeleeWeapon != null)
                    {
                        string weapon = CurrentPlaycard.cacheInfo.data.MeleeWeapon.TemplateId;
                        stack.AddRange(SwapWeapon(targetId, weapon));
                    }
                }


                var evt = new InternalEvent(targetId, targetId, (e) =>
                {
                    return stack;
                });

                // Emitted as a CommandExecutedEvent holding the internal event, followed by the
                // internal event itself.
                EventsQueue.Emit(new CommandExecutedEvent() { Events = new List<IEvent>() { evt } }, false);
                EventsQueue.Emit(evt, false);
            }
        }

        /// <summary>
        /// Sets isSurrender only when the surrender command passes its check and is executed.
        /// </summary>
        public void Surrender()
        {
            if (!isReady)
            {
                return;
            }

            var command = new SurrenderCommand { Team = PlayerTeam};
            if (command.GetCondition().CheckFast(tacticalGame))
            {
                isSurrender = true;
                tacticalGame.CommandProcessor.Execute(command);
            }
        }

        protected void UpdateUI(ICharacter character)
        {      
            UiManager.RaiseUiEvent(new UiBattleUpdateCharacterEvent(character));
        }
          
        /// <summary>
        /// Hands the turn to the next team. A None next team gives an empty sequence. After the
        /// delay stored by EndTurn, it clears click state, releases the end-turn wait and grid
        /// lock, and ends the old card's turn. It then clears the selection and overlay, informs
        /// the UI and selects the playcard named by the event.
        /// </summary>
        public virtual SequenceOfAction OnEndOfTurnEvent(EventWrapper e)
        {
            var evt = (EndOfTurnEvent)e.evt;
            var nextTeam = evt.NextTeam;

            if (nextTeam == TeamId.None)
            {
                return new SequenceOfAction();
            }

            var stackEvent = new SequenceOfAction();

            stackEvent.Add(SequenceOfAction.Delay(_delayBeforeEndTurn));

            stackEvent.Add(new SequenceOfAction.QAction(() =>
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
                    {
                        CurrentPlaycard.HUD.HideSelectionArrow();
                        CurrentPlaycard.EndTurn();
                    }

                    _currentSelected = null;
                    ResetGrid();

                    UiManager.RaiseUiEvent(new UiBattleEndTurnEvent(nextTeam));
                    NextCard(evt.NextPlaycardId);
                }
                return SequenceOfAction.ActionStatus.Next;
            }));

            return stackEvent;
        }

        /// <summary>
        /// Looks up the card by id. An unknown id gives null, which selects no card.
        /// </summary>
        public void NextCard(int id)
        {
            var card = GetEntityByID(id) as ICharacter;
            NextCard(card);
        }

        /// <summary>
        /// Makes the card current and selected, starts its turn, and follows it with an arrow and
        /// the camera when visible. A card with no actions, or one that is frozen, rooted, stunned
        /// or hidden, is dropped through a recursive call with null. That leaves no current card,
        /// and during the player's step with autoTurn the turn is then ended.
        /// </summary>
        protected void NextCard(ICharacter card = null)
        {
            if (CurrentPlaycard != null)
            {
                CurrentPlaycard.HUD.HideSelectionArrow();
            }

            CurrentPlaycard = card;
            _currentSelected = card;
            
            if (CurrentPlaycard != null)
            {
                CurrentPlaycard.StartTurn();
                if (CurrentPlaycard.Visible)
                {
                    CurrentPlaycard.HUD.ShowSelectionArrow(!CurrentPlaycard.IsEnemy ? Color.green : Color.red);
                    cameraController.Follow(CurrentPlaycard.transform);
                }


                if (!HaveActions(CurrentPlaycard) || CurrentPlaycard.cacheInfo.data.IsFrozen || CurrentPlaycard.cacheInfo.data.IsRooted || CurrentPlaycard.cacheInfo.data.IsStunned || CurrentPlaycard.cacheInfo.data.IsHidden)
                {
                    NextCard();
                    return;
                }
                else
                {
                    if (!CurrentPlaycard.IsBusy)
                    {
                        UpdateGrid(CurrentPlaycard);
                    }
                }
            }

            if (autoTurn && null != tacticalGame)
            {
                if (IsMyStep && CurrentPlaycard == null)
                {
                    EndTurn(1);
                }
            }
            
            UiManager.RaiseUiEvent(new UiBattleSetDefaultWeaponEvent());

            UpdateCursoreState();
        }

        /// <summary>
        /// Spawn of playcards produces no playback here. Playcards are created during world sync.
        /// </summary>
        public SequenceOfAction OnSpawnPlaycard(PlaycardIsSpawnedEvent e)
        {
            return new SequenceOfAction();
        }

        public SequenceOfAction OnSpawnStuff(EventWrapper evt)
        {
            var stack = new SequenceOfAction();

            stack.Add(new SequenceOfAction.QAction(() =>
            {
                var e = evt.evt as StuffIsSpawnedEvent;
                SpawnStuff(e.StuffId);

                return SequenceOfAction.ActionStatus.Next;
            }));

            return stack;
        }

        /// <summary>
        /// Finds the stuff entity in the game world and spawns its view object. An id already
        /// registered is logged as an error and returns null, as does an id not found in the world.
        /// </summary>
        public IDynamicObject SpawnStuff(int id)
        {
            var entity = tacticalGame.GameWorld.Tactical.Stuff.Find(id);
            if (entity != null)
            {
                var data = new EntityInfo(entity);

                if (!allEntities.ContainsKey(data.Id))
                {
                    return SpawnStaff(data, (TeamId)data.Team, data.Position);
                }
                else
                {
                    Log.Error("Stuff with id:" + data.Id + " already exist");
                }
            }

            return null;
        }

        /// <summary>
        /// Creates and registers the view object for a piece of stuff. It returns null and logs
        /// when the id is already registered, the game is missing, or the template, prefab name or
        /// prefab is missing. The default ability is the stuff's named one, or else the first
        /// ability that is neither passive nor Self.
        /// </summary>
        public IDynamicObject SpawnStaff(EntityInfo data, TeamId team, Point position)
        {
            if (allEntities.ContainsKey(data.Id))
            {
                Log.Error("Stuff with id:" + data.Id + " already exist");
                return null;
            }
            
            if (tacticalGame == null)
            {
                return null;
            }

            var template = tacticalGame.GameData.GetStuffTemplate(data.Stuff.TemplateId);

            if (template == null)
            {
                Log.Error("Template not found " + data.Entity);
                return null;
            }

            var prefabName = template.Prefab.FullPath;

            if (string.IsNullOrEmpty(prefabName))
            {
                Log.Error(data.Stuff.TemplateId + " PrefabName is empty ");
                return null;
            }

            var fab = GetPrefab(prefabName);

            if (fab == null)
            {
                Log.Error(prefabName + " Prefab not found ");
                return null;
            }

            var go = Instantiate(fab, Vector3.zero, Quaternion.identity) as GameObject;
            // The instance name gets team and id appended, so duplicate prefabs are told apart in
            // the scene hierarchy.
            go.name = go.name + " " + team + " " + data.Id;
            go.transform.parent = transform;

            IDynamicObject stuff = go.GetComponent<IDynamicObject>();
            stuff.IsEnemy = team != PlayerTeam;
            stuff.SetPositionOrtho(TileMath.PointToVector3(position), true);
            stuff.HUD = hudManager.CreateHUD(stuff);
            stuff.UpdateData(data);

            stuff.abilities.Initialize();
            stuff.HUD.LifeBarVisible(false);
            stuff.HUD.DefenceBarVisible(false);
            
            Ability defaultAbility;
            if (!string.IsNullOrEmpty(stuff.DefaultAbilityTemplateId))
            {
                defaultAbility = data.Abilities.FirstOrDefault(x => x.TemplateId == stuff.DefaultAbilityTemplateId);
            }
            else
            {
                defaultAbility = data.Abilities.FirstOrDefault(x =>
                {
                    var abilityTemplate = GetAbilityTemplate(x.TemplateId);
                    return !abilityTemplate.IsPassive() && abilityTemplate.Type != AbilityType.Self;
                });
            }

            // defaultAbility is null when no ability matches; then no current ability is set.
            if (defaultAbility != null)
            {
                stuff.abilities.SetCurrentAbility(defaultAbility.TemplateId);
            }

            // Stuff owned by another team is hidden when it is a C4 charge, a personnel mine or a
            // springtrap. For example, an enemy mine is invisible while the player's own mine
            // stays visible.
            stuff.Visible = !(team != PlayerTeam && IsInvisibleStuff(data));
            allEntities.Add(data.Id, stuff);
            return stuff;
        }

        /// <summary>
        /// True for the three stuff templates that are kept hidden when owned by another team.
        /// </summary>
        bool IsInvisibleStuff(EntityInfo data)
        {
            return data.TemplateId == this.tacticalGame.GameData.Stuff.C4Charge.Id
            || data.TemplateId == this.tacticalGame.GameData.Stuff.PersonnelMine.Id
            || data.TemplateId == this.tacticalGame.GameData.Stuff.Springtrap.Id;
        }

        /// <summary>
        /// Creates the view object for a playcard and wires weapon, reload, equip and step sounds
        /// plus the action-complete callback. It sets spawn position and facing, queues a weapon
        /// swap for the default ability, and adds a shadow. It does not add the card to
        /// allEntities; OnInitializeWorld does that. Any failed lookup logs and returns null.
        /// </summary>
        public ICharacter SpawnPlaycard(EntityInfo data, TeamId team, Point position)
        {
            if (tacticalGame == null)
            {
                return null;
            }

            if (tacticalGame.GameData == null)
            {
                Log.Error("GameData is null");
                return null;
            }

            if (data.Playcard == null)
            {
                Log.Error("EntityInfo.Playcard is null");
                return null;
            }


            // The template lookup result is used directly, so an unknown template id throws here
            // instead of returning null.
            var prefab = tacticalGame.GameData.GetPlaycardTemplate(data.Playcard.TemplateId).Prefab;

            if (prefab == null)
            {
                Log.Error("prefab is null");
                return null;
            }

            var prefabName = prefab.FullPath;

            if (string.IsNullOrEmpty(prefabName))
            {
                Log.Error(data.Playcard.TemplateId + " PrefabName is empty ");
                return null;
            }

            var fab = GetPrefab(prefabName);

            if (fab == null)
            {
                return null;
            }

            var go = Instantiate(fab, Vector3.zero, Quaternion.identity) as GameObject;
            go.name = go.name + " " + team + " " + data.Id;

            var playcard = go.GetComponent<ICharacter>();

            if (playcard == null)
            {
                Log.Error("playcard is null");
                return null;
            }

            playcard.IsEnemy = team != PlayerTeam;
            playcard.HUD = hudManager.CreateHUD(playcard);
            playcard.UpdateData(data);
            
            playcard.weapons.OnShotCallback += (ICharacter character) =>
            {
                weaponShotSoundPlayer.Play(character, WeaponType.Hit, false);
            };

            playcard.weapons.OnStartReload += () =>
            {
                animationSoundPlayer.PlayReload(playcard);
            };

            playcard.weapons.OnShowHideWeapon += (ICharacter owner, bool isEquip) =>
            {
                animationSoundPlayer.PlayAnimation(owner, (isEquip ? SoundAnimations.Common_Animation_Equip : SoundAnimations.Common_Animation_UnEquip).ToString());
            };

            playcard.characterAnimation.movement.OnStep += (bool isRun) =>
            {
                animationSoundPlayer.PlayStep(playcard, isRun);
            };

            playcard.characterAnimation.OnChangeIdle += (IdleType idleType) =>
            {
            };

            playcard.weapons.Initialize();
            playcard.abilities.Initialize();
            
            go.transform.parent = transform;

            playcard.OnActionCompleteCallback += OnActionComplete;

            if (playcard.IsEnemy)
            {
              // Enemy HUDs are moved to the "Characters" layer, unlike those of the player's
              // cards.
              playcard.HUD.ChangeLayersRecursively(LayerMask.NameToLayer("Characters"));
            }

            playcard.SetPositionOrtho(TileMath.PointToVector3(position), true);
            // The spawn tile is remembered so MoveToSpawn can walk the character back after an
            // elimination.
            playcard.StartSpawnPosition = TileMath.PointToVector3(position);
            // The player's cards face 90° yaw and all others −90°, so the two sides start facing
            // each other.
            if(team == PlayerTeam)
            {
                playcard.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            }else
            {
                playcard.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
            }

            // RangedAttack is preferred, then MeleeAttack. With neither, the melee weapon's
            // template id is used as the ability id, which requires a melee weapon.
            var defaultAbility = playcard.cacheInfo.data.Abilities.FirstOrDefault(x => x.TemplateId == "RangedAttack");
            if (defaultAbility == null)
            {
                defaultAbility = playcard.cacheInfo.data.Abilities.FirstOrDefault(x => x.TemplateId == "MeleeAttack");
            }

            if (defaultAbility != null)
            {
                // The weapon matches the chosen ability, so the weapon slot for that ability must
                // not be null.
                string weapon = defaultAbility.TemplateId != "RangedAttack" ? playcard.cacheInfo.data.MeleeWeapon.TemplateId : playcard.cacheInfo.data.RangedWeapon.TemplateId;
                playcard.abilities.SetCurrentAbility(defaultAbility.TemplateId);
                EventsQueue.EmitImmediatelly(new InternalEvent(playcard.Id.ToString(), playcard.Id.ToString(),(e)=>
                {
                    return SwapWeapon(playcard, weapon);
                }), true);
            }
            else
            {
                string weapon = playcard.cacheInfo.data.MeleeWeapon.TemplateId;
                playcard.abilities.SetCurrentAbility(playcard.cacheInfo.data.MeleeWeapon.TemplateId);
                EventsQueue.EmitImmediatelly(new InternalEvent(playcard.Id.ToString(), playcard.Id.ToString(), (e) =>
                {
                return SwapWeapon(playcard, weapon);
            }), true);
            }

            // HashSet.Add returns false for a repeat, so each weapon modification or ability
            // source is labelled once, however many applied effects share it. A weapon
            // modification id is tried before an ability id for the same effect.
            var checkMods = new HashSet<string>();

            foreach (var effect in data.Effects.Applied)
            {
                var  abilityId = EventQueueHandler.GetAbilityTemplateId(effect.Source);
                var weaponModificationId = EventQueueHandler.GetWeaponModificationTemplateId(effect.Source);
                if (!string.IsNullOrEmpty(weaponModificationId) && checkMods.Add(weaponModificationId))
                {
                    var weaponModification = GetWeaponModificationTemplate(weaponModificationId);
                    if (weaponModification != null)
                    {
                        hudManager.ShowHudInfo(playcard.HUD, weaponModification.Item.DisplayName, Color.white, Color.red, hudManager.abilityFontSize);
                    }
                }
                else if (!string.IsNullOrEmpty(abilityId) && checkMods.Add(abilityId))
                {
                    var ability = GetAbilityTemplate(abilityId);
                    if (ability != null)
                    {
                        hudManager.ShowHudInfo(playcard.HUD, ability.AbilityName, Color.white, Color.red, hudManager.abilityFontSize);
                    }
                }
            }

            AddShadow(playcard);

            return playcard;
        }

        /// <summary>
        /// Gives a character a fast shadow. A projector is placed 10 units above it, rotated 90°
        /// about X to point down, lit by the scene light and aimed at the character. A receiver on
        /// the ground plane uses that projector. Nothing is created when either prefab is unset.
        /// </summary>
        protected void AddShadow(ICharacter playcard)
        {
            //fast shadow
            if (projector_prefab != null && shadowReceiver_prefab != null)
            {
                GameObject projectgo = Instantiate(projector_prefab.gameObject, new Vector3(0, 0, 0), Quaternion.Euler(90, 0, 0)) as GameObject;
                FastShadowReceiver.LightProjector projector = projectgo.GetComponent<FastShadowReceiver.LightProjector>();
                projectgo.transform.position = playcard.transform.position + new Vector3(0f, 10f, 0f);
                projector.m_light = sun;
                projector.m_target = playcard.transform;
                playcard.shadowProjector = projector;
                playcard.receiver = Instantiate<GameObject>(shadowReceiver_prefab.gameObject).GetComponent<FastShadowReceiver.InfinitePlaneShadowReceiver>();
                playcard.receiver.m_target = ground;
                playcard.receiver.customProjector = projector;
            }
        }

        protected virtual void InitializeMap()
        {
            Log.Info("Initialize map");
            // The last argument makes TileMath work in the inverse world when the player's team is
            // Ally. InverseObjects then mirrors map objects to match.
            TileMath.Initialize(0.98f, mapGrid.mapWidth, mapGrid.mapHeight, PlayerTeam == TeamId.Ally);
            TileMath.PrepareCoords(Vector3.zero);
            // The grid model comes from the game world. Its size decides the grid created below.
            gridData = tacticalGame.GameWorld.Tactical.Grid.GetGrid();
            mapGrid.InverseObjects(TileMath.IsInverseWorld);

            var renderers = transform.GetComponentsInChildren<Renderer>();
            var statics = new List<GameObject>();
            for (int i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer.enabled)
                {
                    if (renderer is MeshRenderer)
                    {
                        statics.Add(renderer.gameObject);
                    }
                }
            }

            // StaticBatchingUtility.Combine merges the children's meshes into static batches,
            // after which those meshes cannot be moved on their own. It runs before entities are
            // spawned under this transform.
            StaticBatchingUtility.Combine(transform.gameObject);

            if (!mapGrid.GridIsCreated)
            {
                mapGrid.CreateGrid(gridData.Width,gridData.Height);
                // The look-at distance covers the whole map. For example, a 12 by 8 grid gives 12,
                // so any enemy on the map counts as near. It is set only when the grid is created
                // here.
                _minDistanceLookAtChar = Mathf.Max(gridData.Width, gridData.Height);
            }

            IsMapInitialized = true;
            Log.Info("Map is Initialized");
        }

        /// <summary>
        /// Syncs the view with the game world and can be called again, as it is on resume.
        /// Playcards and stuff are matched to registered entities by id: existing ones are updated
        /// and snapped, missing living ones are spawned, dead ones are unregistered. Afterwards the
        /// cursor and grid are reset and a current card is selected.
        /// </summary>
        public virtual void OnInitializeWorld()
        {
            Log.Warn("OnInitializeWorld");

            var teamEntities = tacticalGame.GameWorld.Tactical.Teams.List();
            // The current team is the first team with EnabledComponent. First throws when no team
            // is enabled.
            var teamComponent = teamEntities.First(t => t.HasComponent<EnabledComponent>()).GetComponent<TeamComponent>();
            CurrentTeamID = teamComponent.Id;

            // Выполняем события для игроков 

            EventsQueue.ExecuteAndClear(PlayerTeam);

            var playcardEntities = tacticalGame.GameWorld.Tactical.Playcards.List();

            foreach (var entity in playcardEntities)
            {
                // Once any playcard has an AI component the flag stays true, and later syncs never
                // clear it.
                IsSinglePlay =  IsSinglePlay || entity.GetComponent<AiComponent>() != null;

                var info = new EntityInfo(entity);

                // FirstOrDefault on the dictionary returns a default pair whose Value is null when
                // nothing matches, so card becomes null and the playcard is spawned.
                var kv = allEntities.FirstOrDefault(x => x.Value is ICharacter && x.Value.Id == info.Id);

                var card = kv.Value as ICharacter;

                if (info.IsAlive)
                {
                    if (card == null)
                    {
                        card = SpawnPlaycard(info, info.Team.Id, info.Position.ToPoint());
                        // Registration happens here because SpawnPlaycard does not add the card to
                        // allEntities.
                        allEntities.Add(info.Id, card);
                    }
                    else
                    {
                        // An existing card is marked idle, gets the world's data, updates its UI
                        // and is snapped to the world position without animation.
                        card.IsBusy = false;
                        card.UpdateData(info);
                        UiManager.RaiseUiEvent(new UiBattleUpdateCharacterEvent(card));
                        card.SetPositionOrtho(Vector3Extend.From(Vector3.zero, info.Position), false); 
                    }
                }
                else
                {
                    if (card != null)
                    {
                        UnregisterObject(card);
                        card.Die(Vector3.zero);
                    }
                }
            }

            var stuffEntities = tacticalGame.GameWorld.Tactical.Stuff.List();
            foreach (var entity in stuffEntities)
            {
                var info = new EntityInfo(entity);
                var stuffId = info.Id;

                if (allEntities.ContainsKey(stuffId))
                {
                    if (!info.IsAlive)
                    {
                        var deadStuff = allEntities[stuffId];
                        UnregisterObject(deadStuff);
                        deadStuff.Die(Vector3.zero);
                    }
                    else
                    {
                        allEntities[stuffId].UpdateData(info);
                        allEntities[stuffId].SetPositionOrtho(Vector3Extend.From(Vector3.zero, info.Position), false);
                    }
                }
                else
                {
                    if (info.IsAlive)
                    {
                        // SpawnStaff registers the stuff itself, so nothing more is added here.
                        SpawnStaff(info, info.Team.Id, info.Position.ToPoint());
                    }
                }
            }

            ResetCursor();
            ResetGrid();

            if (CurrentPlaycard == null)
            {
                // With no current card, the first registered character of the current team with
                // action points is chosen. When there is none, the default pair gives null.
                var playcard = allEntities.FirstOrDefault(c => c.Value is ICharacter && c.Value.teamId == CurrentTeamID && c.Value.cacheInfo.HaveActionPoints());
                CurrentPlaycard = playcard.Value as ICharacter; 
            }
            

            // Runs even when no card was found. In that case NextCard may end the player's turn
            // automatically.
            NextCard(CurrentPlaycard);
            Log.Warn("World is Initialized");
        }
        
        /// <summary>
        /// Sets the flag WaitReady polls before it syncs the world.
        /// </summary>
        public virtual void StartGame()
        {
            IsMissionStarted = true;
        }
        
        /// <summary>
        /// Startup in stages, each waiting one frame per check. First it finds the game instance
        /// and loads the localized message. It waits until loading has completed without errors,
        /// creates the event queue and initializes the map, then waits for the mission to start.
        /// Finally it syncs the world, initializes idles, unloads unused assets and sets isReady.
        /// </summary>
        protected IEnumerator WaitReady()
        {
            Log.Info("WaitReady");

            while (tacticalGame == null)
            {
                tacticalGame = FindObjectOfType(typeof(TacticalGameInstance)) as TacticalGameInstance;
                yield return null;
            }

            NOT_POINTS_MESSAGE = tacticalGame.GameData.LocalizationStrings.BattleNoPointsMessage();

            // While loading reports errors the loop keeps waiting, so the view never becomes
            // ready.
            while (tacticalGame.Loading == null || !tacticalGame.Loading.IsCompleted || tacticalGame.Loading.HasErrors)
            {
                yield return null;
            }

            // The queue is created before the map and world are set up, because OnInitializeWorld
            // runs pending player events through it.
            EventsQueue = new EventQueueHandler(this);

            Log.Info("InitializeMap" );
            InitializeMap();

            // A null result from the game check counts as not started. Then only StartGame, or
            // another write to IsMissionStarted, lets startup continue.
            IsMissionStarted = TacticalCommand.Check.GameIsStarted(tacticalGame) ?? false;

            Log.Info("check GameIsStarted : " + IsMissionStarted);
            while (!IsMissionStarted)
            {
                yield return null;
            }

            OnInitializeWorld();

            idlesManager.Initialize(cameraController);
            Resources.UnloadUnusedAssets();
            isReady = true;

            if (zoomIn)
            {
                // The zoom is scheduled one second after the view is ready.
                this.WaitTime(()=> { cameraController.ZoomToPercentValue(0, null); }, 1);
            }
        }

        /// <summary>
        /// Backing field of Instance, set by InitSingleton and cleared in OnDestroy.
        /// </summary>
        static protected TacticalViewInstance _instance;
        
        static public TacticalViewInstance Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Tears the battle down. It clears the pool, the cursor and the event queue, destroys the
        /// game instance component and clears the singleton. It then unloads every asset bundle
        /// that contains a name listed in CurrentAssets.
        /// </summary>
        protected void OnDestroy()
        {
            Pool.Destroy();
            ResetCursor();
            if (tacticalGame != null)
            {
                Destroy(tacticalGame);
            }
            EventsQueue?.Clear();
            _instance = null;

            if (this.CurrentAssets != null)
            {
                var assetBundles = AssetBundlesManager.FindBundlesWithAsset(this.CurrentAssets.ToArray());
                var assetBundleNames = assetBundles.Select(x => x.name).ToArray();
                AssetBundlesManager.Unload(assetBundleNames, true);
                this.CurrentAssets = null;
            }
        }

        /// <summary>
        /// On resume (pauseStatus false), rebuilds the view from the game world so state changed
        /// while paused shows up. Any exception is logged and not rethrown.
        /// </summary>
        protected virtual void OnApplicationPause(bool pauseStatus)
        {
            Log.Warn("!!!!!! OnApplicationPause " + pauseStatus);
            if (pauseStatus == false)
            {
                try
                {
                    if (tacticalGame != null)
                    {
                        OnInitializeWorld();
                    }
                }catch(Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Names of assets the battle uses. OnDestroy unloads the bundles that contain them and
        /// then sets the list to null.
        /// </summary>
        public List<string> CurrentAssets;
    }
}
