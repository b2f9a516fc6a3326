// Stand-in for Rewired.Player (Rewired): answers button and axis state per action name; SetButton/SetAxis and maps.AddMap are the stand-in's own input side.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum Pole { Positive, Negative }
    public enum AxisRange { Full, Positive, Negative }

    public sealed class Player
    {
        private sealed class ButtonState { public bool Down; public int DownFrame = -1, UpFrame = -1; }

        private readonly Dictionary<string, ButtonState> _buttons = new Dictionary<string, ButtonState>();
        private readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public int id { get; }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        internal Player(int id) => this.id = id;

        public bool GetButton(string actionName) => Button(actionName).Down;
        public bool GetButtonDown(string actionName) { ButtonState b = Button(actionName); return b.Down && b.DownFrame == Time.frameCount; }
        public bool GetButtonUp(string actionName) { ButtonState b = Button(actionName); return !b.Down && b.UpFrame == Time.frameCount; }
        public float GetAxis(string actionName) => _axes.TryGetValue(actionName, out float v) ? v : 0f;
        /// <summary>
        /// Gives exactly what GetAxis gives; Rewired's raw value skips the dead zone, sensitivity
        /// and smoothing that GetAxis applies.
        /// </summary>
        public float GetAxisRaw(string actionName) => GetAxis(actionName);

        // Stand-in only: a change made between frames shows from the next frame on, as the device is read at a frame's start.
        public void SetButton(string actionName, bool down)
        {
            ButtonState b = Button(actionName);
            if (b.Down == down) return;
            b.Down = down;
            if (down) b.DownFrame = Time.frameCount + 1; else b.UpFrame = Time.frameCount + 1;
        }

        public void SetAxis(string actionName, float value) => _axes[actionName] = Mathf.Clamp(value, -1f, 1f);

        private ButtonState Button(string actionName)
        {
            if (!_buttons.TryGetValue(actionName, out ButtonState b)) _buttons[actionName] = b = new ButtonState();
            return b;
        }

        public sealed class ControllerHelper
        {
            public MapHelper maps { get; } = new MapHelper();

            public sealed class MapHelper
            {
                private readonly List<ControllerMap> _maps = new List<ControllerMap>();

                public IEnumerable<ControllerMap> GetAllMaps() => _maps.ToArray();

                // Stand-in only: the bindings the input configuration would load.
                public void AddMap(ControllerMap map) => _maps.Add(map);
            }
        }
    }

    public sealed class ControllerMap
    {
        private readonly List<ActionElementMap> _elements;

        public ControllerMap(ControllerType controllerType, params ActionElementMap[] elementMaps)
        {
            this.controllerType = controllerType;
            _elements = new List<ActionElementMap>(elementMaps);
        }

        public ControllerType controllerType { get; }
        public bool enabled { get; set; } = true;

        public ActionElementMap[] GetElementMapsWithAction(int actionId) => _elements.FindAll(e => e.actionId == actionId).ToArray();
    }

    public sealed class ActionElementMap
    {
        public ActionElementMap(int actionId, KeyCode keyCode, Pole axisContribution = Pole.Positive)
        {
            this.actionId = actionId;
            this.keyCode = keyCode;
            this.axisContribution = axisContribution;
        }

        public int actionId { get; }
        public KeyCode keyCode { get; }
        public Pole axisContribution { get; }
    }
}
