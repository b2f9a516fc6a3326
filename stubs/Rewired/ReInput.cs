// Stand-in for Rewired's ReInput, Controller and UserDataStore (Rewired): the players, the keyboard as the last active controller, no joystick attached.
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick }

    public class Controller
    {
        public ControllerType type { get; }
        internal Controller(ControllerType type) => this.type = type;
    }

    public sealed class Joystick : Controller
    {
        internal Joystick() : base(ControllerType.Joystick) { }
    }

    public abstract class UserDataStore
    {
        public abstract void Save();
    }

    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!_players.TryGetValue(playerId, out Player player)) _players[playerId] = player = new Player(playerId);
                return player;
            }
        }

        public sealed class ControllerHelper
        {
            /// <summary>
            /// The last active controller is fixed to the keyboard, whereas Rewired reports
            /// whichever device was used last, so asking the generic form for a Joystick always
            /// gives null here.
            /// </summary>
            private readonly Controller _lastActive = new Controller(ControllerType.Keyboard);

            public Controller GetLastActiveController() => _lastActive;
            public T GetLastActiveController<T>() where T : Controller => _lastActive as T;
        }

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static UserDataStore userDataStore { get; set; }
    }
}
