// Stand-in for the Unity engine: an animator controller asset. There is no state graph; it holds the
// parameters (with defaults) and the state machine behaviours an Animator using it answers with.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }
}
