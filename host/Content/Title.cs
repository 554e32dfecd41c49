using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Where the game starts and ends a run. GDCMenu, the title: DemoInput with the levels its keys
    /// start (nextLevels: the level named on the command line first, then the level tree's first and
    /// the test levels), the menu music, the attract video (a blank placeholder file that plays for
    /// VideoSeconds), Canvas/FaderPanel, the fade image of the camera's FadeLoader, and Canvas/Version,
    /// the version number (VersionNumberDisplay).
    /// Kingdom_Test_Run: a room whose music loops on the "Music" channel (BasicLoopPlayer, started on
    /// enable, with a chime by BasicOneShotPlayer) and whose exit leads to ThanksForPlaying, which
    /// returns to the title.
    /// Also the mixer that the pause menu's PauseMenuMusicCompression ducks.
    /// </summary>
    public static class Title
    {
        public const string Menu = "GDCMenu";
        public const string Thanks = "ThanksForPlaying";
        public const string Run = "Kingdom_Test_Run";
        public const float VideoSeconds = 4;

        /// <summary>The scene named on the command line, which the title's first key starts.</summary>
        public static string FirstLevel;

        public static readonly AudioMixer Mixer = new AudioMixer { name = "Master" };

        public static void Register()
        {
            EngineHost.RegisterScene(Menu, BuildMenu);
            EngineHost.RegisterScene(Thanks, BuildThanks);
            EngineHost.RegisterScene(Run, BuildRun);
            // Each has a node in the level tree; the exit's panel reads the thanks screen's.
            Content.Levels.Add(Run);
            Content.Levels.Add(Thanks);
            Content.TraceFields.Add(("video", Video));
            Content.TraceFields.Add(("audio", Audio));
            Content.TraceFields.Add(("mixer", () => Mixer.GetFloat("compressor_threshold_music", out float v) ? v.ToString("0.###", CultureInfo.InvariantCulture) : "-"));
            Content.TraceFields.Add(("times", Times));
        }

        /// <summary>A blank placeholder clip of the given length.</summary>
        public static AudioClip Clip(string name, float length = 60)
        {
            return new AudioClip { name = name, length = length };
        }

        static void BuildMenu()
        {
            GameObject canvas = FadeCamera("FaderPanel");
            GameObject version = Content.Child(canvas, "Version");
            version.AddComponent<Text>();
            version.AddComponent<VersionNumberDisplay>();

            AudioSource music = new GameObject("MenuMusic").AddComponent<AudioSource>();
            music.clip = Clip("MenuMusic");
            music.loop = true;
            music.Play();

            GameObject title = new GameObject("DemoInput");
            GameObject video = Content.Child(title, "Video");
            MediaPlayer player = video.AddComponent<MediaPlayer>();
            player.m_VideoLocation = MediaPlayer.FileLocation.AbsolutePathOrURL;
            player.m_VideoPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Content", "Attract.mp4");
            player.lengthSeconds = VideoSeconds;
            video.AddComponent<DisplayIMGUI>();
            DemoInput demo = title.AddComponent<DemoInput>();
            demo.menuMusic = music;
            string first = FirstLevel == null || FirstLevel == Menu || FirstLevel == Management.Name ? Hub.Grove : FirstLevel;
            demo.nextLevels = new[] { first, Hub.Grove }.Concat(Content.Levels).Where(l => l != Thanks).Distinct().Select(Content.SceneRef).ToList();
        }

        static void BuildThanks()
        {
            FadeCamera("Fader");
            new GameObject("Thanks").AddComponent<ThanksForPlayingScript>();
        }

        /// <summary>The main camera with its FadeLoader, whose fade image is Canvas/&lt;fader&gt;; gives the Canvas.</summary>
        static GameObject FadeCamera(string fader)
        {
            GameObject canvas = new GameObject("Canvas");
            Image fade = Content.Child(canvas, fader).AddComponent<Image>();
            fade.color = Color.black;
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<FadeLoader>().fader = fade;
            return canvas;
        }

        static void BuildRun()
        {
            FlowLevels.Room();
            FlowLevels.Door("Exit", "ToThanks", FlowLevels.Exit.x, Thanks);
            GameObject music = new GameObject("Music");
            music.SetActive(false);
            BasicLoopPlayer loop = music.AddComponent<BasicLoopPlayer>();
            loop.soundName = "LevelMusic";
            loop.channel = "Music";
            loop.startVolume = 0;
            loop.fadeDuration = 2;
            OnEnableEventInvoker invoker = music.AddComponent<OnEnableEventInvoker>();
            invoker.enableEvent = new UnityEvent();
            invoker.enableEvent.AddPersistentListener(loop, "Play");
            // A chime with no named sound: its own clip plays once.
            BasicOneShotPlayer chime = music.AddComponent<BasicOneShotPlayer>();
            chime.soundName = "";
            chime.fallbackClip = Clip("Chime", 1);
            invoker.enableEvent.AddPersistentListener(chime, "Play");
            music.SetActive(true);
        }

        /// <summary>The title's video: playing or stopped, its time and its image's alpha.</summary>
        static string Video()
        {
            MediaPlayer player = UnityEngine.Object.FindObjectOfType<MediaPlayer>();
            if (player == null)
                return "-";
            DisplayIMGUI image = player.GetComponent<DisplayIMGUI>();
            return (player.IsPlaying ? "playing" : "stopped") + ":" + player.CurrentTime.ToString("0.##", CultureInfo.InvariantCulture) + ":" + image._color.a.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every playing source as channel:clip@volume: AudioPool's loop channels by name, its
        /// one-shots as "OneShot", a scene's own sources by their object's name.
        /// </summary>
        static string Audio()
        {
            var names = new Dictionary<AudioSource, string>();
            var channels = (IDictionary)typeof(AudioPool).GetField("channels", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (DictionaryEntry channel in channels)
                names[((SFX)channel.Value).source] = (string)channel.Key;
            string[] playing = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying)
                .Select(s => (names.TryGetValue(s, out string n) ? n : s.gameObject.name == "AudioPool" ? "OneShot" : s.gameObject.name)
                    + ":" + (s.clip != null ? s.clip.name : "-") + "@" + s.volume.ToString("0.##", CultureInfo.InvariantCulture))
                .ToArray();
            return playing.Length > 0 ? string.Join("|", playing) : "-";
        }

        /// <summary>The text of the title's version number (VersionNumberDisplay).</summary>
        public static string Version()
        {
            VersionNumberDisplay version = UnityEngine.Object.FindObjectOfType<VersionNumberDisplay>();
            return version != null ? version.GetComponent<Text>().text : "-";
        }

        /// <summary>The timer's texts (best, previous, this run) while they show.</summary>
        static string Times()
        {
            GameObject scores = GameObject.Find("Scores");
            return scores != null ? string.Join("|", scores.GetComponentsInChildren<Text>().Select(t => t.text)) : "-";
        }
    }
}
