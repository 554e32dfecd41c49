/*
 * Vertical layout group whose horizontal pass shifts each child left by the offset that an active
 * IAlignmentBar on that child reports, so children line up on a shared mark. It can also cap child
 * widths to the content area.
 */
using UnityEngine.UI;
using UnityEngine;

namespace ValviRio.KingsBird.UI
{
    [ExecuteInEditMode]
    public class VerticalLayoutGroupWithContentAlignment : VerticalLayoutGroup
    {
        [SerializeField]
        private bool m_ChildLimitWidthToParent = false;

        public override void SetLayoutHorizontal()
        {
            float width = rectTransform.rect.width;
            float contentWidth = width - padding.horizontal;

            for ( int i = 0; i < rectChildren.Count; i++ )
            {
                RectTransform child = rectChildren[ i ];

                var minWidth = LayoutUtility.GetMinSize( child, 0 );
                var preferredWidth = LayoutUtility.GetPreferredSize( child, 0 );
                var flexibleSize = LayoutUtility.GetFlexibleSize( child, 0 );
                if ( childForceExpandWidth )
                    flexibleSize = Mathf.Max( flexibleSize, 1 );

                // The content width is clamped between the child's min and either the full width
                // (flexible) or its preferred width: with 500 wide, 20 padding and min 100, a
                // fixed child with preferred 200 gets 200 and a flexible one gets 480.
                var childWidth = Mathf.Clamp( contentWidth, minWidth, flexibleSize > 0 ? width : preferredWidth );
                // With the option set, no child is wider than the parent's content area.
                if ( m_ChildLimitWidthToParent )
                    childWidth = Mathf.Min( childWidth, contentWidth );
                var startOffset = GetStartOffset( 0, childWidth );

                IAlignmentBar align = child.GetComponent<IAlignmentBar>();

                // An active bar moves the child left by its position: a start offset of 10 and a
                // bar at 40 give x of -30. A disabled bar is ignored.
                float x = startOffset - ( align != null && ( align as Behaviour ).isActiveAndEnabled ? align.Position( Direction.LeftToRight ) : 0 );

                SetChildAlongAxis( child, 0, x, childWidth );
            }
        }
    }
}
