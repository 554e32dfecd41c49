// Stand-in for the AVPro Video player: the members src/DemoInput.cs uses.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None = 0,
        LoadFailed = 100,
        DecodeFailed = 200,
    }

    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation
        {
        }

        public FileLocation m_VideoLocation;

        public string m_VideoPath;

        public bool m_AutoStart;

        public float m_Volume;

        public MediaPlayerEvent Events = new MediaPlayerEvent();

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay)
        {
            throw new NotImplementedException("Title, timer, music and sound");
        }

        public void Play()
        {
            throw new NotImplementedException("Title, timer, music and sound");
        }

        public void Rewind(bool pause)
        {
            throw new NotImplementedException("Title, timer, music and sound");
        }
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            FinishedPlaying
        }
    }

    public class DisplayIMGUI : MonoBehaviour
    {
        public Color _color;
    }
}
