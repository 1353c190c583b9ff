/*
 * Drives a tactical character along a tile path using root-motion animation. Move stores the path
 * points and calls AnalizePath, which chooses walk or run speed and a one-step, turn-in-place or
 * normal start, then builds a smoothed control-point path; Move returns a SequenceOfAction that
 * stays pending while IsMoving is true. Each frame Update advances a distance counter along that
 * path, steers toward a point slightly ahead and feeds Horizontal/Vertical velocity to the
 * Animator, while OnAnimatorMove applies root position and rotation to the transform. The path,
 * lengthPath, endPosition, prevEndPosition, maxSpeed and breakMovement fields set by Move and
 * AnalizePath are read by both per-frame callbacks.
 */
using System.Diagnostics;
using System.Linq;
using Assets.Core;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Game.Tactical.Presentation;
using UnityEngine;

namespace Game.Tactical.View
{
    public class CharacterMovement : MonoBehaviour, ICharacterMovement
    {
        #region Variables

        private new static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(CharacterMovement));

        /// <summary>
        /// A route with more than three remaining steps uses _runSpeed, otherwise _walkSpeed; step
        /// events report running when the current speed exceeds _walkSpeed.
        /// </summary>
        private const float _runSpeed = 3.4f;
        private const float _walkSpeed = 1.4f;
        private Animator _animator;
        private bool _onceStep;
        private int turnInPlaceHash;

        private TacticalViewInstance world;
        private Quaternion _rootRotation;
        /// <summary>
        /// Smallest heading change in degrees that makes AnalizePath or Rotate turn in place first.
        /// </summary>
        private float minAngleRotation = 5;
        private float targetAngle;
        /// <summary>
        /// Distance already covered along the current path, accumulated from root-motion deltas;
        /// divided by lengthPath it gives the 0..1 position used to sample the path.
        /// </summary>
        private float pathPercent;
        private float lengthPath;
        private Vector3[] path;
        private BezierPath bezierPath;
        /// <summary>
        /// Replaced in Move by Sqrt(tileSize + tileSize); Update's end-of-path thresholds use half
        /// of it.
        /// </summary>
        private float tileDiagonal = 1;

        private Vector2 velocity;
        /// <summary>
        /// Speed fed into the animator velocity; Update has a local of the same name holding the
        /// forward component of the steering direction, so there the field is always written as
        /// this.forwardSpeed.
        /// </summary>
        private float forwardSpeed;
        /// <summary>
        /// orthoPosition and prevOrthoPosition hold tile coordinates of the current and previous
        /// positions, kept in step by SetLocalPosition and SetPositionOrtho.
        /// </summary>
        public Vector3 orthoPosition { get; set; }
        public Vector3 prevOrthoPosition { get; set; }
        public Vector3 targetOrthoPosition { get; set; }
        private Vector3 endPosition;
        private Vector3 prevEndPosition;
        private Vector3[] pathpoints;

        private Vector3 cpos;
        private bool isTurning;
        private CharacterAnimation anim;

        private float maxSpeed;

        private float targetSpeed;

        /// <summary>
        /// While true, Update steers and OnAnimatorMove applies root motion; AnalizePath and
        /// OnStopMovement set it.
        /// </summary>
        private bool _isMovenemtState;
        public bool IsMoving { get; private set; }
        public bool IsBusy { get; private set; }
        /// <summary>
        /// Lets the arrival branch of AnalizePath run once per arrival at the final point.
        /// </summary>
        private bool pathTraversed;
        /// <summary>
        /// When true, OnAnimatorMove eases toward endPosition instead of following root motion.
        /// </summary>
        private bool breakMovement;
        private bool isOneStep;
        private float distanceToEnd;

        #endregion

        #region Unity Methods

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            anim = GetComponent<CharacterAnimation>();
            turnInPlaceHash = Animator.StringToHash("TurnInPlace");
            // Starts at (-100, 0, -100), away from the path tiles, until Move sets it from the
            // path end.
            targetOrthoPosition = new Vector3(-100, 0, -100);
        }

        private void Start()
        {
            // world stays null if no TacticalViewInstance exists at Start, yet Update and
            // OnAnimatorMove dereference it while moving.
            if (TacticalViewInstance.Instance != null)
            {
                world = TacticalViewInstance.Instance;
            }
        }

        public event OnStepEvent OnStep;
        public event OnMovementComplete OnMovementCompleteCallback;

        #endregion

        #region Public Methods

        /// <summary>
        /// Movement state survives only while AnalizePath finds the character on a non-final path
        /// point; otherwise IsMoving turns false, which lets MovingStart release the sequence.
        /// </summary>
        private void OnStopMovement()
        {
            IsMoving = _isMovenemtState = AnalizePath();
        }

        /// <summary>
        /// inx is the index of the current point in pathpoints; -1 means look it up by snapping the
        /// local position to a tile, which must equal a path point exactly or IndexOf yields -1 and
        /// the method returns false.
        /// </summary>
        private bool AnalizePath(int inx = -1)
        {
            if (pathpoints == null)
                return false;
            inx = inx < 0 ? System.Array.IndexOf(pathpoints, TileMath.SnapToTile(GetLocalPosition())) : inx;
            // Example: 6 points with inx 0 leave 5 steps, above 3, so the character runs; 2 points
            // leave 1 step, so the one-step animation is used.
            var numberOfStepsLeft = pathpoints.Length - 1 - inx;
            // Set before the early returns, so a false result leaves OnAnimatorMove easing toward
            // endPosition.
            breakMovement = true;
            // The first call at the last point clears OneStep and IsMove and marks the path done;
            // a repeated call there falls through to the next return false.
            if (inx == pathpoints.Length - 1 && !pathTraversed)
            {
                SetOneStep(false);
                SetIsMove(false);
                pathTraversed = true;
                return false;
            }

            if (inx < 0 || inx >= pathpoints.Length - 1) return false;
            _isMovenemtState = true;
            pathTraversed = false;
            breakMovement = false;
            SetSpeedNormalized(0);
            // Direction of the first remaining segment becomes a snapped heading, and its
            // difference from the current facing drives both the start-move angle and the
            // turn-in-place angle.
            var fdir = pathpoints[UnityEngine.Mathf.Min(pathpoints.Length - 1, inx + 1)] - pathpoints[inx];
            var fsiga = TileMath.SnapNumber(TileMath.SignedAngle(fdir.normalized, TileMath.Forward));
            var deltaAngle = GetDeltaAngle(fsiga);
            SetStartMoveAngle(TileMath.SnapNumber(deltaAngle));
            SetTurnAngle(deltaAngle);
            // The yaw is snapped so the start animation begins from a snapped heading.
            transform.rotation = Quaternion.Euler(0,
                TileMath.SnapNumber(transform.eulerAngles.y), 0);
            DiagonalPosition();
            var index = 0;
            endPosition = pathpoints[pathpoints.Length - 1];
            pathPercent = 0f;
            if (index > 0)
            {
                endPosition = pathpoints[index];
                prevEndPosition = pathpoints[UnityEngine.Mathf.Max(0, index - 1)];
                numberOfStepsLeft = index - inx;
                var arra = pathpoints.Skip(inx).Take(numberOfStepsLeft + 1).ToArray();
                path = PathSegment.PathControlPointGenerator(arra);
            }
            else
            {
                index = pathpoints.Length;
                // Only the points from inx onward feed the control-point generator, so path and
                // lengthPath describe the rest of the route while pathPercent restarts at 0.
                var arra = pathpoints.Skip(inx).Take(numberOfStepsLeft + 1).ToArray();
                path = PathSegment.PathControlPointGenerator(arra);
            }

            lengthPath = PathSegment.CalcPathLength(path, 0);

            // On a multi-step route, a heading change above 5 degrees makes the character turn in
            // place first, and IsMove is set only after the TurnInPlace state has ended.
            bool isOneRotation = UnityEngine.Mathf.Abs(deltaAngle) > minAngleRotation;
            isOneStep = false;
            if (numberOfStepsLeft == 1)
            {
                isOneStep = true;
            }
            // Two or three remaining steps walk at 1.4; more than three run at 3.4 with
            // SpeedNormalized 1.
            targetSpeed = maxSpeed = _walkSpeed;
            forwardSpeed = _walkSpeed;
            if (numberOfStepsLeft > 3)
            {
                forwardSpeed = targetSpeed = maxSpeed = _runSpeed;
                SetSpeedNormalized(1f);
            }

            if (isOneStep)
            {
                SetOneStep(true);
            }
            else
            {
                if (isOneRotation)
                {
                    SetOneStep(false);
                    TurInPlace();
                    this.WaitWhile(() => _animator.IsState(turnInPlaceHash),
                        () =>
                        {
                            SetIsMove(true);
                        });
                }
                else
                {
                    SetIsMove(true);
                }
            }
            var trace = new StackTrace();
            Log.Debug($"AnalizePath {trace.ToString()}");
            return true;
        }

        /// <summary>
        /// Sets the Diagonal float to 1 when the facing angle differs by more than 10 degrees from
        /// that angle snapped with a step of 90, otherwise 0.
        /// </summary>
        public void DiagonalPosition()
        {
            _animator.SetFloat("Diagonal", 0);
            if (UnityEngine.Mathf.Abs(transform.GetForwardAngle() -
                                      TileMath.SnapNumber(transform.GetForwardAngle(), 90)) > 10)
            {
                _animator.SetFloat("Diagonal", 1);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// While moving, the position follows the animator root, converted into the world's local
        /// space, unless breakMovement is set; in that case it lerps toward endPosition by 8 times
        /// deltaTime each call.
        /// </summary>
        private void OnAnimatorMove()
        {
            if (_animator != null)
            {
                _rootRotation = _animator.rootRotation;

                if (_isMovenemtState)
                {
                    var state = _animator.GetCurrentAnimatorStateInfo(0);
                    if (!breakMovement)
                    {
                        SetLocalPosition(world.transform.InverseTransformPoint(_animator.rootPosition));
                    }
                    else
                    {
                        transform.localPosition = Vector3.Lerp(transform.localPosition,
                            endPosition, Time.deltaTime * 8f);
                    }

                    // In the Movement state or a Stoping-tagged state the heading is steered to
                    // targetAngle: a gap over 40 degrees is halved on each call, and smaller gaps
                    // close at 8 times deltaTime. Other states take the animator's root rotation.
                    if (state.IsName("Movement") || state.IsTag("Stoping"))
                    {
                        if (Mathf.Abs(GetDeltaAngle(targetAngle)) > 40)
                            transform.rotation = Quaternion.Lerp(transform.rotation,
                                Quaternion.Euler(0, targetAngle, 0),
                                .5f);
                        else
                            transform.rotation = Quaternion.Lerp(transform.rotation,
                                Quaternion.Euler(0, targetAngle, 0),
                                Time.deltaTime * 8f);
                    }
                    else
                    {
                        transform.rotation = _rootRotation;
                    }
                }
                else
                {
                    transform.rotation = _rootRotation;
                }
            }
        }

        void Update()
        {
            if (_animator != null)
            {
                var dt = Time.deltaTime;

                if (_isMovenemtState)
                {
                    // This frame's root-motion displacement advances pathPercent, and point is the
                    // covered fraction clamped to 1.
                    var delta = GetDeltaMove();
                    var distance = delta.magnitude * 1f; //1 Потому что мы считаем дельту в updte
                    pathPercent = pathPercent + distance;
                    var point = UnityEngine.Mathf.Min(1f, pathPercent / lengthPath);
                    // Samples 0.1 ahead of the covered fraction, capped at 1.001: point 0.5
                    // samples 0.6, and point 0.95 samples 1.001. Setting y to 0 keeps steering
                    // horizontal.
                    var pathment = PathSegment.Interp(path, Mathf.Min(0.901f, point) + 0.1f);
                    pathment.y = 0;
                    var lerpSpeed = UnityEngine.Mathf.Min(1f, dt * 4f);
                    var distanceToEndWithoutDiagonal = endPosition - GetLocalPosition();
                    var signOnStop = 1f;
                    distanceToEnd = distanceToEndWithoutDiagonal.magnitude;
                    cpos = GetLocalPosition();
                    cpos.y = 0;
                    var dir = (pathment - cpos).normalized;
                    // The steering direction is split into sideways and forward components
                    // relative to the character's facing, both expressed in the world's local
                    // space.
                    var right = world.transform.InverseTransformDirection(transform.right);
                    var forward = world.transform.InverseTransformDirection(transform.forward);
                    var sideSpeed = Vector3.Dot(right, dir);
                    var forwardSpeed = Vector3.Dot(forward, dir);

                    // Within half a tile diagonal of the end, speed is clamped to the remaining
                    // distance, with a floor of 0.1 when running and 1 when walking: a distance of
                    // 0.5 gives 0.5 when running and Clamp(0.5, 1, 1.4) = 1 when walking. Here the
                    // heading also stops following the look-ahead point.
                    if (distanceToEnd <= tileDiagonal * 0.5f)
                    {
                        float clampRange;
                        if (maxSpeed > _walkSpeed)
                        {
                            clampRange = 0.1f;
                        }
                        else
                        {
                            clampRange = 1;
                        }
                        var move = Mathf.Clamp(distanceToEnd, clampRange, maxSpeed);
                        this.forwardSpeed = targetSpeed = move;
                        // signOnStop is +1 while the end still lies ahead along the last segment
                        // and -1 once it has been passed, so an overshoot counts as negative
                        // distance.
                        signOnStop = Mathf.Sign(Vector3.Dot(endPosition-prevEndPosition, distanceToEndWithoutDiagonal));
                    }
                    else if (distanceToEnd > tileDiagonal * 0.1f)
                    {
                        targetAngle = TileMath.SignedAngle(dir, TileMath.Forward);
                    }

                    // x is sideways velocity and y forward velocity, both scaled by the current
                    // speed.
                    var newvelocity = new Vector2(sideSpeed * this.forwardSpeed, this.forwardSpeed * forwardSpeed);
                    
                    // Speed is smoothed only in the Movement state, and velocity only there
                    // outside transitions; other states take the new velocity directly.
                    if (_animator.IsState("Movement"))
                    {
                        this.forwardSpeed = UnityEngine.Mathf.Lerp(this.forwardSpeed, targetSpeed, lerpSpeed);
                        if (!_animator.IsInTransition(0))
                            velocity = Vector2.Lerp(velocity, newvelocity, lerpSpeed);
                    }
                    else
                    {
                        velocity = newvelocity;
                    }
                    SetVelocity(velocity);
                    // Movement stops when the signed remaining distance falls within 0.11 times
                    // forward velocity, which is 0.374 at 3.4 and 0.154 at 1.4. One-step moves are
                    // left to finish through their animation.
                    var distanceToSlowdown = 0.11f * velocity.y;
                    if (!isOneStep && distanceToEnd * signOnStop <= distanceToSlowdown)
                    {
                        SetIsMove(false);
                        breakMovement = true;
                    }

                    // OnStep fires each time the animator float RU crosses 0.5 in either
                    // direction, passing whether the speed exceeds walking speed; _onceStep
                    // records which side of 0.5 it was last on.
                    if (OnStep != null)
                    {
                        var footPhase = _animator.GetFloat("RU");
                        if (footPhase > 0.5f)
                        {
                            if (!_onceStep)
                            {
                                _onceStep = true;
                                OnStep.Invoke(this.forwardSpeed > _walkSpeed);
                            }
                        }
                        else if (footPhase < 0.5f && _onceStep)
                        {
                            _onceStep = false;
                            OnStep.Invoke(this.forwardSpeed > _walkSpeed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Meant to be polled by a sequence. The first call with a heading gap above 5 degrees
        /// starts a turn and returns Pending. Later calls stay Pending while the TurnInPlace
        /// trigger, the current state or the next state is still set, then clear isTurning and
        /// return NextFrame. A gap of 5 degrees or less returns NextFrame at once.
        /// </summary>
        public SequenceOfAction.ActionStatus Rotate(float angle)
        {
            if (UnityEngine.Mathf.Abs(GetDeltaAngle(angle)) > minAngleRotation && !isTurning)
            {
                SetTurnDeltaAngle(angle);
                TurInPlace();
                isTurning = true;
                return SequenceOfAction.ActionStatus.Pending;
            }

            var state = _animator.GetNextAnimatorStateInfo(0);
            if (_animator.GetBool("TurnInPlace") || _animator.IsState(turnInPlaceHash) ||
                state.shortNameHash == turnInPlaceHash)
            {
                return SequenceOfAction.ActionStatus.Pending;
            }

            isTurning = false;
            DiagonalPosition();
            return SequenceOfAction.ActionStatus.NextFrame;
        }

        /// <summary>
        /// Starts from the first path point; the returned sequence sets IsMoving, waits while it
        /// stays true, then snaps to the end and fires OnMovementCompleteCallback.
        /// </summary>
        public SequenceOfAction Move(Vector3[] pathpoints, Vector3 nearEnemyTargetOrthoPos)
        {
            var s = new SequenceOfAction();
            // With a tileSize of 1 this gives about 1.414.
            tileDiagonal = UnityEngine.Mathf.Sqrt(TileMath.tileSize + TileMath.tileSize);
            lengthPath = PathSegment.CalcPathLength(pathpoints, 0);
            this.pathpoints = pathpoints;
            pathPercent = 0;
            SetLocalPosition(pathpoints[0]);
            endPosition = pathpoints[pathpoints.Length - 1];
            // A path that starts at its end yields a sequence that only snaps to the end and fires
            // the completion callback.
            if (pathpoints[0]==endPosition)
            {
                s.Add(new SequenceOfAction.QAction(OnMovementComplete));
                return s;
            }
            var trace = new StackTrace();
            Log.Debug($"trace {trace.ToString()}");
            if (pathpoints.Length > 1)
            {
                // The second-to-last point lets Update tell whether the end has been passed.
                prevEndPosition = pathpoints[pathpoints.Length - 2];
            }
            else
            {
                prevEndPosition = pathpoints[pathpoints.Length - 1];
            }
            targetOrthoPosition = TileMath.UnitToOrtho(endPosition);
            // Velocity is zeroed so the animator starts from rest.
            velocity = Vector2.zero;
            SetVelocity(velocity);

            AnalizePath();
            s.Add(new SequenceOfAction.QAction(() =>
                                               {
                                                   IsMoving = true;
                                                   return SequenceOfAction.ActionStatus.Next;
                                               }));
            s.Add(new SequenceOfAction.QAction(MovingStart));
            s.Add(new SequenceOfAction.QAction(MovingEnd));
            return s;
        }

        /// <summary>
        /// With first set, the previous and current ortho positions become equal; otherwise the old
        /// current becomes the previous.
        /// </summary>
        public void SetLocalPosition(Vector3 pos, bool first = false)
        {
            if (first)
            {
                prevOrthoPosition = TileMath.UnitToOrtho(pos);
            }
            else
            {
                prevOrthoPosition = orthoPosition;
            }

            orthoPosition = TileMath.UnitToOrtho(pos);

            transform.localPosition = pos;
        }

        public Vector3 GetLocalPosition()
        {
            return transform.localPosition;
        }

        /// <summary>
        /// Does the same bookkeeping as SetLocalPosition but takes tile coordinates and converts
        /// them with OrthoToUnit.
        /// </summary>
        public void SetPositionOrtho(Vector3 ortho, bool first = false)
        {
            if (first)
            {
                prevOrthoPosition = ortho;
            }
            else
            {
                prevOrthoPosition = orthoPosition;
            }

            orthoPosition = ortho;
            var newUnityPos = TileMath.OrthoToUnit(orthoPosition);
            transform.localPosition = newUnityPos;
        }

        #endregion

        #region Helpers
        public Vector3 GetDeltaMove()
        {
            return _animator.deltaPosition;
        }

        private float GetDeltaAngle(float angle)
        {
            return transform.rotation.GetDeltaAngle(angle);
        }

        public void SetSpeedNormalized(float a)
        {
            _animator.SetFloat("SpeedNormalized", a);
        }

        public void SetIsMove(bool value)
        {
            // anim.PlayIdle is called only when movement starts.
            if (value)
                anim.PlayIdle();
            _animator.SetBool("IsMove", value);
        }

        public void SetOneStep(bool value)
        {
            anim.PlayIdle();
            _animator.SetBool("OneStep", value);
        }

        public void TurInPlace()
        {
            anim.PlayIdle();
            _animator.SetTrigger("TurnInPlace");
        }

        /// <summary>
        /// Converts an absolute heading into a difference from the current rotation, whereas
        /// SetTurnAngle writes a difference already computed.
        /// </summary>
        public void SetTurnDeltaAngle(float angle)
        {
            _animator.SetFloat("TurnInPlaceAngle", GetDeltaAngle(angle));
        }

        public void SetTurnAngle(float angle)
        {
            _animator.SetFloat("TurnInPlaceAngle", angle);
        }

        public void SetStartMoveAngle(float angle)
        {
            _animator.SetFloat("StartMovementAngle", angle);
        }

        public void SetVelocity(Vector2 vel)
        {
            _animator.SetFloat("Vertical", vel.y);
            _animator.SetFloat("Horizontal", vel.x);
        }

        #endregion
        
        #region Actions

        /// <summary>
        /// Used when the path starts at its end, with the same effects as MovingEnd.
        /// </summary>
        private SequenceOfAction.ActionStatus OnMovementComplete()
        {
            SetLocalPosition(endPosition);
            IsMoving = false;
            if(OnMovementCompleteCallback!=null)
                OnMovementCompleteCallback();
            return SequenceOfAction.ActionStatus.Next;
        }

        private SequenceOfAction.ActionStatus MovingStart()
        {
            if(IsMoving)
                return SequenceOfAction.ActionStatus.Pending;
            return SequenceOfAction.ActionStatus.Next;
        }
        /// <summary>
        /// Snaps to endPosition, which removes leftover root-motion offset, then clears IsMoving
        /// and fires the completion callback.
        /// </summary>
        private SequenceOfAction.ActionStatus MovingEnd()
        {
            SetLocalPosition(endPosition);
            IsMoving = false;
            if (OnMovementCompleteCallback != null)
                OnMovementCompleteCallback();
            return SequenceOfAction.ActionStatus.Next;
        }

        #endregion
    }
}
