// Stand-in for the DOTween library (DG.Tweening): eases, loop and rotate modes, callback delegates.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        OutQuart,
        InBack,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        /// <summary>Each euler axis takes the shortest way (at most 180 degrees).</summary>
        Fast,
        /// <summary>Euler angles are interpolated as given, so turns past 360 degrees are kept.</summary>
        FastBeyond360
    }
}
