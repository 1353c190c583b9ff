// Stand-in for DOTween (DG.Tweening.Core): the getter and setter delegates of a generic tween.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
