// Stand-in for the Unity engine: UnityEngine.UI.ToggleGroup (referenced as a component only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
    }
}
