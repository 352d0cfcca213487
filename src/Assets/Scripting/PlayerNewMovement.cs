/*
 * Builds the game's three input action sets (movement, player interactions and camera movement),
 * each a named action map filled with actions and default keyboard or mouse bindings in its
 * constructor, and exposes all their actions as one collection. Code that reads input holds an
 * instance and enables the sets it needs, since constructing them enables nothing. Binding
 * overrides are saved, cleared and loaded by walking this collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

// The class that Unity's Input System generates from the game's input actions asset, written out plainly.
public class PlayerNewMovement : IInputActionCollection2
{
    public readonly MovementActions Movement = new MovementActions();
    public readonly PlayerInteractionsActions PlayerInteractions = new PlayerInteractionsActions();
    public readonly CameraMovementActions CameraMovement = new CameraMovementActions();

    /// <summary>
    /// Yields every Movement action, then every PlayerInteractions action, then every
    /// CameraMovement action, in the order each set added them.
    /// </summary>
    public IEnumerator<InputAction> GetEnumerator() => Movement.actions.Concat(PlayerInteractions.actions).Concat(CameraMovement.actions).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    // Each set of actions wraps its action map, as the Input System's map is sealed.
    public abstract class Actions
    {
        readonly InputActionMap map;
        /// <summary>
        /// The name given here becomes the map's name, so actions are known as, for example,
        /// "Movement/Jump".
        /// </summary>
        protected Actions(string name) => map = new InputActionMap(name);
        /// <summary>
        /// A null binding leaves the action with no bindings, which is how Move starts before its
        /// composite is added.
        /// </summary>
        protected InputAction AddAction(string name, InputActionType type, string binding = null, string processors = null) => map.AddAction(name, type, binding, processors: processors);
        public IReadOnlyList<InputAction> actions => map.actions;
        public void Enable() => map.Enable();
        public void Disable() => map.Disable();
    }

    public class MovementActions : Actions
    {
        /// <summary>
        /// Each helper is bound to one of the same keys as a part of Move, so each of W, A, S and D
        /// also has a button action of its own beside the composite.
        /// </summary>
        public readonly InputAction Move, MoveBindingHelperW, MoveBindingHelperA, MoveBindingHelperS, MoveBindingHelperD, Jump, Crouch, ShootGrapling;

        public MovementActions() : base("Movement")
        {
            // Parts 1 up, 2 down, 3 left, 4 right; scaled to the top speed that PlayerMovement clamps.
            Move = AddAction("Move", InputActionType.Value, processors: "ScaleVector2(x=15,y=15)");
            // For example, W alone gives (0, 1), scaled to (0, 15); W and D together give the
            // normalized (0.707, 0.707), about (10.6, 10.6), so a diagonal is no faster than a
            // straight line.
            Move.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
            MoveBindingHelperW = AddAction("MoveBindingHelperW", InputActionType.Button, "<Keyboard>/w");
            MoveBindingHelperA = AddAction("MoveBindingHelperA", InputActionType.Button, "<Keyboard>/a");
            MoveBindingHelperS = AddAction("MoveBindingHelperS", InputActionType.Button, "<Keyboard>/s");
            MoveBindingHelperD = AddAction("MoveBindingHelperD", InputActionType.Button, "<Keyboard>/d");
            Jump = AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
            Crouch = AddAction("Crouch", InputActionType.Button, "<Keyboard>/leftCtrl");
            ShootGrapling = AddAction("ShootGrapling", InputActionType.Button, "<Mouse>/rightButton");
        }
    }

    public class PlayerInteractionsActions : Actions
    {
        public readonly InputAction RespawnLastCheck, Pause, DeleteSaves, ReloadScene, ShowHideMedalTimers;

        public PlayerInteractionsActions() : base("PlayerInteractions")
        {
            RespawnLastCheck = AddAction("RespawnLastCheck", InputActionType.Button, "<Keyboard>/r");
            Pause = AddAction("Pause", InputActionType.Button, "<Keyboard>/escape");
            DeleteSaves = AddAction("DeleteSaves", InputActionType.Button, "<Keyboard>/delete");
            ReloadScene = AddAction("ReloadScene", InputActionType.Button, "<Keyboard>/t");
            ShowHideMedalTimers = AddAction("ShowHideMedalTimers", InputActionType.Button, "<Keyboard>/m");
        }
    }

    public class CameraMovementActions : Actions
    {
        public readonly InputAction CameraControl;

        public CameraMovementActions() : base("CameraMovement")
        {
            // As a pass-through, it reports the mouse delta on every frame where that delta is
            // non-zero, rather than only when the value changes.
            CameraControl = AddAction("CameraControl", InputActionType.PassThrough, "<Mouse>/delta");
        }
    }
}
