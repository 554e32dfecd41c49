/*
 * Abstract UI base whose Rt property casts the transform to RectTransform, which RequireComponent
 * guarantees is present.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ValviRio.KingsBird.UI
{
    [RequireComponent( typeof( RectTransform ) )]
    public abstract class AUIComponent : UIBehaviour
    {
        protected RectTransform Rt
        {
            get
            {
                return transform as RectTransform;
            }
        }
    }
}
