/*
 * Reports an alignment offset read from another RectTransform, so a layout can line children up
 * against it. The edge setting picks which measure is read, and Position mirrors it against this
 * object's own width for right-to-left.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValviRio.KingsBird.UI
{
    [ExecuteInEditMode]
    public class AlignComponent : AUIComponent, IAlignmentBar
    {
        [SerializeField]
        private RectTransform component = null;
        [SerializeField]
        private RectTransform.Edge edge = RectTransform.Edge.Left;

        /// <summary>
        /// Returns the offsetMin.x or LayoutUtility min width of the RectTransform depending on which RectTransform.Edge is set.
        /// </summary>
        private float GetCornerForCurrentEdge()
        {
            switch (edge)
            {
                case RectTransform.Edge.Left:
                case RectTransform.Edge.Bottom:
                    return component.offsetMin.x;
                case RectTransform.Edge.Right:
                case RectTransform.Edge.Top:
                    return LayoutUtility.GetMinWidth(component);
            }

            return 0;
        }

        public float Position( Direction direction )
        {
            // With no component assigned there is no offset.
            if ( component == null )
            {
                return 0;
            }

            switch ( direction )
            {
                case Direction.LeftToRight:
                    return GetCornerForCurrentEdge();
                case Direction.RightToLeft:
                    // Measured from the right: a width of 400 and a corner of 50 give 350.
                    return Rt.rect.width - GetCornerForCurrentEdge();
            }

            // Other directions give no offset.
            return 0;
        }
    }
}
