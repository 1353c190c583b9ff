// Stand-in for DOTween (DG.Tweening.Tweener): a tween of one value from its start to an end value.
namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener(float duration)
            : base(duration, Ease.OutQuad)
        {
        }
    }
}
