using UnityEngine;
using UnityEngine.Events;

namespace ValviRio.KingsBird.UI
{
    /// <summary>
    /// This is the backbone of the confirmation window. Click on yes to confirm, press the return key, or x to deny.
    /// </summary>
    public interface IConfirmationMenu
    {
        /// <summary>
        /// Message shown in the confirmation window.
        /// </summary>
        string ConfirmationText
        {
            get;
            set;
        }

        /// <summary>
        /// Raised with true for confirm, false for deny.
        /// </summary>
        event UnityAction<bool> OnConfirm;

        /// <summary>
        /// Resets the window's state between uses.
        /// </summary>
        void Clear();
    }
}
