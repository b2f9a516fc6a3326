// Stand-in for LMirman.RewiredGlyphs (Rewired Glyphs): finds an action's binding in player 0's maps; with no glyph art loaded a bound key gets the null glyph.
using System.Linq;
using Rewired;
using UnityEngine;

namespace LMirman.RewiredGlyphs
{
    public class Glyph
    {
        internal Glyph() { }

        public Sprite FullSprite { get; }
        public Sprite GetSprite(AxisRange axisRange) => FullSprite;
    }

    public static class InputGlyphs
    {
        public static Glyph NullGlyph { get; } = new Glyph();
        public static Glyph UnboundGlyph { get; } = new Glyph();

        public static Glyph GetCurrentGlyph(int actionId, out AxisRange axisRange)
        {
            Controller last = ReInput.controllers.GetLastActiveController();
            switch (last.type)
            {
                case ControllerType.Mouse: return GetMouseGlyph(actionId, Pole.Positive, out axisRange);
                case ControllerType.Joystick: return GetJoystickGlyph(actionId, last as Rewired.Joystick, Pole.Positive, out axisRange);
                default: return GetKeyboardGlyph(actionId, Pole.Positive, out axisRange);
            }
        }

        public static Glyph GetKeyboardGlyph(int actionId, Pole pole, out AxisRange axisRange) => Find(ControllerType.Keyboard, actionId, pole, out axisRange);
        public static Glyph GetMouseGlyph(int actionId, Pole pole, out AxisRange axisRange) => Find(ControllerType.Mouse, actionId, pole, out axisRange);
        public static Glyph GetJoystickGlyph(int actionId, Rewired.Joystick joystick, Pole pole, out AxisRange axisRange) =>
            joystick == null ? Unbound(out axisRange) : Find(ControllerType.Joystick, actionId, pole, out axisRange);

        private static Glyph Find(ControllerType type, int actionId, Pole pole, out AxisRange axisRange)
        {
            bool bound = ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps()
                .Where(map => map.enabled && map.controllerType == type)
                .Any(map => map.GetElementMapsWithAction(actionId).Any(e => e.axisContribution == pole));
            if (!bound) return Unbound(out axisRange);
            axisRange = pole == Pole.Negative ? AxisRange.Negative : AxisRange.Positive;
            // Rewired Glyphs would return the art for the bound element; with no glyphs loaded,
            // this stub gives NullGlyph for every bound action, and FullSprite is always null
            // because it is never set.
            return NullGlyph;
        }

        private static Glyph Unbound(out AxisRange axisRange)
        {
            axisRange = AxisRange.Full;
            return UnboundGlyph;
        }
    }
}
