/*
 * Base for a Selectable that steps through a list of values with two buttons, pointer presses or
 * move keys. Subclasses supply the values, what buttons A and B do, how a value is published
 * (UpdateValue) and how it is drawn (UpdateVisuals). The base keeps selectedIdx: setting Index
 * passes it through DefaultIndexHandler, then fires OnIndexChanged, UpdateValue and UpdateVisuals
 * in that order. Direction picks the axis and whether the A/B key mapping is swapped, and
 * automatic navigation is blocked along that axis so the keys step values instead of moving focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ValviRio.KingsBird.UI
{
    /// <summary>
    /// Concrete subclass so the int event can be serialized and wired up in the inspector.
    /// </summary>
    [Serializable]
    public class IndexChangedEvent : UnityEvent<int>
    {

    }

    [RequireComponent( typeof( RectTransform ) )]
    public abstract class UILeftRightSelector<T> : Selectable, ICanvasElement, ISelectHandler, IDeselectHandler, IInitializePotentialDragHandler
    {
        [SerializeField]
        private RectTransform m_ButtonA = null;
        [SerializeField]
        private RectTransform m_ButtonB = null;
        [SerializeField]
        private Text m_Text = null;
        [Space]
        [SerializeField]
        private Direction m_Direction = Direction.LeftToRight;
        [SerializeField]
        protected int selectedIdx = 0;

        public RectTransform ButtonARect
        {
            get
            {
                return m_ButtonA;
            }

            set
            {
                // Refreshes only when the setter reports a changed reference.
                if ( SetPropertyUtility.SetClass( ref m_ButtonA, value ) )
                {
                    UpdateCachedReferences();
                    UpdateVisuals();
                }
            }
        }

        public RectTransform ButtonBRect
        {
            get
            {
                return m_ButtonB;
            }

            set
            {
                if ( SetPropertyUtility.SetClass( ref m_ButtonB, value ) )
                {
                    UpdateCachedReferences();
                    UpdateVisuals();
                }
            }
        }

        public Text TextGraphic
        {
            get
            {
                return m_Text;
            }

            set
            {
                if ( SetPropertyUtility.SetClass( ref m_Text, value ) )
                {
                    UpdateCachedReferences();
                    UpdateVisuals();
                }
            }
        }

        public Direction Direction
        {
            get { return m_Direction; }
            // A changed direction only redraws; rect layouts are flipped only through
            // SetDirection.
            set { if ( SetPropertyUtility.SetStruct( ref m_Direction, value ) ) UpdateVisuals(); }
        }

        public IndexChangedEvent OnIndexChanged
        {
            get
            {
                return m_OnIndexChanged;
            }
            set { m_OnIndexChanged = value; }
        }

        [Space]
        [SerializeField]
        private IndexChangedEvent m_OnIndexChanged = new IndexChangedEvent();

        public virtual T Value
        {
            get
            {
                // A null list or an out-of-range index gives default(T), such as 0 or null.
                if ( ValuesToUse != null && selectedIdx >= 0 && selectedIdx < ValuesToUse.Count )
                    return ValuesToUse[selectedIdx];

                return default( T );
            }
            set
            {
                if ( ValuesToUse != null )
                {
                    // With duplicates, IndexOf picks the first match. A value not in the list only
                    // logs an error and leaves the index unchanged.
                    if ( ValuesToUse.Contains( value ) )
                    {
                        Index = ValuesToUse.IndexOf( value );
                    }
                    else
                    {
                        Debug.LogError( "Value not found: " + value + " in values: " + Utils.AggregateString( ValuesToUse.Select( x => x.ToString() ), ", " ) );
                    }
                }
                else
                {
                    Debug.LogError( "Values null." );
                }
            }
        }

        protected virtual int DefaultIndexHandler( int value )
        {
            // Clamps to the list: with 5 values, 7 becomes 4 and -1 becomes 0.
            return Mathf.Clamp( value, 0, Count - 1 );
        }

        public virtual int Index
        {
            get { return selectedIdx; }

            set
            {
                // OnIndexChanged fires even when the handled index equals the old one.
                selectedIdx = DefaultIndexHandler( value );

                OnIndexChanged.Invoke( selectedIdx );
                UpdateValue();
                UpdateVisuals();
            }
        }

        public abstract IList<T> ValuesToUse { get; set; }

        public abstract void UpdateValue();

        protected abstract void OnButtonA();

        protected abstract void OnButtonB();

        protected abstract void UpdateVisuals();

        public virtual int Count
        {
            get
            {
                // Reads ValuesToUse, so a subclass whose list can be null overrides this.
                return ValuesToUse.Count;
            }
        }

        /// <summary>
        /// ICanvasElement members are left empty; the rebuild pass has no work here.
        /// </summary>
        public virtual void Rebuild( UnityEngine.UI.CanvasUpdate executing )
        {

        }

        public virtual void LayoutComplete()
        {

        }

        public virtual void GraphicUpdateComplete()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Redraws on enable so the text matches the serialized index.
            UpdateCachedReferences();
            UpdateVisuals();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected virtual void UpdateCachedReferences()
        {
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            // While inactive nothing is redrawn; OnEnable redraws later.
            if(!this.IsActive())
            {
                return;
            }

            //If dimensions change, rearrange the labels since their layout has changed
            UpdateVisuals();
        }

        //There is a bug in RectTransformUtility.FlipLayoutAxes and FlipLayoutOnAxis
        //that results in a failure when called outside of update rect function.
        //Failure is either a switch still being on vertical when toggling the direction
        //or a the vertical value being either 0 or 1.
        //If you need these functions to work properly, call them within 
        //something like OnRectTransformDimensionsChange or Update to ensure calculations
        //happen at the appropriate time.
        public void SetDirection( Direction direction, bool includeRectLayouts )
        {
            // Captured before the Direction setter changes m_Direction, so the checks below can
            // see what changed.
            Axis oldAxis = axis;
            bool oldReverse = reverseValue;
            Direction = direction;

            if ( !includeRectLayouts )
                return;

            // For example, LeftToRight to TopToBottom changes both axis and reverse, so both flips
            // run; LeftToRight to BottomToTop flips only the axes.
            if ( axis != oldAxis )
                RectTransformUtility.FlipLayoutAxes( transform as RectTransform, true, true );

            if ( reverseValue != oldReverse )
                RectTransformUtility.FlipLayoutOnAxis( transform as RectTransform, ( int )axis, true, true );
        }

        public override Selectable FindSelectableOnLeft()
        {
            // Automatic navigation finds no neighbour along the value axis, so OnMove steps the
            // value; explicit navigation is passed through unchanged.
            if ( navigation.mode == Navigation.Mode.Automatic )
            {
                if ( axis == Axis.Horizontal )
                    return null;
            }
            return base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            if ( navigation.mode == Navigation.Mode.Automatic )
            {
                if ( axis == Axis.Horizontal )
                    return null;
            }
            return base.FindSelectableOnRight();
        }

        public override Selectable FindSelectableOnUp()
        {
            if ( navigation.mode == Navigation.Mode.Automatic )
            {
                if ( axis == Axis.Vertical )
                    return null;
            }
            return base.FindSelectableOnUp();
        }

        public override Selectable FindSelectableOnDown()
        {
            if ( navigation.mode == Navigation.Mode.Automatic )
            {
                if ( axis == Axis.Vertical )
                    return null;
            }
            return base.FindSelectableOnDown();
        }

        private enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Axis axis
        {
            // Left/right directions are horizontal; the rest count as vertical.
            get { return ( ( m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ) ? Axis.Horizontal : Axis.Vertical ); }
        }

        private bool reverseValue
        {
            // RightToLeft and TopToBottom are the reversed directions.
            get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
        }

        protected virtual bool ValidClick( PointerEventData eventData )
        {
            // Only a left press on an active, interactable control counts.
            return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
        }

        public override void OnPointerDown( PointerEventData eventData )
        {
            if ( !ValidClick( eventData ) )
            {
                return;
            }

            // The base call runs before the hit tests, so the control reacts to the press even
            // when neither button is hit.
            base.OnPointerDown( eventData );

            //Going from the deprecated versions I could either use the "Raycast" function on the GraphicRaycaster
            //or manually test to see if the mouse is within the rects using the RectTransformUtility.
            //Raycast is a heavyweight function that isn't always as accurate as you'd expect
            //( see: http://issuetracker.unity3d.com/issues/gui-graphicraycaster-camera-dot-pixelrect-dot-contains-fails-for-camera-with-target-display ),
            //so we manuallly test with the rects.
            if ( m_ButtonA != null && RectTransformUtility.RectangleContainsScreenPoint( m_ButtonA, eventData.position, eventData.enterEventCamera ) )
            {
                // Button A is tested first, so a point inside both rects counts as A.
                OnButtonA();
            }
            else if ( m_ButtonB != null && RectTransformUtility.RectangleContainsScreenPoint( m_ButtonB, eventData.position, eventData.enterEventCamera ) )
            {
                OnButtonB();
            }
            else
            {
                // A press outside both buttons skips the redraw.
                return;
            }

            UpdateVisuals();
        }

        public override void OnMove( AxisEventData eventData )
        {
            // An inactive or non-interactable control only navigates.
            if ( !IsActive() || !IsInteractable() )
            {
                base.OnMove( eventData );
                return;
            }

            Action left;
            Action right;

            // When reversed, moving left or down presses button B, so the keys follow the
            // on-screen order (button A sits left, or at the bottom, unless reversed).
            if ( !reverseValue )
            {
                left = OnButtonA;
                right = OnButtonB;
            }
            else
            {
                left = OnButtonB;
                right = OnButtonA;
            }

            // Horizontally, left and right step the value when no neighbour lies that way.
            // Vertically, Up calls the right action and Down the left one; for example,
            // TopToBottom is reversed, so Up presses button A.
            switch ( eventData.moveDir )
            {
                case MoveDirection.Left:
                    if ( axis == Axis.Horizontal && FindSelectableOnLeft() == null )
                        left();
                    else
                        base.OnMove( eventData );
                    break;
                case MoveDirection.Right:
                    if ( axis == Axis.Horizontal && FindSelectableOnRight() == null )
                        right();
                    else
                        base.OnMove( eventData );
                    break;
                case MoveDirection.Up:
                    if ( axis == Axis.Vertical && FindSelectableOnUp() == null )
                        right();
                    else
                        base.OnMove( eventData );
                    break;
                case MoveDirection.Down:
                    if ( axis == Axis.Vertical && FindSelectableOnDown() == null )
                        left();
                    else
                        base.OnMove( eventData );
                    break;
            }
        }

        public virtual void OnInitializePotentialDrag( PointerEventData eventData )
        {
            // Drags that start here skip the drag threshold.
            eventData.useDragThreshold = false;
        }

        // Interface pieces are not used but included
        // UI.ICanvasElement
        Transform UnityEngine.UI.ICanvasElement.transform
        {
            get { return transform; }
        }

        bool UnityEngine.UI.ICanvasElement.IsDestroyed()
        {
            // Explicit interface member forwarding to the inherited IsDestroyed.
            return IsDestroyed();
        }

        // UnityEngine.EventSystem.ISelectedHandler
        public bool isSelected;
        public override void OnSelect( BaseEventData eventData )
        {
            base.OnSelect( eventData );
            // isSelected mirrors the EventSystem selection, set after the base handler runs.
            isSelected = true;
        }

        // UnityEngine.EventSystem.IDeselectHandler
        public override void OnDeselect( BaseEventData eventData )
        {
            base.OnDeselect( eventData );
            isSelected = false;
        }
    }
}
