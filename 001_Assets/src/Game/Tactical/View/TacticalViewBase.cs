using System;
using UnityEngine;
using Game.Tactical.View;
using System.Linq;
using System.Collections.Generic;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game;


namespace Game.Tactical.View
{
    public class TacticalViewBase : MonoBehaviour
    {
        protected static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(TacticalViewInstance));

        protected const float DELAY_BEFORE_ENDOFTURN = 1f;
        protected const float DELAY_BEFORE_GAMEOVER = 2f;
        public Color BacklightColor = Color.white;
        public Vector3 BacklightDirection;

        public EventQueueHandler EventsQueue { get; protected set; }

        public CameraController cameraController;
        public GameObject mouseTile_prefab;

        protected Vector3 _resetPoint = new Vector3(-1, -1, -1);
    
        protected float _minDistanceLookAtChar;
        protected Vector3 _lastMouseOverOrthoPosition;

        private ICharacter currPlaycard;
        protected MouseTile _selectedTile;

        public Dictionary<int, IDynamicObject> allEntities = new Dictionary<int, IDynamicObject>();
        [HideInInspector]
        public Assets.Scripts.Game.TacticalGameInstance tacticalGame;

        protected float _delayBeforeEndTurn;
        protected RaycastHit hit;
        protected Ray ray;

        protected Color COLOR_UNDERATTACK_ALLY = Color.yellow;
        protected Color COLOR_UNDERATTACK_ENEMY = Color.red;
        protected Color COLOR_SELECTION_ENEMY = Color.red;
        protected Color COLOR_SELECTION_ALLY = Color.green;

        public LineRenderer _lineOfPath;
        protected bool _isShowMouseTile = true;

        [HideInInspector]
        protected Dictionary<string, int> _portreitsInxs = new Dictionary<string, int>();

        public ICharacter CurrentPlaycard
        {
            get { return currPlaycard; }
            protected set
            {
                currPlaycard = value;               
                UiManager.RaiseUiEvent(new UiBattleCurrentCharacterChangedEvent(currPlaycard));
            }
        }

        public GridComponent gridData { get; set; }
        public Map3D mapGrid { get; protected set; }
        public bool IsSinglePlay { get; protected set; }

        public TeamId CurrentTeamID { get; set; }

        public bool isReady { get; set; }           
        public bool IsBusy { get; set; }

        public virtual bool IsMyStep
        {
            get { return tacticalGame.PlayerTeam == CurrentTeamID; }
        }

        public TeamId PlayerTeam
        {
            get { return tacticalGame.PlayerTeam; }
        }

        protected virtual bool IsClickOnGrid
        {
            get
            {
                if (InputController.OnMouseRelease && hit.transform != null && hit.transform.tag == "Ground")
                {
                    _lastMouseOverOrthoPosition = _resetPoint;
                    return true;
                }
                return false;
            }
        }

        protected virtual List<Point> GetPath(Vector3 orthoStart, Vector3 orthoEnd)
        {
            return gridData.GetMoveGraph().GetMovementRoute(orthoStart.ToPoint(), orthoEnd.ToPoint());
        }

        protected virtual List<Point> GetPath(Point start, Point end)
        {
            return gridData.GetMoveGraph().GetMovementRoute(start, end) ?? new List<Point>();
        }

        protected virtual MoveCommand CreateMoveCommand(int cardId, Point targetPosition)
        {
            return new MoveCommand { StuffOrPlaycardId = cardId, Position = targetPosition };
        }

        protected virtual bool IsEnemyForCurrentTeam(IDynamicObject card)
        {
            return !(card.teamId == CurrentTeamID);
        }

        protected virtual ICharacter GetCurrentNearEnemy(Vector3 ortho, float minDist)
        {
            float nearDistance = minDist;
            ICharacter nearEnemy = null;

            foreach (var e in allEntities)
            {
                if (e.Value is ICharacter && IsEnemyForCurrentTeam(e.Value))
                {
                    float distance = Vector3.Distance(e.Value.orthoPosition, ortho);
                                      
                    if (distance <= nearDistance)
                    {
                        nearDistance = distance;
                        nearEnemy = e.Value as ICharacter;
                    }
                }
            }
            
            return nearEnemy;
        }

        protected virtual ICharacter GetNearEnemy(ICharacter card, float minDist)
        {
            float nearDistance = minDist;
            ICharacter nearEnemy = null;
            if (card != null)
                foreach (var e in allEntities)
                {

                    if (e.Value is ICharacter && card.teamId != ((ICharacter)e.Value).teamId)
                    {
                        float distance = Vector3.Distance(e.Value.orthoPosition, card.orthoPosition);
                        if (distance <= nearDistance)
                        {
                            nearDistance = distance;
                            nearEnemy = e.Value as ICharacter;
                        }
                    }
                }

            return nearEnemy;
        }

        public virtual bool CheckAllTargetsInPlace(IDynamicObject card, Vector3 targetOrthoPos)
        {          
            Ability ability = card.abilities.Current;
          
            HashSet<Point> zone = GetImpactZone(card.orthoPosition.ToPoint(), targetOrthoPos.ToPoint(), ability);
          
            List<IDynamicObject> entityInImpactZone = GetAllEntitiesInImpactZone(zone);

            foreach (var e in entityInImpactZone)
            {
                if (e.orthoPosition.ToPoint() != (Point)e.cacheInfo.data.Position)
                {
                    return false;
                }
            }           

            return true;
        }

        protected virtual List<IDynamicObject> GetAllEntitiesInImpactZone(HashSet<Point> zone)
        {
            return allEntities.Where(i => i.Value != null && zone.Contains(i.Value.cacheInfo.data.Position)).Select(i => i.Value).ToList();
        }

        public virtual IDynamicObject GetEntityByID(int id)
        {
            IDynamicObject entity;
            if (allEntities.TryGetValue(id, out entity))
            {
                return entity;
            }
            return null;
        }

        public virtual IDynamicObject GetEntityByOrthoPosition(Vector3 ortho)
        {
            return allEntities.FirstOrDefault(x => x.Value != null && x.Value.orthoPosition == ortho).Value;
        }

        protected virtual ICharacter GetPlaycardByPoint(Point point)
        {
            if (tacticalGame == null)
            {
                // Не найдена игра
                return null;
            }

            Entity privacard = tacticalGame.GameWorld.World.EntityManager.GetEntities(Aspect.All(typeof(PlaycardComponent)))
            .FirstOrDefault(e => e.GetComponent<PositionComponent>().ToPoint() == point && e.GetComponent<HealthComponent>().HitPoints > 0);
            if (privacard != null)
            {
                EntityInfo pInfo = new EntityInfo(privacard);
                var entity = GetEntityByID(pInfo.Playcard.Id);
                if (entity != null && entity is ICharacter)
                    return entity as ICharacter;
            }
            return null;
        }

        public virtual CellState GetCellState(Vector3 ortho)
        {
            if(InMap(ortho)) //Checking bounds grid
            {
                return gridData.Cells[(int)ortho.x][(int)ortho.z];
            } 
            else
            {
                return CellState.Unused;
            }                        
        }

        public virtual CellState GetCellState(Point point)
        {
			if (InMap(point.X, point.Y)) //Checking bounds grid
			{
				return gridData.Cells[point.Y][point.X];
			}
			else
			{
				return CellState.Unused;
			}
		}

        public virtual bool InMap(Vector3 ortho)
        {          
            return (ortho.x >= 0 && ortho.x < gridData.Width && ortho.z >= 0 && ortho.z < gridData.Height);   
        }

        public virtual bool InMap(int x, int y)
        {
            return (x >= 0 && x < gridData.Width && y >= 0 && y < gridData.Height);
        }

        public virtual GameObject GetPrefab(string prefabPath)
        {
            GameObject obj = null;

            obj = AssetBundlesManager.LoadAsset<GameObject>(prefabPath);

			if (obj == null)
            {
                throw new Exception("Bandle with asset: " + prefabPath + " not found");
            }

            return obj;
        }

        protected virtual void FillMoveRangeZone(IDynamicObject obj, Dictionary<Vector3, VisualGridData> data)
        {
            int moveRange = obj.cacheInfo.GetMoveRange();
            int moveRangeMinusOne = moveRange + 1;

            if (obj.IsEnemy)
            {
                PlaycardTemplate cardTemplate = tacticalGame.GameData.GetPlaycardTemplate(obj.cacheInfo.data.Playcard.TemplateId);
                int ActionPoints = cardTemplate.ActionPoints;
                moveRange = 0;

                foreach (var effect in obj.cacheInfo.data.Effects.Active)
                {
                    if (effect.Attribute == EffectAttribute.ActionPoints)
                    {
                        ActionPoints += (int)effect.AppliedValue;
                    }
                }
                moveRange = obj.cacheInfo.data.Movement.GetMoveRange(ActionPoints);
                moveRangeMinusOne = moveRange + 1;
            }

            HashSet<Point> zone = new HashSet<Point>();
            HashSet<Point> movePointsMinusOne = new HashSet<Point>();
            HashSet<Point> moveMap = new HashSet<Point>();
        
            Point origin = obj.orthoPosition.ToPoint();
            if (moveRange > 0)
            {
                zone = gridData.GetMoveGraph().GetMovementRange(origin, moveRange);
                movePointsMinusOne = gridData.GetMoveGraph().GetMovementRange(origin, moveRange - 1);
            }
            if (moveRangeMinusOne > 0)
            {
                moveMap = gridData.GetMoveGraph().GetMovementRange(origin, moveRangeMinusOne);
            }


            int inverseClause = TileMath.IsInverseWorld ? -1 : 1;
            
            bool isOutOfRange = false;
            bool isCheckedPoint = false;
            System.Func<Point, Point, bool> IsCheckPath = (a, b) =>
            {
                if (movePointsMinusOne.Contains(b))
                {
                    return isOutOfRange;
                }
                else if (isCheckedPoint)
                {
                    return isOutOfRange;
                }
                else
                {
                    isOutOfRange = IsPathNotFound(a, b);
                    isCheckedPoint = true;

                    return isOutOfRange;
                }
            };
            
            foreach (Point point in moveMap)
            {              
                Vector3 ortho = Vector3Extend.From(new Vector3(), point);
                VisualTileType tileType = VisualTileType.Free;
                CellBorders border = new CellBorders(tileType);
                isOutOfRange = false;
                isCheckedPoint = false;

                if (zone.Contains(point))
                {
                    Point tempPoint = new Point(point.X + inverseClause, point.Y);
					CellState state = GetCellState(tempPoint);
                    
                    bool isSkip = mapGrid.IsSkip(origin, tempPoint, state, zone);
                                        
                    if (!isSkip)
                    {
                        if (mapGrid.IsObstacle(state) || !zone.Contains(tempPoint))
                        {
                            if (IsCheckPath(origin, point))
                            {
                                continue;
                            }

                            border.Bottom.type |= VisualTileType.EdgeOfMovement;
                            tileType |= VisualTileType.EdgeOfMovement;
                        }
                    }

                    tempPoint = new Point(point.X - inverseClause, point.Y);
					state = GetCellState(tempPoint);
					isSkip = mapGrid.IsSkip(origin, tempPoint, state, zone);

					if (!isSkip)
					{
						if (mapGrid.IsObstacle(state) || !zone.Contains(tempPoint))
						{
							if (IsCheckPath(origin, point))
							{
								continue;
							}

							border.Top.type |= VisualTileType.EdgeOfMovement;
							tileType |= VisualTileType.EdgeOfMovement;
						}
                    }

                    tempPoint = new Point(point.X, point.Y + inverseClause);
					state = GetCellState(tempPoint);
					isSkip = mapGrid.IsSkip(origin, tempPoint, state, zone);

					if (!isSkip)
					{
						if (mapGrid.IsObstacle(state) || !zone.Contains(tempPoint))
						{
							if (IsCheckPath(origin, point))
							{
								continue;
							}

							border.Left.type |= VisualTileType.EdgeOfMovement;
							tileType |= VisualTileType.EdgeOfMovement;
						}
                    }

                    tempPoint = new Point(point.X, point.Y - inverseClause);
					state = GetCellState(tempPoint);
					isSkip = mapGrid.IsSkip(origin, tempPoint, state, zone);

					if (!isSkip)
					{
						if (mapGrid.IsObstacle(state) || !zone.Contains(tempPoint))
						{
							if (IsCheckPath(origin, point))
							{
								continue;
							}

							border.Right.type |= VisualTileType.EdgeOfMovement;
							tileType |= VisualTileType.EdgeOfMovement;
						}
                    }
                }
                else
                {
                    continue;
                }

                if (data.TryGetValue(ortho, out VisualGridData cellData))
                {
                    cellData.type |= (int)tileType;
                    cellData.borders |= border;
                    data[ortho] = cellData;
                }
                else
                {
                    data.Add(ortho, new VisualGridData(
                    ortho,
                    tileType,
                    border,
                    Vector2.zero,
                    Vector2.zero,
                    obj.IsEnemy
                    ));
                }
            }
        }

        /// <summary>
        /// Check if there is a path caused by a conflicting concept of geometry occurring due to the editor's TileMath errors.
        /// </summary>
        private bool IsPathNotFound(Point a, Point b) => GetPath(a, b).Count == 0;

        protected virtual void FillAbilityZone(IDynamicObject obj, bool isImpactZone, Dictionary<Vector3, VisualGridData> data)
        {
            if (obj.abilities.Current == null)
            {
                Log.Error("Current ability is null");
                return;
            }

            HashSet<Point> zone;
            if (isImpactZone)
            {
                zone = GetImpactZone(obj.orthoPosition.ToPoint(), obj.orthoPosition.ToPoint(), obj.abilities.Current);
            }
            else
            {
                zone = GetCurrentAbilityZone(obj, obj.orthoPosition.ToPoint());
            }
            zone.Remove(obj.orthoPosition.ToPoint());

            HashSet<Point> cover = GetCoverZone(zone, obj.orthoPosition.ToPoint());

            var impactZone = new HashSet<Point>(zone);
            impactZone.ExceptWith(cover);
            
            bool editUtilityItemZone = obj.abilities.Current.ProvidedBy.Type == IdentityType.Item || (obj.abilities.Current.TemplateId != "MeleeAttack" && obj.abilities.Current.TemplateId != "RangedAttack");
            
            foreach (Point point in zone)
            {
                var cell = GetCellState(point);
                if (cell == CellState.Unused || cell == CellState.Obstacle) continue;

                Vector3 ortho = Vector3Extend.From(new Vector3(), point);
                
                VisualTileType tileType = VisualTileType.InAbilityZone;
                if (editUtilityItemZone) tileType |= VisualTileType.InUtilityItemZone;
                if(impactZone.Contains(point)) tileType |= VisualTileType.CoverZone;

                if (data.TryGetValue(ortho, out VisualGridData cellData))
                {
                    cellData.type |= (int)tileType;

                    data[ortho] = cellData;
                }
                else
                {
                    CellBorders border = new CellBorders(tileType);
					data.Add(ortho, new VisualGridData(
					   ortho,
					   tileType,
					   border,
					   Vector2.zero,
					   Vector2.zero,
					   obj.IsEnemy
					));
				}
            }
        }

        protected void FillEdgeOfAbility(IDynamicObject obj, bool isImpactZone, Dictionary<Vector3, VisualGridData> data)
        {
            HashSet<Point> zone;
            if (isImpactZone)
            {
                zone = GetImpactZone(obj.orthoPosition.ToPoint(), obj.orthoPosition.ToPoint(), obj.abilities.Current);
            }
            else
            {
                zone = GetCurrentAbilityZone(obj, obj.orthoPosition.ToPoint());
            }

            int inverseClause = TileMath.IsInverseWorld ? -1 : 1;
            
            foreach (Point point in zone)
            {               
                Vector3 ortho = Vector3Extend.From(new Vector3(), point);
                VisualTileType tileType = VisualTileType.Unused;
                CellBorders border = new CellBorders(tileType);

                Point tempPoint = new Point(point.X + inverseClause, point.Y);
                if (!zone.Contains(tempPoint))
                {
                    border.Bottom.type |= VisualTileType.EdgeOfAbility;
                    tileType |= VisualTileType.EdgeOfAbility;
                }

                tempPoint = new Point(point.X - inverseClause, point.Y);
                if (!zone.Contains(tempPoint))
                {
                    border.Top.type |= VisualTileType.EdgeOfAbility;
                    tileType |= VisualTileType.EdgeOfAbility;
                }

                tempPoint = new Point(point.X, point.Y + inverseClause);
                if (!zone.Contains(tempPoint))
                {
                    border.Left.type |= VisualTileType.EdgeOfAbility;
                    tileType |= VisualTileType.EdgeOfAbility;
                }

                tempPoint = new Point(point.X, point.Y - inverseClause);
                if (!zone.Contains(tempPoint))
                {
                    border.Right.type |= VisualTileType.EdgeOfAbility;
                    tileType |= VisualTileType.EdgeOfAbility;
                }

                if (data.TryGetValue(ortho, out VisualGridData cellData))
                {
                    cellData.type |= (int)tileType;
                    cellData.borders |= border;
                    data[ortho] = cellData;
                }
                else
                {                    
                    data.Add(ortho, new VisualGridData(
                    ortho,
                    tileType,
                    border,
                    Vector2.zero,
                    Vector2.zero,
                    obj.IsEnemy
                    ));
                }
            }            
        }

        public virtual AbilityTemplate GetAbilityTemplate(string abilityTemplateId)
        {
            return tacticalGame == null ? null : tacticalGame.GameData.GetAbilityTemplate(abilityTemplateId);
        }

        public virtual WeaponModificationTemplate GetWeaponModificationTemplate(string templateId)
        {
            return tacticalGame.GameData.GetWeaponModificationTemplate(templateId);
        }

        protected virtual HashSet<Point> GetCurrentAbilityZone(IDynamicObject obj, Point startingPoint)
        {
            HashSet<Point> zone = new HashSet<Point>();
            Ability ability = obj.abilities.Current;

            if (tacticalGame == null || ability == null || obj == null)
            {
                return zone;
            }

            Entity entity = obj.cacheInfo.data.Entity;
            if (entity != null)
            {
                zone = tacticalGame.GameWorld.Tactical.Playcards.GetAbilityUsePoints(ability, startingPoint);
            }

            return zone;
        }
        
        protected virtual HashSet<Point> GetCoverZone(HashSet<Point> zone, Point startingPoint)
        {
            HashSet<Point> visiblePoints = new HashSet<Point>();
            visiblePoints.Add(startingPoint);

            foreach (Point targetPoint in zone)
            {
                if (visiblePoints.Contains(targetPoint)) continue;
                
                TracePointVisibility(startingPoint, targetPoint, visiblePoints);
            }
            
            return visiblePoints;
        }

        private bool TracePointVisibility(Point point1, Point point2, HashSet<Point> visiblePoints)
        {
            // Алгоритм Брезенхэма
            int dx = Math.Abs(point2.X - point1.X);
            int dy = -Math.Abs(point2.Y - point1.Y);

            int sx = point1.X >= point2.X ? -1 : 1;
            int sy = point1.Y >= point2.Y ? -1 : 1;

			int err = dx + dy;
			int x = point1.X;
			int y = point1.Y;
			int e2 = 2 * err;

			int xMove = 0;
			int yMove = 0;

			if (e2 >= dy)
            {
                xMove = sx;
            }
            if (e2 <= dx)
            {
                yMove = sy;
            }

            Point tempPoint = new Point(point1.X + xMove, point1.Y + yMove);
			bool isVisible = GetCellState(tempPoint) == CellState.Unused;

			do
			{
				Point lineTracePoint = new Point(x, y);
				CellState pointState = GetCellState(lineTracePoint);
				bool isSee = pointState == CellState.Unused || pointState == CellState.Debris || CellState.Obstacle == pointState;

				if (!isSee && lineTracePoint != point1)
				{
					isVisible = false;
				}

				if (lineTracePoint == point1 || lineTracePoint == point2 || !isSee)
				{
					if (!isVisible)
					{
						visiblePoints.Add(lineTracePoint);
					}
				}
				else if (!isVisible)
				{
					return false;
				}

				if (lineTracePoint == point2)
				{
					return true;
				}

				e2 = 2 * err;

				if (e2 >= dy)
				{
					err += dy;
					x += sx;
				}

				if (e2 <= dx)
				{
					err += dx;
					y += sy;
				}
			}
			while (true);
		}

        public virtual HashSet<Point> GetImpactZone(Point sourcePoint, Point targetPoint, Ability ability)
        {
            HashSet<Point> zone = new HashSet<Point>();

            if (tacticalGame == null)
            {
                return zone;
            }

            if (ability == null)
            {
                return zone;
            }

			zone = tacticalGame.GameWorld.Tactical.Playcards.GetAbilityImpactPoints(ability, sourcePoint, targetPoint);

            return zone;
        }

        public virtual List<Point> GetLineOfAttack(Point sourcePoint, Point targetPoint, bool toEndZone = false)
        {
            Vector3 direction = Vector3.zero;
            
            if (toEndZone)
            {
                direction = (Vector3Extend.From(new Vector3(), targetPoint) - Vector3Extend.From(new Vector3(), sourcePoint)).normalized * 100;
            }

            List<Point> list = gridData.GetMoveGraph().GetLine(sourcePoint, targetPoint + direction.ToPoint());
            list.Remove(sourcePoint);
            return list;
        }

        public virtual List<IDynamicObject> GetPotentialTargetInAttackLine(IDynamicObject source, Point targetOrthoPosition)
        {
            var grid = gridData.GetMoveGraph();
            var sourceAbility = source.abilities.Current;
            var sourceAbilityTemplate = source.abilities.CurrentTemplate;

            Point sourcePoint = source.cacheInfo.data.Position;
      
            Point rayDirection = targetOrthoPosition - sourcePoint;
            float angle = (sourcePoint == targetOrthoPosition) ?
                0 : Mathf.Atan2(rayDirection.X, rayDirection.Y);

            HashSet<Point> useZone = sourceAbility.GetUseZone(tacticalGame.GameData).ZoneGenerator(ZoneConstructor.Default)(sourcePoint, angle);

            var attackWays = grid.GetLine(sourcePoint, sourcePoint + rayDirection *
                Mathf.CeilToInt(10 / rayDirection.GetMagnitude()));

            while (attackWays.Count > 0 && grid.GetState(attackWays[0]) == CellState.Unused)
                attackWays.RemoveAt(0);

            while (attackWays.Count > 0 && !useZone.Contains(attackWays[attackWays.Count - 1]))
                attackWays.RemoveAt(attackWays.Count - 1);

            List<IDynamicObject> targets = new List<IDynamicObject>();
            AbilityContext context = new AbilityContext(sourceAbility, sourceAbilityTemplate, source.cacheInfo.data);

            foreach (IDynamicObject e in allEntities.Values)
            {
                PositionComponent entityPosition = e.cacheInfo.data.Position;

                if (!attackWays.Contains(entityPosition))
                {
                    continue;
                }

                if (!useZone.Contains(entityPosition))
                {
                    continue;
                }

                if (e == source)
                {
                    continue;
                }

                if (e.teamId == source.teamId)
                {
                    continue;
                }

                if (!sourceAbilityTemplate.CheckTarget(context, e.cacheInfo.data))
                {
                    continue;
                }

                targets.Add(e);
            }
            
            targets.Sort((x, y) =>
            {
                var xv = x.cacheInfo.data.Position.ToPoint() - source.cacheInfo.data.Position.ToPoint();
                var xdist = xv.GetSqrMagnitude();
                var yv = y.cacheInfo.data.Position.ToPoint() - source.cacheInfo.data.Position;
                var ydist = yv.GetSqrMagnitude();
                return xdist.CompareTo(ydist);
            });

            if (source is ICharacter)
            {
                var playercard = (ICharacter)source;
                if (playercard.weapons.CurrentWeapon != null)
                {
                    var weaponTemplate = tacticalGame.GameData.GetWeaponTemplate((playercard.weapons.CurrentWeapon).WeponTemplateId);
                    if (weaponTemplate != null)
                    {
                        switch (weaponTemplate.Type)
                        {
                            case WeaponType.Pistol:
                            case WeaponType.Revolver:
                                return targets.Take(3).ToList();
                            case WeaponType.Magazine://магазин
                                return targets;
                            default:
                                return targets.Where(x => x.cacheInfo.data.Position == targetOrthoPosition).ToList();
                        }
                    }
                }
            }
            return targets;
        }

        public virtual bool HaveObstacleInLine(Point start, Point target)
        {
            List<Point> pointsTemp = GetLineOfAttack(start, target);
            if (pointsTemp.Count == 0)
            {
                return false;
            }
            bool isPassed = GetCellState(pointsTemp[0]) != CellState.Unused;
            foreach (Point item in pointsTemp)
			{
				CellState state = GetCellState(item);
				if (state != CellState.Unused && !isPassed)
				{
					isPassed = true;
				}
				if (state == CellState.Unused && isPassed)
				{
					return true;
				}
			}
            return false;
        }

        public virtual List<IDynamicObject> GetEntitiesInZone(HashSet<Point> zone)
        {
            return allEntities.Where(i => i.Value != null && zone.Contains(i.Value.orthoPosition.ToPoint())).Select(v => v.Value).ToList();
        }

        protected virtual SequenceOfAction SwapWeapon(string sourceID, string weaponTemplateId)
        {
            var sourceEntity = GetEntityByID(int.Parse(sourceID));
            ICharacter source = sourceEntity as ICharacter;
            if (source != null)
            {
                return SwapWeapon(source, weaponTemplateId);
            }

            return new SequenceOfAction();
        }

        protected virtual SequenceOfAction SwapWeapon(ICharacter source, string weaponTemplateId)
        {
            SequenceOfAction actionWeapon = new SequenceOfAction();

            if (!String.IsNullOrEmpty(weaponTemplateId))
            {
                actionWeapon = source.weapons.SwapWeapon(weaponTemplateId);
            }

            return actionWeapon;
        }

        protected virtual SequenceOfAction.ActionStatus RotateToAttacker(ICharacter target, ICharacter source)
        {
            float angle = TileMath.GetSideAngle(target.orthoPosition, source.orthoPosition, TileMath.Forward);

            return target.TurnInPlace(angle.SnapNumber(45f)); 
        }

        protected virtual bool CanUseCurrentAbility(IDynamicObject source, IDynamicObject target, Vector3 targetOrthoPosition)
        {
            if (tacticalGame == null || source == null)
            {
                return false;
            }

            if (!CheckAllTargetsInPlace(source, targetOrthoPosition))
            {
                return false;
            }

            Ability ability = source.abilities.Current;
            bool canUse = false;

            if (ability != null)
            {
                TacticalCommand command = null;
                AbilityTemplate template = source.abilities.CurrentTemplate;
                AbilityType type = template.Type;

                switch (type)
                {
                    case AbilityType.Ground:
                        {
                            command = new UseGroundAbilityCommand
                            {
                                StuffOrPlaycardId = source.Id,
                                AbilityTemplateId = ability.TemplateId,
                                TargetPosition = targetOrthoPosition.ToPoint()
                            };
                        }                        
                        break;
                    case AbilityType.Targeted:
                        {
                            if (target != null)
                            {
                                command = new UseTargetedAbilityCommand
                                {
                                    StuffOrPlaycardId = source.Id,
                                    AbilityTemplateId = ability.TemplateId,
                                    TargetStuffOrPlaycardId = target.Id
                                };
                            }                            
                        }
                        break;
                    default:
                        break;
                }

                canUse = (command != null) && command.GetCondition().CheckFast(tacticalGame);
            }

            return canUse;
        }

        public virtual int GetCostAbility(IDynamicObject source, Ability ability)
        {
            if (source == null || ability == null)
            {
				return int.MaxValue;
			}

            AbilityTemplate template = tacticalGame.GameData.GetAbilityTemplate(ability.TemplateId);
            var cost = template.UseCost;
            if (cost == null)
            {
                return 0;
            }
            
            return cost(new AbilityContext(ability, template, source.cacheInfo.data));
        }

        public virtual OrderedSet<Point> GetCapturePoints()
        {
            return tacticalGame.GameWorld.Tactical.Grid.GetMission().CapturePoints;
        }
        public virtual Vector3 GetCenterPointCaptureField()
        {
            return new Vector3(
                tacticalGame.GameData.GetMissionTemplate(tacticalGame.GameWorld.Tactical.Grid.GetMission().TemplateId).Map.Zones[0].CenterY, 
                0,
                tacticalGame.GameData.GetMissionTemplate(tacticalGame.GameWorld.Tactical.Grid.GetMission().TemplateId).Map.Zones[0].CenterX);
        }

        public virtual bool IsStartCapture()
        {
            OrderedSet<Point> capureZone = GetCapturePoints();

            var charactersOnCapureZone = allEntities.Values.Where(x => x is ICharacter && capureZone.Contains(x.orthoPosition.ToPoint()))
                .Cast<ICharacter>()
                .ToList();

            bool isEnemyTeam = charactersOnCapureZone.Any(x => x.IsEnemy);
            bool isCurrentTeam = charactersOnCapureZone.Any(x => !x.IsEnemy);
            if (isCurrentTeam)
            {
                if (isEnemyTeam)
                {
                    //case:ничья
                    return false;
                }
                return true;
            }
            else
            {
                if (isEnemyTeam)
                {
                    //case:вражеская команда
                    return true; 
                }
            }
            return false;
        }

        protected CaseCaputeZoneState GetCaseCaptureZoneState()
        {
            OrderedSet<Point> capureZone = GetCapturePoints();

            var charactersOnCapureZone = allEntities.Values.Where(x => x is ICharacter && capureZone.Contains(x.orthoPosition.ToPoint()))
                .Cast<ICharacter>()
                .ToList();

            if (!charactersOnCapureZone.Any())
            {
                return CaseCaputeZoneState.Inactive;
            }

            if (charactersOnCapureZone.Any(c => c.cacheInfo.data.Countdown.Value == 1))
            {
                return CaseCaputeZoneState.ReadyToWin;
            }

            if (tacticalGame.GameWorld.Tactical.Grid.GetCapturingTeam() == CurrentTeamID && tacticalGame.GameWorld.Tactical.Grid.GetCapturingTeam() != null)
            {
                return CaseCaputeZoneState.WillBeCaptured;
            }

            return CaseCaputeZoneState.WillNotBeCaptured;
        }

        public static bool IsDebugScene
        {
            get
            {
#if UNITY_EDITOR
                return UnityEditor.EditorPrefs.GetBool("IsDebugScene");
#else
                return false;
#endif
            }
        }
    }

}
