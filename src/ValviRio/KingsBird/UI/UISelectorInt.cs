/*
 * Integer selector over m_Min to m_Max that stores the value as an offset from m_Min in the base
 * index. The buttons decrement or increment Value, and a change invokes OnChangedEvent with the
 * number and redraws it as text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using System.Collections.Generic;

namespace ValviRio.KingsBird.UI
{

    public class UISelectorInt : UILeftRightSelector<int>
    {
        [SerializeField]
        private bool m_Wrap = false;
        [SerializeField]
        private int m_Min = 0;
        [SerializeField]
        private int m_Max = 10;
        [SerializeField]
        private OnItemSelected m_OnChangedEvent = new OnItemSelected();

        public OnItemSelected OnChangedEvent
        {
            get
            {
                return m_OnChangedEvent;
            }

            set
            {
                m_OnChangedEvent = value;
            }
        }

        public override void UpdateValue()
        {
            m_OnChangedEvent.Invoke( Value );
        }

        public override int Count
        {
            get
            {
                // The range's width stands in for a list length, since this selector has no list.
                return m_Max - m_Min;
            }
        }

        public override int Value
        {
            set
            {
                if ( m_Wrap )
                {
                    // With wrapping on, the offset from m_Min goes through Calc.MOD with Count + 1
                    // before reaching the Index setter.
                    Index = Calc.MOD( value - m_Min, Count + 1 );
                }
                else
                {
                    Index = value - m_Min;
                }
                UpdateValue();
            }
            get
            {
                // Offset back to a number: with m_Min of 5 and index 3 this gives 8.
                return selectedIdx + m_Min;
            }
        }

        public override IList<int> ValuesToUse
        {
            get
            {
                // No list is kept, so the base code that reads ValuesToUse is bypassed by the
                // overrides here.
                return null;
            }

            set
            {
                // Only the extremes are kept: {3, 7, 5} gives 3 to 7. An empty list makes Min()
                // throw, and the index is not reset.
                m_Min = value.Min();
                m_Max = value.Max();
            }
        }

        protected override void OnButtonA()
        {
            --Value;
        }

        protected override void OnButtonB()
        {
            ++Value;
        }

        protected override void UpdateVisuals()
        {
            if ( TextGraphic != null )
                TextGraphic.text = Value.ToString();
        }

        [System.Serializable]
        public class OnItemSelected : UnityEvent<int>
        {

        }
    }
}
