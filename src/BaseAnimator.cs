using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
///     An animator class that represents an <see cref="UnityEngine.Animator" /> that works with
///     <see cref="AnimationData" />.
/// </summary>
/// <typeparam name="T">An <see cref="Enum" /> type of all possible animation states.</typeparam>
/// <typeparam name="TData">A type instance of the state data that stores the current state.</typeparam>
/// <typeparam name="TComparer">An <see cref="IEqualityComparer{T}" /> of type <typeparamref name="T" />.</typeparam>
[RequireComponent(typeof(SpriteRenderer))]
public abstract class BaseAnimator<T, TData, TComparer> : RootAnimator
    where TData : RootAnimator.IAnimState<TData> where TComparer : IEqualityComparer<T>
{
    /// <summary>
    /// Each entry is one per-frame step for an animation; animations with no entry advance through
    /// the state's DefaultFunc.
    /// </summary>
    public class Behaviors : Dictionary<T, Action>
    {
        /// <summary>
        /// default(TComparer) is null for class comparers, in which case the dictionary uses the
        /// default comparer.
        /// </summary>
        public Behaviors() : base(default(TComparer)) {}
    }

    /// <summary>
    ///     The current <see cref="IAnimState{T}" /> for this <see cref="BaseAnimator{T,TData,TComparer}" />.
    /// </summary>
    public TData state;

    /// <summary>
    ///     The current animation.
    /// </summary>
    protected T currentAnim;

    private Behaviors behaviors;
    public bool isAnimationPaused;
    protected abstract Behaviors BuildBehaviors();

    protected Dictionary<T, AnimationData> dict = new Dictionary<T, AnimationData>(default(TComparer));

    public sealed override Type Enumerator {
        get { return typeof(T); }
    }

    public T CurrentAnim {
        get { return currentAnim; }
    }

    public override AnimationData CurrentAnimData {
        get { return dict.ContainsKey(currentAnim) ? dict[currentAnim] : null; }
    }

    /// <summary>
    ///     Gets the current frame out of the total frames in this animation.
    /// </summary>
    public int CurrentFrame {
        // Clamping holds the last frame once the state runs past the end, and gives -1 when the
        // animation has no frames.
        get { return Calc.Clamp(state.Frame, 0, Frames - 1); }
    }

    public int Frames {
        get { return FramesIn(currentAnim); }
    }

    /// <summary>
    ///     Constructs the links for all animations.
    /// </summary>
    /// <exception cref="ArgumentException">T must be an enum.</exception>
    public override void BuildDictionary() {
        Type enumType = typeof(T);
        if (enumType.IsEnum) {
            dict.Clear();
            string[] names = Enum.GetNames(typeof(T));
            if (anims == null) {
                anims = new List<AnimationData>();
            }

            // Pads anims with nulls so every enum name has a slot. anims index i pairs with the
            // i-th enum name, so reordering the enum remaps the animations.
            int missing = names.Length - anims.Count;
            for (int i = 0; i < missing; ++i) {
                anims.Add(null);
            }

            for (int i = 0; i < names.Length; ++i) {
                dict.Add((T) Enum.Parse(enumType, names[i]), anims[i]);
            }
        }
        else if (enumType != typeof(string)) {
            throw new ArgumentException("Error: Lookup type must be an enum.");
        }
    }

    protected void Awake() {
        rend = GetComponentInChildren<SpriteRenderer>();
        Material instanceMaterial = rend.sharedMaterial;
        MaterialInstantiator.InstantiateMaterial(null, ref instanceMaterial);

        // The dictionary must exist before BuildBehaviors and before any subclass OnAwake code
        // that uses it.
        BuildDictionary();
        behaviors = BuildBehaviors();
        OnAwake();
    }

    protected void Start() {
        GameObject preloaded = new GameObject("Preloaded sprites of " + name);
        // Each animation's first frame is instantiated under an inactive object so its sprite is
        // loaded ahead of play.
        foreach (AnimationData anim in anims) {
            if (anim == null) {
                continue;
            }

            Utils.MakeSpriteGameObject(anim.frames[0], preloaded.transform, anim.name);
        }

        preloaded.SetActive(false);
        OnStart();
    }

    protected virtual void OnStart() {}

    /// <summary>
    ///     An event that is called when this <see cref="BaseAnimator{T,TData,TComparer}" /> wakes up.
    /// </summary>
    protected virtual void OnAwake() {}

    protected virtual void Update() {
        // Assumes currentAnim is a key in dict; any value outside the enum throws.
        if (currentAnim != null && dict[currentAnim] != null) {
            rend.sprite = dict[currentAnim].frames[CurrentFrame];
            rend.transform.localRotation = state.Rotation;
            // Rotates the sprite about Pivot: offset plus pivot minus the rotated pivot keeps the
            // pivot point fixed.
            rend.transform.localPosition = state.Offset + state.Pivot + (Vector2) (state.Rotation * -state.Pivot);
        }
        else {
            rend.sprite = null;
        }
    }

    /// <summary>
    ///     Sets the active animations of this <see cref="BaseAnimator{T,TData,TComparer}" />.
    /// </summary>
    /// <param name="newAnim">The new animation to play.</param>
    /// <param name="state">The state to play it in.</param>
    protected void Set(T newAnim, TData state) {
        currentAnim = newAnim;
        this.state = state;
    }

    protected void SetFlip(bool flipX) {
        rend.flipX = flipX;
    }

    protected void SetFlip(int flipX) {
        if (flipX != 0) {
            // Zero leaves the flip unchanged; positive faces unflipped and negative flipped.
            rend.flipX = flipX > 0 ? false : true;
        }
    }

    protected int FramesIn(T anim) {
        if (dict[anim] != null) {
            return dict[anim].frames.Count;
        }

        return 0;
    }

    /// <summary>
    ///     Advance the current state by one frame.
    /// </summary>
    public void FrameUpdate() {
        // FrameUpdate is called externally; Update only renders the current state.
        if (isAnimationPaused || currentAnim == null) {
            return;
        }

        if (behaviors.ContainsKey(currentAnim)) {
            behaviors[currentAnim]();
        }
        else {
            state = state.DefaultFunc();
        }
    }
}

public abstract class RootAnimator : MonoBehaviour
{
    /// <summary>
    ///     A reference to <see cref="Renderer" />, for caching.
    /// </summary>
    protected SpriteRenderer rend;

    public abstract Type Enumerator { get; }

    /// <summary>
    ///     Gets the current animation data that is active.
    /// </summary>
    public abstract AnimationData CurrentAnimData { get; }

    public List<AnimationData> anims = new List<AnimationData>();

    /// <summary>
    ///     Gets the <see cref="SpriteRenderer" /> this <see cref="BaseAnimator{T,TData,TComparer}" /> is attached to.
    /// </summary>
    public SpriteRenderer Renderer {
        get { return rend; }
    }

    public abstract void BuildDictionary();

    /// <summary>
    ///     A float/int state to be used in an animation.
    /// </summary>
    public struct FloatState : IAnimState<FloatState>
    {
        /// <summary>
        ///     The current frame of this <see cref="FloatState" />.
        /// </summary>
        public float frame;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FloatState" /> struct.
        /// </summary>
        /// <param name="frame">The current frame of this <see cref="FloatState" />.</param>
        public FloatState(float frame) {
            this.frame = frame;
        }

        public int Frame {
            // Truncates, so 2.9 shows frame 2; callers may add fractional steps for slower
            // playback.
            get { return (int) frame; }
        }

        public Quaternion Rotation {
            get { return Quaternion.identity; }
        }

        public Vector2 Pivot {
            get { return Vector2.zero; }
        }

        public Vector2 Offset {
            get { return Vector2.zero; }
        }

        /// <summary>
        ///     Advances the current frame by one.
        /// </summary>
        /// <returns>Itself.</returns>
        public FloatState DefaultFunc() {
            ++frame;
            return this;
        }
    }

    /// <summary>
    ///     An interface to inherit for states to be provided to
    ///     <see cref="BaseAnimator{T,TData,TComparer}.state" />.
    /// </summary>
    /// <typeparam name="T">The object's type itself.</typeparam>
    public interface IAnimState<out T>
    {
        /// <summary>
        ///     Gets the current frame of the <see cref="IAnimState{T}" />.
        /// </summary>
        int Frame { get; }

        /// <summary>
        ///     Gets the rotation of the <see cref="IAnimState{T}" />.
        /// </summary>
        Quaternion Rotation { get; }

        Vector2 Pivot { get; }

        Vector2 Offset { get; }

        /// <summary>
        ///     Gets a step of <see cref="IAnimState{T}" />.
        /// </summary>
        /// <returns>A copy of the current <see cref="IAnimState{T}" />.</returns>
        T DefaultFunc();
    }
}
