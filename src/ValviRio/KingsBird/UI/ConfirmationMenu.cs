/*
 * Yes/no dialog. Setup resets it, puts localized header and question text in place, and subscribes
 * an optional callback; Confirm passes the answer to those listeners and then to the
 * editor-configured always-event. With LockToOneCall, only the first Confirm after Setup, Clear or
 * ClearLock gets through. With the cleanup flag, an answer also clears the menu and deactivates
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ValviRio.KingsBird.UI
{
    public class ConfirmationMenu : MonoBehaviour, IConfirmationMenu
    {
        /// <summary>
        /// Set by the first locked Confirm; cleared by Clear or ClearLock.
        /// </summary>
        private bool Called;
        private bool CleanupAndHideAfterSelection;

        [SerializeField]
        private Text HeaderText;
        /// <summary>
        /// Reads and writes only the header text, not the question.
        /// </summary>
        public string ConfirmationText
        {
            get
            {
                return HeaderText.text;
            }
            set
            {
                HeaderText.text = value;
            }
        }

        [SerializeField]
        private Text QuestionText;

        public Selectable YesBtn;
        public Selectable NoBtn;

        public bool LockToOneCall = true;

        public BoolEvent OnConfirmUnityEvent = new BoolEvent();

        [SerializeField][Tooltip("If you ever need something to ALWAYS happen and it's configured via the editor")]
        private BoolEvent OnConfirmUnityEventAlways = new BoolEvent();

        public event UnityAction<bool> OnConfirm
        {
            add
            {
                OnConfirmUnityEvent.AddListener(value);
            }
            remove
            {
                OnConfirmUnityEvent.RemoveListener(value);
            }
        }

        public void Clear()
        {
            HeaderText.text = QuestionText.text = string.Empty;
            ClearLock();
            // Only the code-side event is emptied; OnConfirmUnityEventAlways keeps its listeners
            // through every reset.
            OnConfirmUnityEvent.RemoveAllListeners();
        }

        public void Setup(string header, string question, bool CleanupAndHideAfterSelection = false, UnityAction<bool> action = null)
        {
            // Stored before Clear, which does not touch this flag, so it holds until the next
            // Setup.
            this.CleanupAndHideAfterSelection = CleanupAndHideAfterSelection;
            Clear();
            LocalizationManager.Singleton.SetText(HeaderText, header);
            LocalizationManager.Singleton.SetText(QuestionText, question);

            OnConfirm += action;
        }

        public void ClearLock()
        {
            Called = false;
        }

        public void Confirm(bool tf)
        {
            if (LockToOneCall)
            {
                //If we've already been called, don't run the event again.
                if(Called)
                {
                    return;
                }

                //Toggle that we've been called at least once.
                Called = true;
            }

            //We run the event if and only if we haven't been called
            //or we are set to allow multiple calls at once.
            OnConfirmUnityEvent.Invoke( tf );
            // The always-event runs after the per-setup listeners.
            OnConfirmUnityEventAlways.Invoke( tf );

            if(CleanupAndHideAfterSelection)
            {
                // Clear runs after both invokes, so listeners see the answer before they are
                // removed.
                Clear();
                gameObject.SetActive(false);
            }
        }

        [Serializable]
        public class BoolEvent : UnityEvent<bool>
        {

        }
    }
}
