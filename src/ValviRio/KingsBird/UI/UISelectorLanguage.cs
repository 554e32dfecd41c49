/*
 * Selector over every SupportedLanguage value. On enable it jumps to
 * LocalizationManager.curLanguage; the buttons step the index, and each change invokes
 * OnLanguageChanged and redraws the text with LocalizationManager.GetLanguageString.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ValviRio.KingsBird.UI
{

    public class UISelectorLanguage : UILeftRightSelector<SupportedLanguage>
    {
        private IList<SupportedLanguage> internalLangs;
        public LanguageCallback OnLanguageChanged = new LanguageCallback();

        protected override void OnEnable()
        {
            base.OnEnable();
            // A language missing from the list gives IndexOf -1, which the base clamp turns into
            // 0.
            Index = ValuesToUse.IndexOf( LocalizationManager.curLanguage );
        }

        public override IList<SupportedLanguage> ValuesToUse
        {
            get
            {
                if ( internalLangs == null )
                {
                    // Built once and cached, ordered by the enum's underlying values.
                    internalLangs = System.Enum.GetValues( typeof( SupportedLanguage ) ).Cast<SupportedLanguage>().ToArray();
                }

                return internalLangs;
            }
            set
            {
                //Don't try to set the langs manually.
            }
        }

        public override void UpdateValue()
        {
            OnLanguageChanged.Invoke( Value );
        }

        protected override void OnButtonA()
        {
            // Index clamps, so stepping stops at the first and last language.
            --Index;
        }

        protected override void OnButtonB()
        {
            ++Index;
        }

        protected override void UpdateVisuals()
        {
            TextGraphic.text = LocalizationManager.GetLanguageString( Value );
        }

        [System.Serializable]
        public class LanguageCallback : UnityEvent<SupportedLanguage>
        {

        }
    }
}
