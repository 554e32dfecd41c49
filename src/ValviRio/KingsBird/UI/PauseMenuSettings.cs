/*
 * Holds the player's UserSettings and applies each one to the engine as it is set through the
 * properties below. Awake fills the resolution selector and loads the settings file, falling back
 * to defaults that are written straight back when loading fails; OnDestroy saves. Several index
 * properties invert the stored value, so a menu index and the stored number run in opposite
 * directions.
 */
using ValviRio.KingsBird.Save;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ValviRio.KingsBird.UI
{
    public class PauseMenuSettings : MonoBehaviour
    {
        const string FileName = "Settings.dat";

        public UserSettings settings;
        GameObject flowLayer;

        IList<Resolution> DistinctResolutions;

        public void Awake ()
        {
            // Sorted by width; the selector entries are built from this list, so a selector index
            // maps directly to an entry here.
            DistinctResolutions = Screen.resolutions.Distinct ().OrderBy (res => res.width).ToArray ();

            UnityEngine.GameObject.Find ("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/Resolution").GetComponent<UISelectorString> ().ValuesToUse = DistinctResolutions.Select (x => x.width + " x " + x.height).ToList ();

            Load ();
        }

        void Start ()
        {
            // Applied again in Start, after every object's Awake has run.
            settings.ApplySettingsToMenus ();
        }

        public void OnDestroy ()
        {
            Save ();
        }

        public void Load ()
        {
            var path = ISaveExtentions.FileInSaveDir (FileName);
            settings = UserSettings.Default ();
            // On failure the defaults are saved at once, so the file exists on the next load.
            if (!ISaveExtentions.LoadWithBinaryFormatter (path, out settings))
            {
                settings = UserSettings.Default ();
                Save ();
            }
            settings.ApplySettingsToMenus ();
        }

        public void Save ()
        {
            ISaveExtentions.SaveWithBinaryFormatter (settings, FileName);
        }

        public bool Bloom
        {
            get
            {
                return settings.Bloom;
            }
            set
            {
                settings.Bloom = value;
                // Any exception, such as a missing camera or effect, is ignored; the stored value
                // still changes.
                try
                {
                    MasterController.GetCamera ().GetComponent<UnityStandardAssets.CinematicEffects.Bloom> ().enabled = value;
                }
                catch
                {
                }
            }
        }

        public bool Fullscreen
        {
            get
            {
                return settings.Fullscreen;
            }
            set
            {
                settings.Fullscreen = value;
                Screen.fullScreen = value;
                // Entering fullscreen also reapplies the stored resolution.
                if (value)
                    Screen.SetResolution (Resolution.width, Resolution.height, value);
            }
        }

        public int SelectResolutionIndex
        {
            get
            {
                // IndexOf gives -1 when the stored resolution is not in the list.
                return DistinctResolutions.IndexOf (Resolution);
            }
            set
            {
                // Out-of-range indexes throw.
                Resolution = DistinctResolutions [value];
            }
        }

        public int BackgroundQualityIndex
        {
            get
            {
                return 2 - settings.BackgroundQuality;
            }
            set
            {
                // Inverted: index 0 stores 2, giving parallax quality 8; index 1 stores 1, giving
                // 2; index 2 stores 0, giving 1. Only the first ParallaxMover found is updated, if
                // there is one.
                settings.BackgroundQuality = 2 - value;
                var par = GameObject.FindObjectOfType<ParallaxMover>();
                if(par)
                {
                    switch(settings.BackgroundQuality)
                    {
                    case 2:
                        par.quality = 8.0f;
                        break;
                    case 1:
                        par.quality = 2.0f;
                        break;
                    default:
                        par.quality = 1.0f;
                        break;
                    }

                }
            }
        }

        public int FrameSkippingIndex
        {
            get
            {
                return 3 - settings.FrameSkipping;
            }
            set
            {
                // Inverted: index 0 stores 3, so with a fixed step of 0.02 s the longest frame
                // delta becomes 0.02 × 4 = 0.08 s; index 3 stores 0 and caps it at one fixed step.
                settings.FrameSkipping = 3 - value;
                Time.maximumDeltaTime = Time.fixedDeltaTime * (1 + settings.FrameSkipping);
            }
        }

        public Resolution Resolution
        {
            get
            {
                return settings.Resolution;
            }
            set
            {
                settings.Resolution = value;
                // In windowed mode the resolution is only stored; Fullscreen applies it when
                // switched on.
                if (Fullscreen)
                    Screen.SetResolution (Resolution.width, Resolution.height, Fullscreen);
            }
        }

        public bool VSync
        {
            get
            {
                return settings.VSync;
            }
            set
            {
                settings.VSync = value;
                // 1 waits for every vertical blank; 0 turns vsync off.
                QualitySettings.vSyncCount = value ? 1 : 0;
            }
        }

        public float SimulatedEffectsQuality
        {
            get
            {
                return settings.SimulatedEffectsQuality;
            }
            set
            {
                settings.SimulatedEffectsQuality = value;
                // Inverted onto the flow shader scale, so 7 becomes 3.
                FlowShaderProcessor.AllQuality = 10f - value;
            }
        }

        public bool SimulatedEffectsAutoAdjustment
        {
            get
            {
                return settings.SimulatedEffectsAutoAdjustment;
            }
            set
            {
                settings.SimulatedEffectsAutoAdjustment = value;
                FlowShaderProcessor.AllAutoAdjust = value;
            }
        }

        public bool DisableFlowLayerDEBUG
        {
            set
            {
                // Switches every registered flow object off or on.
                foreach (var flow in FlowShaderProcessor.AllFlows)
                {
                    flow.gameObject.SetActive (!value);
                }
            }
        }

        public int FlowSkippingDEBUG
        {
            set
            {
                foreach (var flow in FlowShaderProcessor.AllFlows)
                {
                    // Clamped to at least 1, so 0 or a negative value becomes 1.
                    flow.skipCount = System.Math.Max (1, value);
                }
            }
        }

        public float MusicVolume
        {
            get
            {
                return settings.MusicVolume;
            }
            set
            {
                settings.MusicVolume = value;
                // Applied straight to the shared audio volume.
                AudioPool.musicVolume = value;
            }
        }

        public float SoundEffectsVolume
        {
            get
            {
                return settings.SoundEffectsVolume;
            }
            set
            {
                settings.SoundEffectsVolume = value;
                AudioPool.soundEffectsVolume = value;
            }
        }

        public bool ShowHUD
        {
            get
            {
                return settings.ShowHUD;
            }
            set
            {
                settings.ShowHUD = value;
                // Found from the menu, as the HUD is hidden while the menu shows.
                UnityEngine.GameObject.Find ("DDCanvas/PauseMenu").transform.Find ("HUD/HUDInfoDisplay").gameObject.SetActive (value);
            }
        }

        public bool DisableCheckpoints
        {
            get
            {
                return settings.DisableCheckpoints;
            }
            set
            {
                // Only stored; applying it is left to code that reads the settings.
                settings.DisableCheckpoints = value;
            }
        }
    }
}
