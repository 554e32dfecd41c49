using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
///     The base class for all input managers.
/// </summary>
public abstract class RootInputManager : MonoBehaviour
{
    /// <summary>
    /// Returns a with every leaf binding that shares a type and name with b removed, or Unbound
    /// when nothing is left.
    /// </summary>
    protected static BinaryBinding Subtract(BinaryBinding a, BinaryBinding b) {
        if (!a.Intersects(b)) {
            return a;
        }

        var multiBinding = a as MultiBinaryBinding;
        if (multiBinding == null) {
            // A single binding that intersects b is wholly removed.
            return new Unbound();
        }

        var bindings = multiBinding.Bindings.Where(x => !x.Intersects(b));
        // Count enumerates the lazy filter once and ToArray enumerates it again, so the Where runs
        // twice.
        if (bindings.Count() == 0) {
            return new Unbound();
        }

        return new MultiBinaryBinding(bindings.ToArray());
    }

    /// <summary>
    ///     A class for storing state.
    /// </summary>
    /// <typeparam name="T">The type of the state stored in this <see cref="Entry{T}" />.</typeparam>
    protected struct Entry<T>
    {
        private readonly T state;
        private readonly uint time;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Entry{T}" /> struct.
        /// </summary>
        /// <param name="state">The state stored in this <see cref="Entry{T}" />.</param>
        /// <param name="time">The time this <see cref="Entry{T}" /> was created</param>
        public Entry(T state, uint time) {
            this.state = state;
            this.time = time;
        }

        /// <summary>
        ///     Gets the state stored in this <see cref="Entry{T}" />.
        /// </summary>
        public T State {
            get { return state; }
        }

        /// <summary>
        ///     Gets the time this <see cref="Entry{T}" /> was created.
        /// </summary>
        public uint Time {
            get { return time; }
        }
    }

    /// <summary>
    ///     The abstract base class for all types binding states.
    /// </summary>
    [Serializable]
    protected abstract class BinaryBinding
    {
        /// <summary>
        /// Refresh must be called once per frame after reading Pressed and Released; otherwise both
        /// compare against a stale previous state.
        /// </summary>
        private bool isHeld;

        /// <summary>
        ///     Gets a value indicating whether or not this <see cref="BinaryBinding" />.
        /// </summary>
        protected abstract bool State { get; }

        public abstract string Name { get; }

        /// <summary>
        ///     Gets a value indicating whether or not This <see cref="BinaryBinding" /> is pressed.
        /// </summary>
        public bool Pressed {
            // True only on the first frame the state turns on, relative to the last Refresh.
            get { return State && !isHeld; }
        }

        /// <summary>
        ///     Gets a value indicating whether or not this <see cref="BinaryBinding" /> was released.
        /// </summary>
        public bool Released {
            get { return !State && isHeld; }
        }

        public bool Held {
            get { return State; }
        }

        public void Refresh() {
            isHeld = State;
        }

        /// <summary>
        /// Leaf bindings yield themselves; composites override this to flatten their children.
        /// </summary>
        public virtual IEnumerable<BinaryBinding> Bindings {
            get { yield return this; }
        }

        public bool Intersects(BinaryBinding other) {
            // Two bindings intersect when any leaf pair has the same runtime type and Name, so
            // KeyboardKey A and GamepadKey A never match.
            return Bindings.Any(x => other.Bindings.Any(y => x.GetType() == y.GetType() && x.Name == y.Name));
        }
    }

    /// <summary>
    ///     A binding for no inputs.
    /// </summary>
    [Serializable]
    protected class Unbound : BinaryBinding
    {
        protected override bool State {
            get { return false; }
        }

        public override string Name {
            // Unbound and ForcibleKey both have an empty name, so any two of the same type count
            // as intersecting.
            get { return String.Empty; }
        }
    }

    /// <summary>
    ///     A binding whose state is set directly.
    /// </summary>
    [Serializable]
    protected class ForcibleKey : BinaryBinding
    {
        private bool state;

        public bool SetState {
            set { state = value; }
        }

        protected override bool State {
            get { return state; }
        }

        public override string Name {
            get { return String.Empty; }
        }
    }

    [Serializable]
    protected class KeyboardKey : BinaryBinding
    {
        private readonly KeyCode key;

        public KeyboardKey(KeyCode key) {
            this.key = key;
        }

        public override string Name {
            get { return key.ToString(); }
        }

        protected override bool State {
            get { return Input.GetKey(key); }
        }
    }

    /// <summary>
    ///     A decorator for inverting a <see cref="BinaryBinding" />.
    /// </summary>
    [Serializable]
    protected class InvertedBinding : BinaryBinding
    {
        private readonly BinaryBinding binding;

        /// <summary>
        ///     Initializes a new instance of the <see cref="InvertedBinding" /> class.
        /// </summary>
        /// <param name="bind">The <see cref="Bindings" /> to be inverted.</param>
        public InvertedBinding(BinaryBinding bind) {
            binding = bind;
        }

        public override string Name {
            get { return string.Format("{0} (inverted)", binding.Name); }
        }

        protected override bool State {
            // Reads the inner binding's Held, so the inverted binding's own Pressed and Released
            // follow its own Refresh.
            get { return !binding.Held; }
        }
    }

    /// <summary>
    ///     A decorator to for toggling a binary state.
    /// </summary>
    [Serializable]
    protected class ToggleBinding : BinaryBinding
    {
        private readonly BinaryBinding binding;
        /// <summary>
        /// A press moves 0 to 2 (on), release moves 2 to 1 (still on), the next press moves 1 to -1
        /// (off), release moves -1 to 0. One full press and release turns it on, the next turns it
        /// off.
        /// </summary>
        private int toggleState = 0; // 0 is false, 1 is released, 2 is pressed, -1 is held.

        /// <summary>
        ///     Initializes a new instance of the <see cref="ToggleBinding" /> class.
        /// </summary>
        /// <param name="bind">The <see cref="BinaryBinding" /> to be toggled.</param>
        public ToggleBinding(BinaryBinding bind) {
            binding = bind;
        }

        public override string Name {
            get { return string.Format("{0} (toggle)", binding.Name); }
        }

        protected override bool State {
            // This getter mutates toggleState, so it must be read regularly; Pressed, Released,
            // Held and Refresh each read it.
            get {
                if (binding.Held) {
                    if (toggleState == 0) {
                        toggleState = 2;
                    }

                    if (toggleState == 1) {
                        toggleState = -1;
                    }
                }
                else {
                    if (toggleState == 2) {
                        toggleState = 1;
                    }

                    if (toggleState == -1) {
                        toggleState = 0;
                    }
                }

                return toggleState > 0;
            }
        }
    }

    /// <summary>
    ///     A composite class for combining the bindings of its constituent parts.
    /// </summary>
    [Serializable]
    protected class MultiBinaryBinding : BinaryBinding
    {
        private readonly BinaryBinding[] bindings;

        public MultiBinaryBinding(params BinaryBinding[] bindings) {
            this.bindings = bindings;
        }

        public override string Name {
            get { return bindings.Select(x => x.Name).AggregateString(", "); }
        }

        protected override bool State {
            get {
                // The composite is held when any constituent is held; an empty array is never
                // held.
                bool isOn = false;
                for (int i = 0; i < bindings.Length; ++i) {
                    isOn = isOn || bindings[i].Held;
                }

                return isOn;
            }
        }

        public override IEnumerable<BinaryBinding> Bindings {
            get { return bindings.SelectMany(x => x.Bindings); }
        }
    }

    /// <summary>
    ///     A class for covering gamepad buttons as keys.
    /// </summary>
    [Serializable]
    protected class GamepadKey : BinaryBinding
    {
        private readonly GPButtons key;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GamepadKey" /> class.
        /// </summary>
        /// <param name="key">
        ///     The <see cref="GPButtons" /> key of this <see cref="GamepadKey" />.
        /// </param>
        public GamepadKey(GPButtons key) {
            this.key = key;
        }

        public override string Name {
            get {
                // Keyboard falls through to the Xbox names so pad prompts still read sensibly when
                // the keyboard is the current peripheral.
                switch (MasterController.GetInput().CurrentPeripheral) {
                    case Peripheral.Keyboard:
                    case Peripheral.XBox:
                        switch (key) {
                            case GPButtons.LS: return "L Click";
                            case GPButtons.RS: return "R Click";
                            case GPButtons.A: return "A";
                            case GPButtons.B: return "B";
                            case GPButtons.X: return "X";
                            case GPButtons.Y: return "Y";
                            case GPButtons.LB: return "L Bumper";
                            case GPButtons.RB: return "R Bumper";
                            case GPButtons.LT: return "L Trigger";
                            case GPButtons.RT: return "R Trigger";
                            case GPButtons.Start: return "Start";
                            case GPButtons.Select: return "Select";
                        }

                        break;
                    case Peripheral.PS4:
                        switch (key) {
                            case GPButtons.LS: return "L Click";
                            case GPButtons.RS: return "R Click";
                            case GPButtons.A: return "X";
                            case GPButtons.B: return "Circle";
                            case GPButtons.X: return "Square";
                            case GPButtons.Y: return "Triangle";
                            case GPButtons.LB: return "L1";
                            case GPButtons.RB: return "R1";
                            case GPButtons.LT: return "L2";
                            case GPButtons.RT: return "R2";
                            case GPButtons.Start: return "Start";
                            case GPButtons.Select: return "Select";
                        }

                        break;
                }

                // Reached for buttons without a label or for other peripherals.
                return String.Empty;
            }
        }

        protected override bool State {
            get { return GamepadManager.GetBool(key); }
        }
    }

    /// <summary>
    ///     A class for converting the <see cref="GPAxis" /> values into gamepad buttons.
    /// </summary>
    [Serializable]
    protected class GPAxisKey : BinaryBinding
    {
        private readonly GPAxis key;
        /// <summary>
        /// Positive LSy and RSy read as Down while positive Dy reads as Up, matching the labels
        /// below.
        /// </summary>
        private readonly bool positive; // True is positive half-plane, false is negative half-plane.

        /// <summary>
        ///     Initializes a new instance of the <see cref="GPAxisKey" /> class.
        /// </summary>
        /// <param name="key">The <see cref="GPAxis" /> from which this <see cref="GPAxisKey" /> pulls state.</param>
        /// <param name="pos">
        ///     A <see cref="bool" /> determining whether this pulls from the positive or negative half-plane. True for positive,
        ///     false for negative.
        /// </param>
        public GPAxisKey(GPAxis key, bool pos) {
            this.key = key;
            positive = pos;
        }

        public override string Name {
            get {
                if (positive) {
                    switch (key) {
                        case GPAxis.LSx: return "L Right";
                        case GPAxis.LSy: return "L Down";
                        case GPAxis.RSx: return "R Right";
                        case GPAxis.RSy: return "R Down";
                        case GPAxis.Dx: return "D-Pad Right";
                        case GPAxis.Dy: return "D-Pad Up";
                        default: return String.Empty;
                    }
                }
                else {
                    switch (key) {
                        case GPAxis.LSx: return "L Left";
                        case GPAxis.LSy: return "L Up";
                        case GPAxis.RSx: return "R Left";
                        case GPAxis.RSy: return "R Up";
                        case GPAxis.Dx: return "D-Pad Left";
                        case GPAxis.Dy: return "D-Pad Down";
                        default: return String.Empty;
                    }
                }
            }
        }

        protected override bool State {
            get { return GamepadManager.GetBool(key, positive); }
        }
    }
}
