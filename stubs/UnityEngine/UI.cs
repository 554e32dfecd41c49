// Stand-in for the game engine's UI, event system and UnityEvents: only the types and members the game's scripts call,
// with the behaviour they rely on (listeners, selection, per-frame module processing, navigation, Button submit).
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine.Events {
  /// <summary>
  /// Imitates the engine's UnityEvents, event system, input modules, selectable controls and layout
  /// types for the game's scripts. An event runs its persistent calls by reflection, then a
  /// snapshot of the listeners added from code. ExecuteEvents hands event data to the handler
  /// components of a GameObject, and Selectable keeps a static list of enabled instances as
  /// navigation candidates.
  /// </summary>
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 a);
  public delegate void UnityAction<T0,T1,T2>(T0 a, T1 b, T2 c);

  public abstract class UnityEventBase {
    // A listener a scene file would have wired: a method of a target object by name, with an optional fixed argument
    // (typed fields, so that Instantiate copies them and remaps an Object argument).
    enum ArgumentKind { None, Bool, Int, Float, String, Object }
    [Serializable]
    class PersistentCall {
      public Object target;
      public string methodName;
      public ArgumentKind kind;
      public bool boolArgument;
      public int intArgument;
      public float floatArgument;
      public string stringArgument;
      public Object objectArgument;
      [NonSerialized] public MethodInfo method;

      public object Argument {
        get {
          switch (kind) {
            case ArgumentKind.Bool: return boolArgument;
            case ArgumentKind.Int: return intArgument;
            case ArgumentKind.Float: return floatArgument;
            case ArgumentKind.String: return stringArgument;
            default: return objectArgument;
          }
        }
      }
    }

    [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
    [NonSerialized] List<Delegate> m_RuntimeCalls;

    List<Delegate> RuntimeCalls => m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>());

    public int GetPersistentEventCount() => m_PersistentCalls.Count;
    public Object GetPersistentTarget(int i) => m_PersistentCalls[i].target;

    // Removes the listeners added from code; persistent ones stay, as in the engine.
    public void RemoveAllListeners() { RuntimeCalls.Clear(); }

    // Host API: stands for the listeners a scene or prefab file wires in the editor. The method is looked up by name
    // (public, instance, on the target's runtime type; property setters as "set_Name"). Without a fixed argument a
    // method taking the event's arguments is preferred, else a parameterless one.
    public void AddPersistentListener(Object target, string methodName) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName }); }
    public void AddPersistentListener(Object target, string methodName, bool argument) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, kind = ArgumentKind.Bool, boolArgument = argument }); }
    public void AddPersistentListener(Object target, string methodName, int argument) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, kind = ArgumentKind.Int, intArgument = argument }); }
    public void AddPersistentListener(Object target, string methodName, float argument) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, kind = ArgumentKind.Float, floatArgument = argument }); }
    public void AddPersistentListener(Object target, string methodName, string argument) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, kind = ArgumentKind.String, stringArgument = argument }); }
    public void AddPersistentListener(Object target, string methodName, Object argument) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, kind = ArgumentKind.Object, objectArgument = argument }); }

    private protected void AddRuntime(Delegate d) { RuntimeCalls.Add(d); }
    private protected void RemoveRuntime(Delegate d) { RuntimeCalls.RemoveAll(x => x.Equals(d)); }

    // Persistent calls first (a destroyed target is skipped), then a snapshot of the runtime listeners.
    private protected Delegate[] InvokePersistent(object[] args) {
      foreach (PersistentCall call in m_PersistentCalls.ToArray()) {
        if (call.target == null) continue;
        if (call.method == null) call.method = FindMethod(call, args);
        int count = call.method.GetParameters().Length;
        object[] callArgs = count == 0 ? null : call.kind != ArgumentKind.None ? new object[] { call.Argument } : args;
        call.method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
      }
      return RuntimeCalls.ToArray();
    }

    static MethodInfo FindMethod(PersistentCall call, object[] args) {
      MethodInfo parameterless = null;
      foreach (MethodInfo m in call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)) {
        if (m.Name != call.methodName) continue;
        ParameterInfo[] ps = m.GetParameters();
        if (call.kind != ArgumentKind.None) {
          if (ps.Length == 1 && Fits(ps[0].ParameterType, call.Argument)) return m;
          continue;
        }
        if (ps.Length == 0) parameterless = m;
        else if (ps.Length == args.Length) {
          bool fits = true;
          for (int i = 0; i < ps.Length; i++) fits &= Fits(ps[i].ParameterType, args[i]);
          if (fits) return m;
        }
      }
      if (parameterless != null) return parameterless;
      throw new MissingMethodException(call.target.GetType().Name, call.methodName);
    }

    static bool Fits(Type type, object value) => value == null ? !type.IsValueType : type.IsInstanceOfType(value);
  }

  [Serializable] public class UnityEvent : UnityEventBase {
    public void AddListener(UnityAction a) { AddRuntime(a); }
    public void Invoke() {
      foreach (Delegate d in InvokePersistent(new object[0])) ((UnityAction)d)();
    }
  }
  [Serializable] public abstract class UnityEvent<T0,T1,T2> : UnityEventBase {
    public void AddListener(UnityAction<T0,T1,T2> a) { AddRuntime(a); }
    public void RemoveListener(UnityAction<T0,T1,T2> a) { RemoveRuntime(a); }
    public void Invoke(T0 a, T1 b, T2 c) {
      foreach (Delegate d in InvokePersistent(new object[] { a, b, c })) ((UnityAction<T0,T1,T2>)d)(a, b, c);
    }
  }
  [Serializable] public abstract class UnityEvent<T0> : UnityEventBase {
    public void AddListener(UnityAction<T0> a) { AddRuntime(a); }
    public void RemoveListener(UnityAction<T0> a) { RemoveRuntime(a); }
    public void Invoke(T0 a) {
      foreach (Delegate d in InvokePersistent(new object[] { a })) ((UnityAction<T0>)d)(a);
    }
  }
}
namespace UnityEngine.EventSystems {
  public abstract class UIBehaviour : MonoBehaviour {
    protected virtual void OnEnable() {}
    protected virtual void OnDisable() {}
    protected virtual void OnRectTransformDimensionsChange() {}
    public virtual bool IsActive() => isActiveAndEnabled;
    public bool IsDestroyed() => this == null;
  }

  public class EventSystem : UIBehaviour {
    // Enabled event systems in order; the first is current, as in the engine.
    static readonly List<EventSystem> s_Systems = new List<EventSystem>();
    public static EventSystem current {
      get => s_Systems.Count > 0 ? s_Systems[0] : null;
      set { s_Systems.Remove(value); if (value != null) s_Systems.Insert(0, value); }
    }

    [NonSerialized] GameObject m_CurrentSelected;
    [NonSerialized] List<BaseInputModule> m_Modules = new List<BaseInputModule>();

    public GameObject currentSelectedGameObject => m_CurrentSelected;

    public void SetSelectedGameObject(GameObject g) {
      // Unlike the engine, which logs an error and ignores a call made while a selection change is
      // under way, nothing here stops a select or deselect handler from calling this again.
      if (g == m_CurrentSelected) return;
      BaseEventData data = new BaseEventData(this);
      ExecuteEvents.Execute<IDeselectHandler>(m_CurrentSelected, data, (h, e) => h.OnDeselect(e));
      m_CurrentSelected = g;
      ExecuteEvents.Execute<ISelectHandler>(m_CurrentSelected, data, (h, e) => h.OnSelect(e));
    }

    public void UpdateModules() {
      m_Modules = new List<BaseInputModule>(gameObject.GetComponents<BaseInputModule>());
    }

    protected override void OnEnable() {
      base.OnEnable();
      s_Systems.Add(this);
    }

    protected override void OnDisable() {
      s_Systems.Remove(this);
      base.OnDisable();
    }

    protected virtual void Update() {
      // The engine returns at once unless this system is the current one; here every enabled event
      // system processes its first active module each frame.
      foreach (BaseInputModule module in m_Modules) {
        if (module.IsActive()) {
          module.Process();
          break;
        }
      }
    }
  }

  [RequireComponent(typeof(EventSystem))]
  public abstract class BaseInputModule : UIBehaviour {
    protected EventSystem eventSystem => GetComponent<EventSystem>();
    public abstract void Process();

    // A module makes itself known to its event system when it is enabled, as in the engine.
    protected override void OnEnable() {
      base.OnEnable();
      // The engine also refreshes the module list when a module is disabled; this stub does not,
      // so a disabled module stays listed and is passed over only by the IsActive check in
      // EventSystem.Update.
      eventSystem.UpdateModules();
    }

    // The larger axis beyond the dead zone gives the direction.
    protected virtual AxisEventData GetAxisEventData(float x, float y, float deadZone) {
      AxisEventData data = new AxisEventData(eventSystem);
      if (x * x + y * y < deadZone * deadZone) data.moveDir = MoveDirection.None;
      else if (System.Math.Abs(x) > System.Math.Abs(y)) data.moveDir = x > 0 ? MoveDirection.Right : MoveDirection.Left;
      else data.moveDir = y > 0 ? MoveDirection.Up : MoveDirection.Down;
      return data;
    }

    protected virtual BaseEventData GetBaseEventData() => new BaseEventData(eventSystem);
  }
  public abstract class PointerInputModule : BaseInputModule { }
  public class StandaloneInputModule : PointerInputModule {
    /// <summary>
    /// Empty here, unlike the engine's module, which reads input and sends pointer, move, submit
    /// and cancel events; no events come from this module.
    /// </summary>
    public override void Process() {}
    protected void ProcessMouseEvent() {}
  }

  /// <summary>
  /// Use does nothing here; the engine marks the event data as used.
  /// </summary>
  public abstract class AbstractEventData { public virtual void Use() {} }
  public class BaseEventData : AbstractEventData {
    internal readonly EventSystem eventSystem;
    public BaseEventData(EventSystem es) { eventSystem = es; }
  }
  public class PointerEventData : BaseEventData {
    public enum InputButton { Left, Right, Middle }
    public PointerEventData(EventSystem es) : base(es) {}
    public InputButton button { get; set; }
    public Vector2 position { get; set; }
    public bool useDragThreshold { get; set; }
    /// <summary>
    /// Always null here; the engine gives the camera of the current raycast's module.
    /// </summary>
    public Camera enterEventCamera => null;
  }
  public class AxisEventData : BaseEventData {
    public AxisEventData(EventSystem es) : base(es) {}
    public MoveDirection moveDir { get; set; }
  }
  public enum MoveDirection { Left, Up, Right, Down, None }

  public interface IEventSystemHandler {}
  public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
  public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
  public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
  public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
  public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData e); }
  public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData e); }
  public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
  public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData e); }
  public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData e); }
  public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData e); }

  public static class ExecuteEvents {
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
    public static EventFunction<ISubmitHandler> submitHandler => (h, e) => h.OnSubmit(e);
    public static EventFunction<ICancelHandler> cancelHandler => (h, e) => h.OnCancel(e);
    public static EventFunction<IMoveHandler> moveHandler => (h, e) => h.OnMove((AxisEventData)e);

    // Calls f on every component of target implementing T (behaviours only when active and enabled), in component order.
    public static bool Execute<T>(GameObject target, BaseEventData e, EventFunction<T> f) where T : IEventSystemHandler {
      // Unlike the engine, which catches and logs an exception thrown by a handler, an exception
      // here reaches the caller and the remaining components are skipped.
      if (target == null) return false;
      bool any = false;
      foreach (Component c in target.GetComponents<Component>()) {
        if (!(c is T handler)) continue;
        Behaviour b = c as Behaviour;
        if (b != null && !b.isActiveAndEnabled) continue;
        f(handler, e);
        any = true;
      }
      return any;
    }
  }
}
namespace UnityEngine.UI {
  using UnityEngine.EventSystems;
  using UnityEngine.Events;
  public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }
  public interface ICanvasElement { void Rebuild(CanvasUpdate executing); Transform transform { get; } void LayoutComplete(); void GraphicUpdateComplete(); bool IsDestroyed(); }

  public abstract class Graphic : UIBehaviour {
    [SerializeField] Color m_Color = Color.white;
    public virtual Color color { get => m_Color; set => m_Color = value; }
    public RectTransform rectTransform => transform as RectTransform;
  }
  public abstract class MaskableGraphic : Graphic {}
  public class Text : MaskableGraphic {
    [SerializeField] string m_Text = "";
    public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    // Rough measure with no font: 10 units per character of the longest line, 20 per line.
    public virtual float preferredWidth {
      get {
        int longest = 0;
        foreach (string line in m_Text.Split('\n')) longest = System.Math.Max(longest, line.Length);
        return longest * 10;
      }
    }
    public virtual float preferredHeight => m_Text.Split('\n').Length * 20;
  }
  public class Image : MaskableGraphic {
    [SerializeField] Sprite m_Sprite;
    public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
  }

  [Serializable]
  public struct Navigation {
    public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
    [SerializeField] Mode m_Mode;
    [SerializeField] Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;
    public Mode mode { get => m_Mode; set => m_Mode = value; }
    public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
    public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
    public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
    public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
  }

  public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler {
    // Enabled selectables, the candidates of automatic navigation.
    static readonly List<Selectable> s_Selectables = new List<Selectable>();

    [SerializeField] Navigation m_Navigation = new Navigation { mode = Navigation.Mode.Automatic };
    [SerializeField] bool m_Interactable = true;
    [SerializeField] Graphic m_TargetGraphic;

    public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
    public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }

    /// <summary>
    /// The engine also returns false when an enclosing CanvasGroup disallows interaction; here only
    /// the interactable flag counts.
    /// </summary>
    public virtual bool IsInteractable() => m_Interactable;

    protected override void OnEnable() {
      base.OnEnable();
      s_Selectables.Add(this);
    }

    protected override void OnDisable() {
      s_Selectables.Remove(this);
      base.OnDisable();
    }

    public virtual Selectable FindSelectableOnLeft() => Find(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, new Vector3(-1, 0, 0));
    public virtual Selectable FindSelectableOnRight() => Find(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, new Vector3(1, 0, 0));
    public virtual Selectable FindSelectableOnUp() => Find(m_Navigation.selectOnUp, Navigation.Mode.Vertical, new Vector3(0, 1, 0));
    public virtual Selectable FindSelectableOnDown() => Find(m_Navigation.selectOnDown, Navigation.Mode.Vertical, new Vector3(0, -1, 0));

    Selectable Find(Selectable explicitTarget, Navigation.Mode axisMode, Vector3 dir) {
      if (m_Navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
      if ((m_Navigation.mode & axisMode) == 0) return null;
      // From the edge of this rect toward dir: the best score is dot / distance², among active interactable selectables.
      Vector3 from = EdgePoint(this, dir);
      Selectable best = null;
      float bestScore = float.NegativeInfinity;
      foreach (Selectable sel in s_Selectables) {
        if (sel == this || !sel.IsInteractable() || sel.m_Navigation.mode == Navigation.Mode.None) continue;
        Vector3 v = EdgePoint(sel, Vector3.zero) - from;
        float dot = Vector3.Dot(dir, v);
        if (dot <= 0) continue;
        float score = dot / (v.magnitude * v.magnitude);
        if (score > bestScore) {
          bestScore = score;
          best = sel;
        }
      }
      return best;
    }

    // World point of the rect's centre moved half its size along an axis direction.
    static Vector3 EdgePoint(Selectable s, Vector3 dir) {
      RectTransform rt = s.transform as RectTransform;
      if (rt == null) return s.transform.position;
      Rect r = rt.rect;
      Vector2 c = r.center;
      return rt.TransformPoint(new Vector3(c.x + r.width * dir.x * 0.5f, c.y + r.height * dir.y * 0.5f, 0));
    }

    public virtual void OnMove(AxisEventData e) {
      Selectable next = null;
      switch (e.moveDir) {
        case MoveDirection.Left: next = FindSelectableOnLeft(); break;
        case MoveDirection.Right: next = FindSelectableOnRight(); break;
        case MoveDirection.Up: next = FindSelectableOnUp(); break;
        case MoveDirection.Down: next = FindSelectableOnDown(); break;
      }
      if (next != null && next.IsActive()) (e.eventSystem ?? EventSystem.current)?.SetSelectedGameObject(next.gameObject);
    }

    /// <summary>
    /// Empty here; in the engine a left-button pointer down selects this object through the event
    /// system, and these pointer and selection handlers update the transition state.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData e) {}
    public virtual void OnPointerUp(PointerEventData e) {}
    public virtual void OnPointerEnter(PointerEventData e) {}
    public virtual void OnPointerExit(PointerEventData e) {}
    public virtual void OnSelect(BaseEventData e) {}
    public virtual void OnDeselect(BaseEventData e) {}
  }

  public class Button : Selectable, IPointerClickHandler, ISubmitHandler {
    [Serializable] public class ButtonClickedEvent : UnityEvent {}
    [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
    public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

    void Press() {
      if (IsActive() && IsInteractable()) m_OnClick.Invoke();
    }

    /// <summary>
    /// The engine ignores clicks of any button but the left; this stub presses on every button.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData e) { Press(); }
    public virtual void OnSubmit(BaseEventData e) { Press(); }
  }
  // Submit flips the toggle; a change of isOn raises onValueChanged.
  public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler {
    [Serializable] public class ToggleEvent : UnityEvent<bool> {}
    [SerializeField] bool m_IsOn;
    public ToggleEvent onValueChanged = new ToggleEvent();
    public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }

    void Flip() {
      if (IsActive() && IsInteractable()) isOn = !isOn;
    }

    /// <summary>
    /// As with Button, the engine flips only on a left click; here any button flips the toggle.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData e) { Flip(); }
    public virtual void OnSubmit(BaseEventData e) { Flip(); }
  }
  // A horizontal slider: Left and Right step it by a tenth of its range (1 for whole numbers) instead of leaving it;
  // a change of value, clamped to the range, raises onValueChanged.
  public class Slider : Selectable {
    [Serializable] public class SliderEvent : UnityEvent<float> {}
    [SerializeField] float m_Value, m_MinValue, m_MaxValue = 1;
    [SerializeField] bool m_WholeNumbers;
    public SliderEvent onValueChanged = new SliderEvent();
    public float minValue { get => m_MinValue; set => m_MinValue = value; }
    public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }
    public bool wholeNumbers { get => m_WholeNumbers; set => m_WholeNumbers = value; }
    public float value {
      get => m_Value;
      set {
        float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
        if (m_WholeNumbers) v = MathF.Round(v);
        if (m_Value == v) return;
        m_Value = v;
        onValueChanged.Invoke(v);
      }
    }
    float step => m_WholeNumbers ? 1 : (m_MaxValue - m_MinValue) * 0.1f;

    public override Selectable FindSelectableOnLeft() => navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft();
    public override Selectable FindSelectableOnRight() => navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight();

    public override void OnMove(AxisEventData e) {
      if (IsActive() && IsInteractable() && e.moveDir == MoveDirection.Left && FindSelectableOnLeft() == null) value -= step;
      else if (IsActive() && IsInteractable() && e.moveDir == MoveDirection.Right && FindSelectableOnRight() == null) value += step;
      else base.OnMove(e);
    }
  }
  // A vertical scrollbar (bottom to top): Up and Down step its value by a tenth while there is no selectable that way.
  public class Scrollbar : Selectable {
    [Serializable] public class ScrollEvent : UnityEvent<float> {}
    [SerializeField] float m_Value;
    [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();
    public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
    public float value {
      get => m_Value;
      set {
        value = Mathf.Clamp01(value);
        if (m_Value == value) return;
        m_Value = value;
        m_OnValueChanged.Invoke(value);
      }
    }

    /// <summary>
    /// The engine checks IsActive and IsInteractable before stepping the value and otherwise passes
    /// the move on; this stub steps without those checks.
    /// </summary>
    public override void OnMove(AxisEventData e) {
      if (e.moveDir == MoveDirection.Up && FindSelectableOnUp() == null) value += 0.1f;
      else if (e.moveDir == MoveDirection.Down && FindSelectableOnDown() == null) value -= 0.1f;
      else base.OnMove(e);
    }
  }

  // Layout is computed only when a group is enabled, as the engine rebuilds it then: SetLayoutHorizontal and
  // SetLayoutVertical, which do nothing here but in the scripts' own groups; sizes are read from sizeDelta.
  public abstract class LayoutGroup : UIBehaviour {
    [SerializeField] RectOffset m_Padding = new RectOffset();
    public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    protected RectTransform rectTransform => transform as RectTransform;

    protected override void OnEnable() { SetLayoutHorizontal(); SetLayoutVertical(); }

    // Active RectTransform children.
    protected List<RectTransform> rectChildren {
      get {
        List<RectTransform> list = new List<RectTransform>();
        foreach (Transform t in transform) {
          RectTransform rt = t as RectTransform;
          if (rt != null && rt.gameObject.activeInHierarchy) list.Add(rt);
        }
        return list;
      }
    }

    public abstract void CalculateLayoutInputVertical();
    public abstract void SetLayoutHorizontal();
    public abstract void SetLayoutVertical();

    // Places the child along the axis from the top-left corner (y grows downward in layout terms).
    protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size) {
      if (rect == null) return;
      Vector2 sd = rect.sizeDelta, ap = rect.anchoredPosition;
      if (axis == 0) { sd.x = size; ap.x = pos; } else { sd.y = size; ap.y = -pos; }
      rect.sizeDelta = sd;
      rect.anchoredPosition = ap;
    }

    // Upper-left alignment and no padding: children start at 0.
    protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding) => 0;
  }
  public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
    [SerializeField] bool m_ChildForceExpandWidth = true;
    public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
    public override void CalculateLayoutInputVertical() {}
    public override void SetLayoutHorizontal() {}
    public override void SetLayoutVertical() {}
  }
  public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {}

  public static class LayoutUtility {
    /// <summary>
    /// Fixed at 0 here, as is GetFlexibleSize; the engine reads these sizes from the layout element
    /// components on the rect.
    /// </summary>
    public static float GetMinSize(RectTransform r, int axis) => 0;
    public static float GetPreferredSize(RectTransform r, int axis) => axis == 0 ? r.sizeDelta.x : r.sizeDelta.y;
    public static float GetFlexibleSize(RectTransform r, int axis) => 0;
    public static float GetMinWidth(RectTransform r) => GetMinSize(r, 0);
    public static float GetPreferredWidth(RectTransform r) => GetPreferredSize(r, 0);
  }
}
namespace UnityEngine {
  // No padding is ever set by the scripts.
  [Serializable] public class RectOffset { public int horizontal => 0; }
  public static class RectTransformUtility {
    /// <summary>
    /// Does nothing here; the engine swaps the rect's width and height, and FlipLayoutOnAxis
    /// mirrors it along the axis.
    /// </summary>
    public static void FlipLayoutAxes(RectTransform r, bool keepPositioning, bool recursive) {}
    public static void FlipLayoutOnAxis(RectTransform r, int axis, bool keepPositioning, bool recursive) {}
    /// <summary>
    /// Always false here; the engine tests whether the screen point falls inside the rect.
    /// </summary>
    public static bool RectangleContainsScreenPoint(RectTransform r, Vector2 p, Camera c) => false;
  }
}
