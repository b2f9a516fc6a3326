// Stand-in for DOTween's tween controls (DG.Tweening): extension methods, so a null tween is passed over.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.KillTween(complete);

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.isPlaying = false;
            return t;
        }
    }
}
