/*
 * Declares alpha packing layouts for video frames and the Android video API choices, numbered from
 * one.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum AlphaPacking
    {
        None,
        TopBottom,
        LeftRight,
    }

    public static class Android
    {
        public enum VideoApi
        {
            MediaPlayer = 1,
            ExoPlayer = 2,
        }
    }
}
