// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): holds its play state and time.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        public double time { get; set; }
        public double duration { get; set; }
        public void Play() => state = PlayState.Playing;
        public void Pause() => state = PlayState.Paused;
        public void Stop() { state = PlayState.Paused; time = 0; }
    }
}
