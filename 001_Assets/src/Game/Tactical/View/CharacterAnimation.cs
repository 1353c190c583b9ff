/*
 * Turns gameplay requests into Animator parameter writes and spine-bone overrides for one
 * character. Each parameter write is guarded by HasParameter, so a controller that lacks a
 * parameter is skipped silently. Path movement is converted to unit-space points and handed to
 * ICharacterMovement. Torso aiming works as a polled state machine: RotateTorso, AimTo or
 * RotateTorsoToIdle captures start and target rotations and returns Pending, LateUpdate slerps the
 * spine over the animated pose, and a later call returns NextFrame and resets. The three share one
 * set of fields, so only one torso rotation can run at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Core;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using Assets.Plugins.Logs;

namespace Game.Tactical.View
{

    /// <summary>
    /// Awake also expects an Animator, an ICharacter and an ICharacterMovement on the same object.
    /// </summary>
    [RequireComponent(typeof(CharacterIdleBehavior))]
    [RequireComponent(typeof(CharacterMovement))]
    public class CharacterAnimation : MonoBehaviour
    {
        public CharacterIdleBehavior idlePoses { get; protected set; }

        public delegate void OnChangeIdleEvent(IdleType idle);

        public event OnChangeIdleEvent OnChangeIdle;

        public const string FrozenIdleNode = "Base Layer.Idles.IdleAnimation.Frozen.frozen";

        public const int IdleLayer = 0;
        static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(CharacterAnimation));

        Animator _animator;

        ICharacter owner;
        int idleTypeHash;

        /// <summary>
        /// The hit layer's "Empty" state hash; any other state on layer 1 counts as a playing hit.
        /// </summary>
        private int hitLayer = 1;

        private int hitEmpty = Animator.StringToHash("Hit.Hit And Miss.Empty");


        public ICharacterMovement movement;

        public Animator animator
        {
            get { return _animator; }
        }

        /// <summary>
        /// idleTypeHash is cached once so PlayIdle does not hash the string on every call.
        /// </summary>
        protected void Awake()
        {
            owner = GetComponent<ICharacter>();
            _animator = GetComponent<Animator>();
            _animator.stabilizeFeet = true;
            movement = GetComponent<ICharacterMovement>();
            idlePoses = GetComponent<CharacterIdleBehavior>();
            idleTypeHash = Animator.StringToHash("IdleType");
        }

        public bool IsHitAnimationPlay
        {
            get
            {
                // Reports false when the controller has no such Empty state on the hit layer.
                if (_animator.HasState(hitLayer, hitEmpty))
                {
                    if (_animator.GetCurrentAnimatorStateInfo(hitLayer).fullPathHash == hitEmpty) return false;
                    return true;
                }
                return false;
            }
        }

        #region Animation

        public void PlayDieAnimation()
        {
            // The integer Range excludes its maximum, so type is 0 or 1, written as the float
            // DieType.
            var type = UnityEngine.Random.Range(0, 2);
            if (AnimatorExtend.HasParameter(_animator, "DieType", AnimatorControllerParameterType.Float))
                _animator.SetFloat("DieType", type);
            if (AnimatorExtend.HasParameter(_animator, "IsDead", AnimatorControllerParameterType.Bool))
                _animator.SetBool("IsDead", true);
        }

        /// <summary>
        /// Idle is reset to None so the idle pose does not compete with the aim pose.
        /// </summary>
        public void PrepareAttack()
        {
            if (AnimatorExtend.HasParameter(_animator, "IsAim", AnimatorControllerParameterType.Bool))
                _animator.SetBool("IsAim", true);

            PlayIdle(IdleType.None);
        }

        /// <summary>
        /// Only clears IsAim; no idle is restored here.
        /// </summary>
        public void EndAttack()
        {
            if (AnimatorExtend.HasParameter(_animator, "IsAim", AnimatorControllerParameterType.Bool))
                _animator.SetBool("IsAim", false);
        }

        public void PlayHitAnimation(float angle)
        {
            if (AnimatorExtend.HasParameter(_animator, "HitAngle", AnimatorControllerParameterType.Float))
                _animator.SetFloat("HitAngle", angle);
            if (AnimatorExtend.HasParameter(_animator, "Hit", AnimatorControllerParameterType.Trigger))
                _animator.SetTrigger("Hit");
        }

        /// <summary>
        /// The flinch bool stays set until StopFlinchAnimation.
        /// </summary>
        public void PlayFlinchAnimation(float angle)
        {
            if (AnimatorExtend.HasParameter(_animator, "HitAngle", AnimatorControllerParameterType.Float))
                _animator.SetFloat("HitAngle", angle);
            if (AnimatorExtend.HasParameter(_animator, "IsFlinch", AnimatorControllerParameterType.Bool))
                _animator.SetBool("IsFlinch", true);
        }

        public void StopFlinchAnimation()
        {
            if (AnimatorExtend.HasParameter(_animator, "IsFlinch", AnimatorControllerParameterType.Bool))
                _animator.SetBool("IsFlinch", false);
        }

        /// <summary>
        /// The enums are written as ints. Character calls this before triggering Hit or Flinch.
        /// </summary>
        public void SetDamageTypeAnimation(DamageType type, AttackType attackType)
        {
            if (AnimatorExtend.HasParameter(_animator, "DamageType", AnimatorControllerParameterType.Int))
                _animator.SetInteger("DamageType", (int)type);
            if (AnimatorExtend.HasParameter(_animator, "AttackType", AnimatorControllerParameterType.Int))
                _animator.SetInteger("AttackType", (int)attackType);
        }

        /// <summary>
        /// SwapWeapon, reload and shot each also reset the idle to None.
        /// </summary>
        public void PlaySwapWeapon()
        {
            if (AnimatorExtend.HasParameter(_animator, "SwapWeapon", AnimatorControllerParameterType.Trigger))
                _animator.SetTrigger("SwapWeapon");
            PlayIdle(IdleType.None);
        }

        public void PlayAnimationReload()
        {
            if (AnimatorExtend.HasParameter(_animator, "Reload", AnimatorControllerParameterType.Trigger))
                _animator.SetTrigger("Reload");
            PlayIdle(IdleType.None);
        }

        public void PlayShotAnimation(AttackType attackType)
        {
            if (AnimatorExtend.HasParameter(_animator, "Shot", AnimatorControllerParameterType.Trigger))
                _animator.SetTrigger("Shot");
            if (AnimatorExtend.HasParameter(_animator, "AttackType", AnimatorControllerParameterType.Int))
                _animator.SetInteger("AttackType", (int)attackType);
            PlayIdle(IdleType.None);
        }

        public void PlayIdle(IdleType type = IdleType.None)
        {
            // OnChangeIdle is raised only when the parameter exists and was written.
            if (AnimatorExtend.HasParameter(_animator, idleTypeHash, AnimatorControllerParameterType.Int))
            {
                _animator.SetInteger(idleTypeHash, (int)type);
                if (OnChangeIdle != null) OnChangeIdle(type);
            }
        }

        public void PlayIdle(DamageType damageType)
        {
            // Damage types without an idle mapping fall back to IdleType.None.
            PlayIdle(DamageTypeToIdle(damageType));
        }

        public IdleType GetIdle()
        {
            // Reads by name, without the HasParameter guard the setters use.
            return (IdleType)_animator.GetInteger("IdleType");
        }

        #endregion

        #region Controller

        public void SetController(RuntimeAnimatorController controller, string startNode = null, int layer = 0)
        {
            // The animator stays disabled while the controller is swapped. It is re-enabled one
            // WaitFrame later, with an optional 0.1 s crossfade to startNode on the given layer.
            // An error is logged when the new controller has no MovementBehaviour.
            _animator.enabled = false;
            _animator.runtimeAnimatorController = controller;

            this.WaitWhile(() => _animator.isInitialized, () =>
            {
                this.WaitFrame(() =>
                {
                    _animator.enabled = true;
                    if (!string.IsNullOrEmpty(startNode))
                        _animator.CrossFade(startNode, 0.1f, layer);
                }, 1);

                var movBh = _animator.GetBehaviour<MovementBehaviour>();

                if (movBh == null)
                {
                    Log.Error(gameObject.name + " MovementBehaviour missing. " + controller);
                }
            });
        }

        #endregion

        #region Movement
        public SequenceOfAction MoveByPath(List<Point> path, Vector3 nearEnemyTargetOrthoPos)
        {

            // A null path yields an empty sequence. An empty list means the unit already stands on
            // its target, so its own tile is moved to as a one-point path, which completes at once.
            if (path == null)
            {
                return new SequenceOfAction();
            }

            if (path.Count == 0)
            {
                return movement.Move(new[] { TileMath.OrthoToUnit(movement.orthoPosition) }, nearEnemyTargetOrthoPos);
            }

            // Each tile point becomes a Vector3 and then unit coordinates, keeping the path order.
            var unitPath = new Vector3[path.Count];
            for (int i = 0; i < path.Count; i++)
            {
                unitPath[i] = TileMath.OrthoToUnit(new Vector3().From(path[i]));
            }
            
            Log.Debug("MoveByPath start = " + path[0] + " end = " + path[path.Count-1]);

            return movement.Move(unitPath, nearEnemyTargetOrthoPos);
        }

        #endregion

        #region Rotation

        /// <summary>
        /// While true, LateUpdate overwrites the spine rotation every frame.
        /// </summary>
        public bool IsCaptureTorsoBone { get; set; }


        public SequenceOfAction.ActionStatus RotateTorso(float yaw, float pitch = 0)
        {

            // First call: captures the current spine rotation, and the target is a pitch/yaw
            // rotation applied on top of it. Later calls return Pending until LateUpdate marks
            // completion, then NextFrame, and clear _firstTorsoRotate for the next rotation.
            if (!_firstTorsoRotate)
            {
                torsoRotationComplete = false;
                _firstTorsoRotate = true;
                IsCaptureTorsoBone = true;
                backTorsoRotate = false;
                t = 0.0f;

                startRotation = owner.holders.Spine.rotation;
                targetRotation = Quaternion.Euler(pitch, yaw, 0.0f) * startRotation;

            }
            if (!IsCaptureTorsoBone || torsoRotationComplete)
            {
                _firstTorsoRotate = false;
                return SequenceOfAction.ActionStatus.NextFrame;
            }

            return SequenceOfAction.ActionStatus.Pending;
        }

        public Quaternion GetTargetRotation(Vector3 targetUnitPos, Transform weaponAim, bool yawOnly=false){
            // Iteratively rotates the spine until the weapon aim's forward points at the target,
            // for at most 30 passes or until the residual is at most minError. It then restores
            // the spine and returns the solved rotation without any visible change.
            Quaternion spineStartRot = owner.holders.Spine.rotation;
            float SqrResidual = float.PositiveInfinity;
            float minError = 0.01f; //degrees
            int loopLimiter = 30;
            // targetUnitPos is local to the tactical view and is converted to world space.
            Vector3 targetPos = TacticalViewInstance.Instance.transform.TransformPoint(targetUnitPos);

            while (SqrResidual > minError && loopLimiter > 0)
            
            {
                Vector3 weaponAimPos = weaponAim.position;
                Vector3 lookAtPos;
                // The aim ray is traced backwards onto the plane through the spine facing its
                // forward. If they are parallel, the aim position itself is used.
                if(!LinePlaneIntersection(out lookAtPos, weaponAimPos, -weaponAim.forward, owner.holders.Spine.forward, owner.holders.Spine.position)){
                    lookAtPos = weaponAimPos;
                }

                Vector3 dirToTarget = (targetPos - lookAtPos);
                Vector3 normDirToTarget = dirToTarget.normalized;
                    
                // find delta rotation: turn aim towards target
                Quaternion deltaRotation = Quaternion.FromToRotation(weaponAim.forward, normDirToTarget);
                // The residual is the squared magnitude of the delta's Euler angles.
                SqrResidual = deltaRotation.eulerAngles.sqrMagnitude;
                loopLimiter--;

                owner.holders.Spine.rotation = deltaRotation * owner.holders.Spine.rotation;        
            }

            
            // yawOnly keeps the starting x and z Euler angles, so only the yaw survives.
            if (yawOnly){
                var euler = owner.holders.Spine.eulerAngles;
                euler.x = spineStartRot.eulerAngles.x;
                euler.z = spineStartRot.eulerAngles.z;
                owner.holders.Spine.eulerAngles = euler;
            }

            var finalRotation = owner.holders.Spine.rotation;
            owner.holders.Spine.rotation = spineStartRot;

            return finalRotation;
        }

        /// <summary>
        /// length = dot(planePoint − linePoint, n) / dot(lineVec, n). With line (0,0,0) along
        /// (0,0,1) and a plane through (0,0,5) with normal (0,0,1), length is 5 and the
        /// intersection is (0,0,5). An exactly zero denominator reports parallel.
        /// </summary>
        static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint){

            float length; 
            float dotNumerator; 
            float dotDenominator; 
            
            //calculate the distance between the linePoint and the line-plane intersection point
            dotNumerator = Vector3.Dot((planePoint - linePoint), planeNormal);
            dotDenominator = Vector3.Dot(lineVec, planeNormal);
            
            //line and plane are not parallel
            if(dotDenominator != 0.0f){
                length =  dotNumerator / dotDenominator;
                
                //create a vector from the linePoint to the intersection point
                intersection = linePoint + lineVec.normalized*length;
                return true;
            }
            
            //output not valid
            else{
                intersection = Vector3.zero;
                return false;
            }
        }



        public AnimatorLayerState[] GetCurrentStateAndPlay(string animationNode, int layer){
            // Saves every layer's state, jumps the node to normalized time 1 (its end) and forces
            // one Update so the pose applies now. The saved state can be handed back to
            // SetAnimationState.
            AnimatorLayerState[] prevState = _animator.GetState();
            _animator.Play(animationNode,layer,1.0f);
            _animator.Update(Time.deltaTime);
            return prevState;
        }

        public void SetAnimationState(AnimatorLayerState[] state){
           _animator.SetLayerState(state);
        }

        /// <summary>
        /// Same flow as RotateTorso, but the target is an absolute rotation such as one from
        /// GetTargetRotation.
        /// </summary>
        public SequenceOfAction.ActionStatus AimTo(Quaternion rot)
        {

            if (!_firstTorsoRotate)
            {
                torsoRotationComplete = false;
                _firstTorsoRotate = true;
                IsCaptureTorsoBone = true;
                backTorsoRotate = false;
                t = 0.0f;

                startRotation = owner.holders.Spine.rotation;
                targetRotation = rot;
            }
            if (!IsCaptureTorsoBone || torsoRotationComplete)
            {
                _firstTorsoRotate = false;
                return SequenceOfAction.ActionStatus.NextFrame;
            }

            return SequenceOfAction.ActionStatus.Pending;
        }

        public SequenceOfAction.ActionStatus RotateTorsoToIdle()
        {

            if (!_firstTorsoRotate)
            {
                torsoRotationComplete = false;
                _firstTorsoRotate = true;
                IsCaptureTorsoBone = true;
                // backTorsoRotate makes LateUpdate retarget every frame to the spine's freshly
                // animated rotation, so the slerp blends from the held aim back to the animator's
                // pose.
                backTorsoRotate = true;
                t = 0;

                startRotation = owner.holders.Spine.rotation;
                targetRotation = Quaternion.identity;
                Log.Debug("Start RotateTorsoToIdle");
            }
            if (!IsCaptureTorsoBone || torsoRotationComplete)
            {
                _firstTorsoRotate = false;
                Log.Debug("End RotateTorsoToIdle");
                return SequenceOfAction.ActionStatus.NextFrame;
            }
            return SequenceOfAction.ActionStatus.Pending;
        }

        #endregion

        public IdleType DamageTypeToIdle(DamageType damageType)
        {
            IdleType idleType = IdleType.None;
            switch (damageType)
            {
                case DamageType.Smoke:
                    idleType = IdleType.Cough;
                    break;

                case DamageType.Frozen:
                    idleType = IdleType.Frozen;
                    break;

                case DamageType.Burn:
                    idleType = IdleType.Burn;
                    break;

                case DamageType.Trap:
                    idleType = IdleType.Trap;
                    break;
            }
            return idleType;
        }

        /// <summary>
        /// Maps angles beyond ±180 into range: 270 becomes -90 and -200 becomes 160.
        /// </summary>
        private float ConvertTo180Degree(float angle)
        {
            if (Mathf.Abs(angle) > 180)
            {
                angle -= 360*Mathf.Sign(angle);
            }
            return angle;
        }

        /// <summary>
        /// Shared state of the torso rotation; t is the slerp parameter.
        /// </summary>
        Quaternion startRotation;
        Quaternion targetRotation;
        bool torsoRotationComplete;
        bool _firstTorsoRotate;
        bool backTorsoRotate;
        float t;

        /// <summary>
        /// Runs after the Animator has posed the skeleton, so the spine write overrides it. t grows
        /// by 10 per second, so a blend takes about 0.1 s (6 frames at 60 fps). Slerp clamps t, so
        /// after completion the spine is held at the target while capture stays on.
        /// </summary>
        private void LateUpdate()
        {
            if (owner.holders.Spine != null && IsCaptureTorsoBone)
            {
                t += Time.deltaTime*10;
                if (backTorsoRotate)
                {
                    // Multiplying by identity leaves the current animated spine rotation
                    // unchanged.
                    targetRotation = Quaternion.identity * owner.holders.Spine.rotation;
                }
                owner.holders.Spine.rotation = Quaternion.Slerp(startRotation, targetRotation, t);
                if (t >= 1.0f)
                {
                    torsoRotationComplete = true;
                }
            }
        }
        




        #region Events
        void OnBaseIdleState()
        {
            // Reports the end of an idle animation for this owner to the idles manager.
            TacticalViewInstance.Instance.idlesManager.OnIdleAnimationComplete(owner);
        }

        #endregion
    }
}
