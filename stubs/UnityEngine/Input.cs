// A plain stand-in for Unity's Input System package (not Unity's): action maps, actions with bindings,
// overrides and a 2D-vector composite, interactive rebinding, and controls that the host presses by path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public struct InputBinding
    {
        public string name, path, overridePath;
        public string effectivePath => overridePath ?? path;
    }

    public interface IInputActionCollection2 : IEnumerable<InputAction> { }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> list = new();
        public string name { get; }
        public IReadOnlyList<InputAction> actions => list;
        public InputActionMap(string name) => this.name = name;

        public void Enable() => list.ForEach(a => a.Enable());
        public void Disable() => list.ForEach(a => a.Disable());
    }

    public static class InputActionSetupExtensions
    {
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null, string processors = null)
        {
            var action = new InputAction(name, type, binding, processors) { actionMap = map };
            map.list.Add(action);
            return action;
        }
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction action;
            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }

        public struct CompositeSyntax
        {
            readonly InputAction action;
            internal CompositeSyntax(InputAction action) => this.action = action;

            public CompositeSyntax With(string name, string binding)
            {
                action.bindingList.Add(new InputBinding { name = name, path = binding });
                return this;
            }
        }

        static readonly List<InputAction> enabledActions = new();
        internal static readonly HashSet<string> pressed = new();
        internal static readonly List<string> justPressed = new();
        internal static Vector2 mouseDelta;

        readonly List<InputBinding> bindingList = new();
        readonly InputActionType type;
        readonly Vector2 scale = Vector2.one;
        Vector2 value;
        int performedFrame = -1, releasedFrame = -1;

        public string name { get; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => bindingList;
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed, canceled;

        // processors: only "ScaleVector2(x=..,y=..)".
        public InputAction(string name = null, InputActionType type = default, string binding = null, string processors = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
                bindingList.Add(new InputBinding { path = binding });
            // Processors are only searched for an x and y scale, and any other processor text is
            // ignored, unlike the Input System, which applies every processor it is given.
            if (Regex.Match(processors ?? "", @"x=([-\d.]+),y=([-\d.]+)") is { Success: true } m)
                scale = new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            bindingList.Add(new InputBinding { path = composite });
            return new CompositeSyntax(this);
        }

        internal void SetOverride(int bindingIndex, string path) => bindingList[bindingIndex] = bindingList[bindingIndex] with { overridePath = path };

        public void Enable()
        {
            if (enabled)
                return;
            enabled = true;
            enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled)
                return;
            enabled = false;
            enabledActions.Remove(this);
            if (value != Vector2.zero)
            {
                value = Vector2.zero;
                Fire(canceled);
            }
        }

        /// <summary>
        /// This stub only casts the stored Vector2, so ReadValue&lt;float&gt; throws an
        /// InvalidCastException, unlike the Input System, which reads a float from a button.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)value;
        public bool triggered => WasPerformedThisFrame();
        public bool IsPressed() => value != Vector2.zero;
        public bool WasPerformedThisFrame() => performedFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => releasedFrame == Time.frameCount;

        float Part(string part) => bindingList.Any(b => b.name == part && pressed.Contains(b.effectivePath)) ? 1 : 0;

        // A 2D-vector composite gives right-left and up-down, normalized; else the first actuated binding.
        Vector2 Read()
        {
            var v = bindingList.Any(b => b.name != null)
                ? new Vector2(Part("Right") - Part("Left"), Part("Up") - Part("Down")).normalized
                : bindingList.Select(b => b.effectivePath == "<Mouse>/delta" ? mouseDelta : pressed.Contains(b.effectivePath) ? Vector2.right : Vector2.zero)
                    .FirstOrDefault(c => c != Vector2.zero);
            return Vector2.Scale(v, scale);
        }

        // Performed when actuated (and, for a value, on each change), canceled when back to rest;
        // a pass-through is performed on each non-zero value.
        void Update()
        {
            var v = Read();
            if (type == InputActionType.PassThrough)
            {
                value = v;
                if (v != Vector2.zero)
                    Fire(performed);
                return;
            }
            if (v == value)
                return;
            bool wasActuated = value != Vector2.zero;
            value = v;
            if (v == Vector2.zero)
            {
                releasedFrame = Time.frameCount;
                Fire(canceled);
            }
            else if (!wasActuated || type == InputActionType.Value)
            {
                performedFrame = Time.frameCount;
                Fire(performed);
            }
        }

        void Fire(Action<CallbackContext> callbacks)
        {
            try { callbacks?.Invoke(new CallbackContext { action = this }); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void UpdateAll()
        {
            foreach (var a in enabledActions.ToList())
                if (a.enabled)
                    a.Update();
            try { InputActionRebindingExtensions.pending?.Update(); }
            catch (Exception e) { Debug.LogException(e); }
            justPressed.Clear();
            mouseDelta = Vector2.zero;
        }
    }

    public static class InputActionRebindingExtensions
    {
        internal static RebindingOperation pending;
        record Override(string action, int index, string path);

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action) => new(action);
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path) => action.SetOverride(bindingIndex, path);

        static string Key(InputAction action) => action.actionMap.name + "/" + action.name;

        /// <summary>
        /// Overrides are saved here as a bare array of action key, binding index and path, not in
        /// the Input System's layout, which identifies bindings by id. JSON written by one cannot
        /// be loaded by the other.
        /// </summary>
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
            => JsonSerializer.Serialize(actions.SelectMany(a => a.bindings.Select((b, i) => new Override(Key(a), i, b.overridePath))).Where(o => o.path != null));

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (var a in actions)
                for (int i = 0; i < a.bindings.Count; i++)
                    a.SetOverride(i, null);
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json)
        {
            foreach (var o in JsonSerializer.Deserialize<Override[]>(json))
                actions.First(a => Key(a) == o.action).ApplyBindingOverride(o.index, o.path);
        }

        // Takes the next pressed control that is not excluded, or cancels on the canceling one.
        public sealed class RebindingOperation : IDisposable
        {
            readonly InputAction action;
            string excluding, canceling;
            int targetBinding;
            Action<RebindingOperation> onComplete, onCancel;

            internal RebindingOperation(InputAction action) => this.action = action;

            public RebindingOperation WithControlsExcluding(string path) { excluding = path; return this; }
            public RebindingOperation WithCancelingThrough(string binding) { canceling = binding; return this; }
            /// <summary>
            /// The seconds are ignored, so a match completes on the frame it is pressed. The Input
            /// System instead waits that long to see whether a better match arrives.
            /// </summary>
            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { onCancel = callback; return this; }
            public RebindingOperation WithTargetBinding(int bindingIndex) { targetBinding = bindingIndex; return this; }
            public RebindingOperation Start() { pending = this; return this; }
            public void Dispose() { if (pending == this) pending = null; }

            internal void Update()
            {
                var control = InputAction.justPressed.FirstOrDefault(c => c == canceling || excluding == null || !c.Contains(excluding));
                if (control == null)
                    return;
                pending = null;
                if (control == canceling)
                    onCancel?.Invoke(this);
                else
                {
                    action.ApplyBindingOverride(targetBinding, control);
                    onComplete?.Invoke(this);
                }
            }
        }
    }

    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions { None = 0, OmitDevice = 2, UseShortNames = 4 }

        // "<Keyboard>/leftCtrl" -> "Left Ctrl [Keyboard]", or "Left Ctrl" with OmitDevice.
        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None)
        {
            var m = Regex.Match(path, "<(.+)>/(.+)");
            var control = Regex.Replace(m.Groups[2].Value, "(?<=[a-z])(?=[A-Z])", " ");
            control = char.ToUpper(control[0]) + control[1..];
            return options.HasFlag(HumanReadableStringOptions.OmitDevice) ? control : $"{control} [{m.Groups[1].Value}]";
        }
    }
}
