/*
 * Holds the player's saved options as a serializable value type and, through ApplySettingsToMenus,
 * pushes them into the pause menu controls. That method first corrects zero or out-of-range values
 * from older or damaged saves. It then looks each control up by its full scene path and sets a
 * toggle, slider or left-right selector. Every lookup helper logs an error and skips the value
 * when the object or component is missing, so a renamed menu object leaves its control unchanged
 * with only an error logged.
 */
using UnityEngine;
using UnityEngine.UI;
using ValviRio.KingsBird.UI;

namespace ValviRio.KingsBird.Save
{
  /// <summary>
  /// A serializable record used to define user settings
  /// </summary>
  [System.Serializable]
  public struct UserSettings : ISave
  {
    [System.Serializable]
    public struct AssistModeSettings
    {
      public bool AssistOn;
      public float GameSpeed;
      public bool GenerousCollisions;
      public bool AllowCheckpointSkips;
      public bool ResumeCheckpoints;
      public bool Invulnerable;
      public int ExtraHits;
      public bool LosslessCloak;
      public bool LimitlessCloak;

      public static AssistModeSettings Default() => new AssistModeSettings
      {
        AssistOn = false,
        GameSpeed = 1.0f,
        GenerousCollisions = false,
        AllowCheckpointSkips = false,
        ResumeCheckpoints = false,
        Invulnerable = false,
        ExtraHits = 0,
        LosslessCloak = false,
        LimitlessCloak = false
      };
    }

    /// <summary>
    /// Holds the resolution as two plain ints; the Resolution property below reads and writes
    /// through it, so only width and height are kept, not refresh rate.
    /// </summary>
    [System.Serializable]
    struct SerializableResolution
    {
      public int Width;
      public int Height;
    }

    public bool Bloom;
    SerializableResolution res;
    public Resolution Resolution
    {
      get => new Resolution() { width = res.Width, height = res.Height };
      set
      {
        res.Width = value.width;
        res.Height = value.height;
      }
    }
    public string SaveName;
    public bool Fullscreen;
    public bool VSync;
    public float SimulatedEffectsQuality;
    public bool SimulatedEffectsAutoAdjustment;
    public int BackgroundQuality;
    public int FrameSkipping;
    public float MusicVolume;
    public float SoundEffectsVolume;
    public bool ShowHUD;
    public bool DisableCheckpoints;
    public AssistModeSettings AssistMode;


    /// <summary>
    /// Resolution takes the screen's current resolution when defaults are built, so the default
    /// depends on the display at that moment.
    /// </summary>
    public static UserSettings Default() => new UserSettings()
    {
      SaveName = "Save_0",
      Bloom = true,
      Fullscreen = true,
      Resolution = Screen.currentResolution,
      VSync = true,
      SimulatedEffectsQuality = 2,
      SimulatedEffectsAutoAdjustment = true,
      BackgroundQuality = 0,
      FrameSkipping = 0,
      MusicVolume = 1,
      SoundEffectsVolume = 1,
      ShowHUD = false,
      DisableCheckpoints = false,
      AssistMode = AssistModeSettings.Default(),
    };

    /// <summary>
    /// Updates the UI of the PauseMenu from the values of the UserSettings
    /// </summary>
    public void ApplySettingsToMenus()
    {
      #region Security Checks

      // The corrections below write to this struct's own fields, so they persist only on the
      // instance the method is called on.
      if (SaveName == null)
        SaveName = "Save_0";

      // Zero is treated as missing; other values are clamped to 2..8, so 10 becomes 8 and 1
      // becomes 2.
      if (SimulatedEffectsQuality == 0) // This is an older save
        SimulatedEffectsQuality = 2;
      else
        SimulatedEffectsQuality = Mathf.Clamp(SimulatedEffectsQuality, 2, 8);

      // Same rule for game speed: zero becomes 1.0, otherwise clamp to 0.5..1.25, so 2 becomes
      // 1.25.
      if (AssistMode.GameSpeed == 0) // This is an older save
        AssistMode.GameSpeed = 1.0f;
      else
        AssistMode.GameSpeed = Mathf.Clamp(AssistMode.GameSpeed, 0.5f, 1.25f);

      // This also replaces a default-constructed resolution, whose width and height are both zero.
      if (Resolution.width <= 1 || Resolution.height <= 1) // This is an older save or got corrupted
        Resolution = Screen.currentResolution;

      #endregion

      ApplyBool("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/Bloom", Bloom);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/FullScreen", Fullscreen);
      // The resolution selector is matched by its text, in the form "1920 x 1080".
      ApplySelector("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/Resolution", Resolution.width + " x " + Resolution.height);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/V-Sync", VSync);
      ApplySlider("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/SimulatedEffectsQuality", SimulatedEffectsQuality);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/SimulatedEffectsAutoAdjustment", SimulatedEffectsAutoAdjustment);
      // Stored values run opposite to selector indices: BackgroundQuality 0 selects index 2 and 2
      // selects index 0.
      ApplySelection<string>("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/BackgroundQuality", 2 - (BackgroundQuality));
      // FrameSkipping maps the same way from 3, so 0 selects index 3.
      ApplySelection<string>("DDCanvas/PauseMenu/Menu/Options/VideoGroup/Options/FrameSkipping", 3 - (FrameSkipping));

      ApplySlider("DDCanvas/PauseMenu/Menu/Options/AudioGroup/Options/MusicVolume", MusicVolume);
      ApplySlider("DDCanvas/PauseMenu/Menu/Options/AudioGroup/Options/SoundEffectsVolume", SoundEffectsVolume);

      ApplyBool("DDCanvas/PauseMenu/Menu/Options/GameplayGroup/Options/ShowHUD", ShowHUD);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/GameplayGroup/Options/DisableCheckpoints", DisableCheckpoints);

      ApplyBool("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/AssistOn", AssistMode.AssistOn);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/Assists/Limitless", AssistMode.LimitlessCloak);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/Assists/Lossless", AssistMode.LosslessCloak);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/Assists/Invulnerable", AssistMode.Invulnerable);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/Assists/ResumeCheckpoints", AssistMode.ResumeCheckpoints);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/Assists/OfferSkips", AssistMode.AllowCheckpointSkips);
      ApplyBool("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/Assists/GenerousCollisions", AssistMode.GenerousCollisions);
      // Extra hits go to an int selector by value rather than by index.
      ApplySelector("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/Assists/ExtraHits", AssistMode.ExtraHits);
      ApplySlider("DDCanvas/PauseMenu/Menu/Options/AssistModeGroup/Options/Assists/GameSpeed", AssistMode.GameSpeed);
    }

    /// <summary>
    /// Each helper below finds a GameObject by path, which only finds active objects, then sets the
    /// component's value.
    /// </summary>
    void ApplyBool(string findName, bool value)
    {
      var go = GameObject.Find(findName);
      if (go)
      {
        var toggle = go.GetComponent<Toggle>();
        if (toggle)
          toggle.isOn = value;
        else
          Debug.LogError("Toggle not found: " + findName);
      }
      else
        Debug.LogError("Object not found: " + findName);
    }
    void ApplySlider(string findName, float value)
    {
      var go = GameObject.Find(findName);
      if (go)
      {
        var slider = go.GetComponent<Slider>();
        if (slider)
          slider.value = value;
        else
          Debug.LogError("Slider not found: " + findName);
      }
      else
        Debug.LogError("Object not found: " + findName);
    }
    /// <summary>
    /// ApplySelector sets the selector's Value, while ApplySelection below sets its Index; T must
    /// match the selector's generic argument or the component lookup fails.
    /// </summary>
    void ApplySelector<T>(string findName, T value)
    {
      var go = GameObject.Find(findName);
      if (go)
      {
        var selector = go.GetComponent<UILeftRightSelector<T>>();
        if (selector)
          selector.Value = value;
        else
          Debug.LogError("Selector not found: " + findName);
      }
      else
        Debug.LogError("Object not found: " + findName);
    }
    void ApplySelection<T>(string findName, int index)
    {
      var go = GameObject.Find(findName);
      if (go)
      {
        var selector = go.GetComponent<UILeftRightSelector<T>>();
        if (selector)
          selector.Index = index;
        else
          Debug.LogError("Selector not found: " + findName);
      }
      else
        Debug.LogError("Object not found: " + findName);
    }
  }
}
