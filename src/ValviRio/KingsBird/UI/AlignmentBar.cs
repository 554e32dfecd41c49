/*
 * Supplies a fixed, inspector-set offset; right-to-left measures it from the right edge, so a
 * width of 300 and a pos of 40 give 260.
 */
using UnityEngine;

namespace ValviRio.KingsBird.UI
{
    public class AlignmentBar : AUIComponent, IAlignmentBar
    {
        [SerializeField]
        float pos = 0;

        public float Position( Direction direction )
        {
            switch ( direction )
            {
                case Direction.LeftToRight:
                    return pos;
                case Direction.RightToLeft:
                    return Rt.rect.size.x - pos;
                default:
                    return 0;
            }
        }
    }
}
