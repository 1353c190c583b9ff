// Stand-in for the Unity engine: UnityEngine.UI.HorizontalLayoutGroup (settings only).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
