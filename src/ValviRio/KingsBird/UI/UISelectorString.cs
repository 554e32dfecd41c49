/*
 * Selector over a serialized or assigned list of strings. When Clamp is off, the index goes
 * through Calc.MOD with Count instead of the base clamp. Each change invokes OnChangedEvent with
 * the string, and the text is set through LocalizationManager.Singleton.SetText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

namespace ValviRio.KingsBird.UI
{

    public class UISelectorString : UILeftRightSelector<string>
    {
        [SerializeField]
        private bool Clamp = false;
        [SerializeField]
        private List<string> m_Values = null;
        [SerializeField]
        private SelectedEvent m_OnChangedEvent = new SelectedEvent();

        public SelectedEvent OnChangedEvent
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

        protected override int DefaultIndexHandler( int value )
        {
            if(!Clamp)
            {
                // Used only when Clamp is off.
                return Calc.MOD( value, Count );
            }

            return base.DefaultIndexHandler( value );
        }

        public override IList<string> ValuesToUse
        {
            get
            {
                return m_Values;
            }

            set
            {
                // ToList makes a new list, so later changes to the caller's collection do not
                // reach the selector. Resetting Index to 0 fires the change events.
                m_Values = value.ToList();
                Index = 0;
            }
        }

        protected override void OnButtonA()
        {
            --Index;
        }

        protected override void OnButtonB()
        {
            ++Index;
        }

        protected override void UpdateVisuals()
        {
            if ( TextGraphic != null )
                LocalizationManager.Singleton.SetText(TextGraphic, Value);
        }

        [System.Serializable]
        public class SelectedEvent : UnityEvent<string>
        {

        }
    }
}
