// Stand-in for the AVPro Video player: the members src/DemoInput.cs uses. A plain video renderer
// that decodes nothing: a video opens when its file exists, and plays for the length the host gives
// it, in real (unscaled) time, then raises FinishedPlaying.
using System;
using System.IO;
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
            AbsolutePathOrURL,
            RelativeToDataFolder,
            RelativeToPersistentDataFolder,
        }

        public FileLocation m_VideoLocation;

        public string m_VideoPath;

        public bool m_AutoStart;

        public float m_Volume;

        public MediaPlayerEvent Events = new MediaPlayerEvent();

        /// <summary>The stand-in's own: the video's length in seconds, which it cannot read off the file.</summary>
        public float lengthSeconds = 10;

        bool opened;

        public bool IsPlaying { get; private set; }

        public float CurrentTime { get; private set; }

        /// <summary>True only for a file that exists at the path, taken from the location's folder.</summary>
        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay)
        {
            string folder = location == FileLocation.RelativeToDataFolder ? Application.dataPath
                : location == FileLocation.RelativeToPersistentDataFolder ? Application.persistentDataPath : "";
            opened = !string.IsNullOrEmpty(path) && File.Exists(Path.Combine(folder, path));
            m_AutoStart = autoPlay;
            CurrentTime = 0;
            IsPlaying = opened && autoPlay;
            return opened;
        }

        public void Play()
        {
            IsPlaying = opened;
        }

        public void Rewind(bool pause)
        {
            CurrentTime = 0;
            if (pause)
                IsPlaying = false;
        }

        void Update()
        {
            if (!IsPlaying)
                return;
            CurrentTime = Math.Min(CurrentTime + Time.unscaledDeltaTime, lengthSeconds);
            if (CurrentTime >= lengthSeconds)
            {
                IsPlaying = false;
                Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
            }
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
