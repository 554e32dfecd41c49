/*
 * Tracks digital buttons and two-way axes as timestamped lists of state changes, sampled against a
 * tick counter, and answers game queries about the current and earlier states. Every value of the
 * two enum type parameters gets one channel, and a peripheral's scheme binds physical inputs to
 * those channels. A coroutine polls the connected controller once a second and rebinds when the
 * peripheral type changes. InputFixedUpdate advances the counter every tick but samples the
 * channels only once per InputUpdate call, except during replay. Recorded buffers can be flattened
 * into time-to-state maps, written to a replay file, and loaded back as channels that feed the
 * recorded transitions in again at their original times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;

using static Utils;
using ValviRio.KingsBird.UI;

/// <summary>
/// The key comparer and axis comparer type parameters are only used through default(...) when
/// building the dictionaries. For a struct comparer that gives a zero instance, and for a class
/// comparer it gives null, which Dictionary treats as the default equality comparer.
/// </summary>
public abstract class BaseInputManager<TKey, TAxis, KeyComparer, AxisComparer> : RootInputManager where KeyComparer : IEqualityComparer<TKey> where AxisComparer : IEqualityComparer<TAxis> {
	/// <summary>
	/// Shared base for button and axis channels: a buffer of state transitions plus a
	/// once-per-transition consume flag.
	/// </summary>
	protected abstract class Channel {
		/// <summary>
		/// Set by Catch and cleared by Insert, so each new transition can be caught once.
		/// </summary>
		bool used;

		protected Channel() {
			used = false;
		}

		/// <summary>
		/// Returns true if this transition has not been consumed yet. With use false it only peeks
		/// and leaves the flag alone. Example: press inserted, Catch() gives true, a second Catch()
		/// gives false until the next transition.
		/// </summary>
		public bool Catch(bool use = true) {
			if (used)
				return false;
			if (use)
				used = true;
			return true;
		}

		/// <summary>
		/// Buffers only ever grow here, so the last entry is always the current state. Each entry's
		/// Time is the tick at which that state began.
		/// </summary>
		protected void Insert<T>(List<Entry<T>> buffer, T state, uint time) {
			buffer.Add(new Entry<T>(state, time));
			used = false;
		}

		/// <summary>
		/// previous counts back from the newest entry: 0 is the current state, 1 the state before
		/// the last change. previous must be below the buffer count or the index is out of range.
		/// </summary>
		protected bool Match<T, T2>(List<Entry<T>> buffer, T state, int previous, T2 comparer) where T2 : IEqualityComparer<T> {
			return comparer.Equals(state, buffer[buffer.Count - 1 - previous].State);
		}

		/// <summary>
		/// True only if the current state matches and it began at most inputBuffer ticks ago.
		/// Example: a press at tick 50 matches up to tick 60 and not at tick 61.
		/// </summary>
		protected bool MatchRecent<T, T2>(List<Entry<T>> buffer, T state, uint time, T2 comparer) where T2 : IEqualityComparer<T> {
			Entry<T> entry = buffer[buffer.Count - 1];
			return comparer.Equals(state, entry.State) && time <= entry.Time + inputBuffer;
		}

	}

	/// <summary>
	/// A single on/off input. The buffer alternates Press and Release entries because Update only
	/// inserts on a change.
	/// </summary>
	protected class ButtonChannel : Channel {
		public enum State {
			Release = 0b0,
			Press = 0b1
		}

		protected struct StateComparer : IEqualityComparer<State> {
			public bool Equals(State a, State b) {
				return a == b;
			}
			public int GetHashCode(State state) {
				return (int)state;
			}
		}

		/// <summary>
		/// Release is the state reported for every channel while the manager is locked.
		/// </summary>
		public const State nullState = State.Release;

		/// <summary>
		/// Starts as Unbound and is replaced by a scheme's Bind through Rebind.
		/// </summary>
		public BinaryBinding binding;

		/// <summary>
		/// Seeded with a Release entry at tick 0 so Match and MatchRecent always have a last entry
		/// to read.
		/// </summary>
		protected List<Entry<State>> buffer;

		public ButtonChannel() {
			buffer = new List<Entry<State>>() {
				new Entry<State>(State.Release, 0)
			};

			this.binding = new Unbound();
		}

		public void Rebind(BinaryBinding key) {
			this.binding = key;
		}

		/// <summary>
		/// Inserts a transition only when the binding's held state differs from the buffered state.
		/// Refresh is called afterwards so the binding can advance its own per-frame state before
		/// the next sample.
		/// </summary>
		public virtual void Update(uint time) {
			var entry = buffer[buffer.Count - 1];
			if (binding != null) {
				if (binding.Held && entry.State == State.Release)
					Insert(buffer, State.Press, time);
				if (!binding.Held && entry.State == State.Press)
					Insert(buffer, State.Release, time);
				binding.Refresh();
			}
			else
				Debug.LogError("Error: Button not bound.");
		}

		/// <summary>
		/// When locked, the buffer is ignored and only a Release query succeeds, so held buttons
		/// read as released.
		/// </summary>
		public bool Match(State state, int previous, bool locked) {
			return locked ? state == State.Release : Match(buffer, state, previous, default(StateComparer));
		}

		public bool MatchRecent(State state, uint time, bool locked) {
			return locked ? state == State.Release : MatchRecent(buffer, state, time, default(StateComparer));
		}

		public List<Entry<State>> GetBuffer() {
			return buffer;
		}

	}

	/// <summary>
	/// Plays back a recorded transition list instead of reading a binding. The binding stays the
	/// Unbound one from the base constructor.
	/// </summary>
	protected class ButtonReplay : ButtonChannel {
		private List<Entry<State>> replay;
		private int pointer = -1;

		public ButtonReplay(List<Entry<State>> replayBuffer) {
			replay = replayBuffer;
			pointer = 0;
		}

		public override void Update(uint time) {
			// Catches up on every recorded entry whose time has been reached, inserting it with
			// its recorded tick rather than the current one. This keeps MatchRecent windows
			// identical to the recording even if samples were skipped.
			while (pointer < replay.Count && time >= replay[pointer].Time) {
				this.Insert(buffer, replay[pointer].State, replay[pointer].Time);
				pointer++;
			}
		}
	}

	/// <summary>
	/// A two-way input driven by a negative and a positive binding. It resolves to one of Release,
	/// Positive or Negative.
	/// </summary>
	protected class AxisChannel : Channel {
		public enum State {
			Release = 0b00,
			Positive = 0b01,
			Negative = 0b10
		}

		protected struct StateComparer : IEqualityComparer<State> {
			public bool Equals(State a, State b) {
				return a == b;
			}
			public int GetHashCode(State state) {
				return (int)state;
			}
		}

		public const State nullState = State.Release;

		public BinaryBinding positive;
		public BinaryBinding negative;

		protected List<Entry<State>> buffer;


		public AxisChannel() {
			buffer = new List<Entry<State>>() {
				new Entry<State>(State.Release, 0)
			};

			positive = new Unbound();
			negative = new Unbound();
		}

		public void Rebind(BinaryBinding negative, BinaryBinding positive) {
			this.positive = positive;
			this.negative = negative;
		}

		/// <summary>
		/// State machine on the current state. From Release, positive wins if both are held. While
		/// one direction is active, a fresh press of the other takes over at once. When the active
		/// side is let go, the axis falls back to the other side if it is still held, otherwise to
		/// Release.
		/// </summary>
		public virtual void Update(uint time) {
			var entry = buffer[buffer.Count - 1];
			if (positive != null && negative != null) {
				switch (entry.State) {
					case State.Release:
						if (positive.Held)
							Insert(buffer, State.Positive, time);
						else if (negative.Held)
							Insert(buffer, State.Negative, time);
						break;
					case State.Positive:
						if (negative.Pressed)
							Insert(buffer, State.Negative, time);
						else if (!positive.Held) {
							// Example: the axis is Positive with both held; releasing positive
							// moves the axis to Negative instead of Release.
							Insert(buffer, negative.Held ? State.Negative : State.Release, time);
						}
						break;
					case State.Negative:
						if (positive.Pressed)
							Insert(buffer, State.Positive, time);
						else if (!negative.Held) {
							Insert(buffer, positive.Held ? State.Positive : State.Release, time);
						}
						break;
				}

				positive.Refresh();
				negative.Refresh();

			}
			else
				Debug.LogError("Error: Axis not bound.");
		}

		public bool Match(State state, int previous, bool locked) {
			return locked ? state == State.Release : Match(buffer, state, previous, default(StateComparer));
		}

		public bool MatchRecent(State state, uint time, bool locked) {
			return locked ? state == State.Release : MatchRecent(buffer, state, time, default(StateComparer));
		}

		public List<Entry<State>> GetBuffer() {
			return buffer;
		}

	}

	/// <summary>
	/// Axis counterpart of ButtonReplay, with the same catch-up loop over recorded entries.
	/// </summary>
	protected class AxisReplay : AxisChannel {
		private List<Entry<State>> replay;
		private int pointer = -1;

		public AxisReplay(List<Entry<State>> replayBuffer) {
			replay = replayBuffer;
			pointer = 0;
		}

		public override void Update(uint time) {
			while (pointer < replay.Count && time >= replay[pointer].Time) {
				this.Insert(buffer, replay[pointer].State, replay[pointer].Time);
				pointer++;
			}
		}
	}

	/// <summary>
	/// A control scheme for one peripheral. Bind assigns its bindings onto the existing channels
	/// rather than creating new ones.
	/// </summary>
	protected interface IScheme {
		string Name { get; }

		void Bind(Dictionary<TKey, ButtonChannel> buttons, Dictionary<TAxis, AxisChannel> axes);
	}

	public bool Locked {
		get { return locked; }
		set { locked = value; }
	}

	public bool IsReplay {
		get { return isReplay; }
	}

	/// <summary>
	/// Field initialisers run before Awake, which replaces these dictionaries in
	/// InitializeChannels.
	/// </summary>
	protected Dictionary<TKey, ButtonChannel> buttons = new Dictionary<TKey, ButtonChannel>(default(KeyComparer));
	protected Dictionary<TAxis, AxisChannel> axes = new Dictionary<TAxis, AxisChannel>(default(AxisComparer));


	/// <summary>
	/// Cleared after each sampling pass in InputFixedUpdate and set again by InputUpdate. This
	/// limits sampling to once per InputUpdate call.
	/// </summary>
	private bool updateReady = true;
	private bool locked = false;
	/// <summary>
	/// Tick counter used as every entry's Time. It starts at 1 so the tick-0 seed entries come
	/// first.
	/// </summary>
	private uint timeCount = 0;
	private const int inputBuffer = 10; // number of frames in which we accept input again after single frame action

	private bool isReplay = false;
	private bool isChanging = false;

	/// <summary>
	/// Maps each peripheral to its scheme. It must be set before InitializeChannels runs, because
	/// SetupControls indexes it.
	/// </summary>
	private Dictionary<Peripheral, IScheme> cs;
	protected Dictionary<Peripheral, IScheme> currentSetup {
		get {
			return cs;
		}

		set {
			cs = value;
		}
	}

	protected abstract int ToInt(TKey key);
	protected abstract int ToInt(TAxis axis);

	protected abstract TKey ToKey(int key);
	protected abstract TAxis ToAxis(int axis);

	protected abstract Dictionary<Peripheral, IScheme> DefaultSetup();

	protected System.Array AllKeys {
		get {
			return Enum.GetValues(typeof(TKey));
		}
	}
	protected System.Array AllAxes {
		get {
			return Enum.GetValues(typeof(TAxis));
		}
	}

	public Peripheral CurrentPeripheral {
		get;
		private set;
	}

	/// <summary>
	/// Reports Keyboard for any scheme whose name contains "keyboard" (case-sensitive), even if the
	/// peripheral value differs. Throws if the current peripheral has no scheme.
	/// </summary>
	public Peripheral DisplayPeripheral
	{
		get
		{
			
			if(currentSetup[CurrentPeripheral].Name.Contains("keyboard"))
				return Peripheral.Keyboard;

			return CurrentPeripheral;
		}
	}

	/// <summary>
	/// The order matters: currentSetup first, because InitializeChannels binds the keyboard scheme
	/// immediately. The subclass hook InputAwake runs last, once channels exist.
	/// </summary>
	protected void Awake() {
		Debug.logger.logEnabled = true;
		currentSetup = DefaultSetup();

		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 60;
		GamepadManager.SetControllerType(null);

		timeCount = 1;
		InitializeChannels();
		StartCoroutine(JoystickCoroutine());
		InputAwake();
	}

	protected void InputRestart() {
		updateReady = true;
		// The counter restarts at 1 while the buffers are reseeded at 0, as in Awake, so the seed
		// entry comes strictly before any real input.
		timeCount = 1;

		// Indexes by every enum value, which relies on InitializeChannels having created a channel
		// for each one.
		foreach (var key in AllKeys) {
			buttons[(TKey)key].GetBuffer().Clear();
			buttons[(TKey)key].GetBuffer().Add(new Entry<ButtonChannel.State>(ButtonChannel.State.Release, 0));
		}

		foreach (var axis in AllAxes) {
			axes[(TAxis)axis].GetBuffer().Clear();
			axes[(TAxis)axis].GetBuffer().Add(new Entry<AxisChannel.State>(AxisChannel.State.Release, 0));
		}
	}

	protected void Start() {
		InputStart();
	}

	protected virtual void InputStart() {
		
	}

	protected virtual void InputAwake() {
	}

	/// <summary>
	/// Re-arms sampling for the next fixed tick. While isChanging is set, it waits for a key event
	/// instead.
	/// </summary>
	protected void InputUpdate() {
		if (isChanging) {
			ChangeKeyCheck();
		}
		if (updateReady == false) {
			updateReady = true;
		}
	}

	protected void InputLateUpdate() {

	}

	/// <summary>
	/// The counter advances on every call, even when sampling is skipped, so entry times count
	/// fixed ticks rather than samples.
	/// </summary>
	protected void InputFixedUpdate() {
		if (updateReady == true && !isChanging) {

			foreach (KeyValuePair<TKey, ButtonChannel> pair in buttons) {
				pair.Value.Update(timeCount);
			}

			foreach (KeyValuePair<TAxis, AxisChannel> pair in axes) {
				pair.Value.Update(timeCount);
			}
			// In replay mode the flag stays set, so the replay channels advance on every fixed
			// tick.
			if(!isReplay)
				updateReady = false;
		}
		timeCount++;
	}

	/// <summary>
	/// An empty joystick name selects the keyboard. Controller types other than Xbox and PS4 leave
	/// the current setup unchanged. Without forceRebind, nothing is rebound while the peripheral
	/// stays the same.
	/// </summary>
	protected void UpdateJoysticks(bool forceRebind = false) {
		var joystick = GamepadManager.GetJoystick();
		GamepadManager.SetControllerType(joystick);

		if(joystick == "")
		{
			SetupControls(Peripheral.Keyboard, forceRebind);
		}
		else
		{
			switch (GamepadManager.controllerType) {
				case GamepadManager.ControllerType.Xbox:
					SetupControls(Peripheral.XBox, forceRebind);
					break;
				case GamepadManager.ControllerType.PS4:
					SetupControls(Peripheral.PS4, forceRebind);
					break;
			};
		}
	}

	/// <summary>
	/// Polls forever at one-second intervals for as long as the component's coroutines run.
	/// </summary>
	IEnumerator JoystickCoroutine() {
		while (true) {
			UpdateJoysticks();
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Creates one channel for every enum value, then force-binds the keyboard scheme. Both enums
	/// need at least one value: with empty dictionaries, SetupControls calls back here.
	/// </summary>
	private void InitializeChannels() {
		buttons = new Dictionary<TKey, ButtonChannel>(default(KeyComparer));
		axes = new Dictionary<TAxis, AxisChannel>(default(AxisComparer));

		foreach (TKey key in AllKeys) {
			buttons.Add(key, new ButtonChannel());
		}

		foreach (TAxis axis in AllAxes) {
			axes.Add(axis, new AxisChannel());
		}

		SetupControls(Peripheral.Keyboard, true);
	}

	/// <summary>
	/// Rebinds only on a peripheral change or when forced. It then refreshes the on-screen hints:
	/// tutorial sprites, PeripheralToggle objects in the active scene, and the controls menu names.
	/// </summary>
	private void SetupControls(Peripheral scheme, bool forceRebind = false) {


		if (buttons == null || axes == null || buttons.Count == 0 || axes.Count == 0) {
			InitializeChannels();
			return;
		}

		if (CurrentPeripheral != scheme || forceRebind) {
			currentSetup[scheme].Bind(buttons, axes);
			// Must be set before the icon updates below, because DisplayPeripheral reads it.
			CurrentPeripheral = scheme;

			//Tutorial Icons
			GameObject tutorialIconCanvas = GameObject.Find("Tuts Xbox");
			if (tutorialIconCanvas != null)
			{
				ToggleTutorialIcon(tutorialIconCanvas.transform, DisplayPeripheral != Peripheral.Keyboard && GamepadManager.controllerType == GamepadManager.ControllerType.Xbox);
			}

			tutorialIconCanvas = GameObject.Find("Tuts Other Controller");
			if (tutorialIconCanvas != null)
			{
				ToggleTutorialIcon(tutorialIconCanvas.transform, DisplayPeripheral != Peripheral.Keyboard && GamepadManager.controllerType == GamepadManager.ControllerType.PS4);
			}

			tutorialIconCanvas = GameObject.Find("Tuts Keyboard");
			if (tutorialIconCanvas != null)
			{
				ToggleTutorialIcon(tutorialIconCanvas.transform, DisplayPeripheral == Peripheral.Keyboard);
			}

			//This call assures that peripherals are toggled correctly in all active scenes
			//This works with buttons and sprites
			var toggles = GameObject.FindObjectsOfType<PeripheralToggle>();
			foreach (PeripheralToggle toggle in toggles) {
				if (toggle.gameObject.scene == SceneManager.GetActiveScene()) {
					toggle.Detect(DisplayPeripheral);
				}
			}

			ValviRio.KingsBird.UI.ControlsMenu.UpdateNames();
		}
	}

	/// <summary>
	/// Recursively enables or disables every SpriteRenderer in the hierarchy below and including
	/// this transform.
	/// </summary>
	private void ToggleTutorialIcon(Transform transform, bool show)
	{	
		if (transform.GetComponent<SpriteRenderer>())
		{
			transform.GetComponent<SpriteRenderer>().enabled = show;
		}

		for (int i = 0; i < transform.childCount; i++)
		{
			ToggleTutorialIcon(transform.GetChild(i), show);
		}
	}

	#region COMMANDS
	/// <summary>
	/// Consumes the first key event seen and leaves key-change mode, which lets InputFixedUpdate
	/// sample again.
	/// </summary>
	private void ChangeKeyCheck() {
		Event e = Event.current;
		if (e.isKey) {
			e.Use();
			isChanging = false;
		}
	}

	#endregion

	public bool IsGamePad() {
		return !(CurrentPeripheral == Peripheral.Keyboard);
	}

	public bool IsPressed(TKey key, int previous = 0) {
		return buttons[key].Match(ButtonChannel.State.Press, previous, locked);
	}
	public bool IsReleased(TKey key, int previous = 0) {
		return buttons[key].Match(ButtonChannel.State.Release, previous, locked);
	}
	/// <summary>
	/// The window is measured from the current tick, so a press stays "recent" for inputBuffer
	/// ticks after it was sampled.
	/// </summary>
	public bool IsPressedRecent(TKey key) {
		return buttons[key].MatchRecent(ButtonChannel.State.Press, timeCount, locked);
	}
	public bool IsReleasedRecent(TKey key) {
		return buttons[key].MatchRecent(ButtonChannel.State.Release, timeCount, locked);
	}
	/// <summary>
	/// Lets one consumer claim a press. Other callers get false until the channel records its next
	/// transition.
	/// </summary>
	public bool Catch(TKey key, bool use = true) {
		return buttons[key].Catch(use);
	}


	public bool IsPositive(TAxis axis, int previous = 0) {
		return axes[axis].Match(AxisChannel.State.Positive, previous, locked);
	}
	public bool IsNegative(TAxis axis, int previous = 0) {
		return axes[axis].Match(AxisChannel.State.Negative, previous, locked);
	}
	public bool IsReleased(TAxis axis, int previous = 0) {
		return axes[axis].Match(AxisChannel.State.Release, previous, locked);
	}
	public bool IsPositiveRecent(TAxis axis) {
		return axes[axis].MatchRecent(AxisChannel.State.Positive, timeCount, locked);
	}
	public bool IsNegativeRecent(TAxis axis) {
		return axes[axis].MatchRecent(AxisChannel.State.Negative, timeCount, locked);
	}
	public bool IsReleasedRecent(TAxis axis) {
		return axes[axis].MatchRecent(AxisChannel.State.Release, timeCount, locked);
	}
	public bool Catch(TAxis axis, bool use = true) {
		return axes[axis].Catch(use);
	}

	/// <summary>
	/// Same as IsReleased but ignores the lock, so it shows the real axis state while input is
	/// locked.
	/// </summary>
	public bool IsReleasedBypass(TAxis axis, int previous = 0) {
		return axes[axis].Match(AxisChannel.State.Release, previous, false);
	}

	/// <summary>
	/// Returns the binding itself if it is a ForcibleKey, else the first ForcibleKey inside a
	/// MultiBinaryBinding, else null.
	/// </summary>
	protected ForcibleKey GetForcible(TKey key) {
		var binding = buttons[key].binding;
		return (binding as ForcibleKey) ?? (binding as MultiBinaryBinding)?.Bindings.Select(x => x as ForcibleKey).FirstOrDefault(x => x != null);
	}

	public bool HasForcible(TKey key) {
		return GetForcible(key) != null;
	}

	public void SetForcible(TKey key, bool value) {
		ForcibleKey forcible = GetForcible(key);
		if (forcible != null) {
			forcible.SetState = value;
		}
	}

	public void ToggleMovementLocked(bool doLock) {
		Locked = doLock;
	}

	/// <summary>
	/// Empty or null binding names are shown as "-".
	/// </summary>
	public string KeyBindingName(TKey key) {
		string read = buttons[key].binding.Name;
		read = string.IsNullOrEmpty(read) ? "-" : read;
		return read;
	}
	public string AxisBindingName(TAxis axis, bool positive) {
		string readpo = axes[axis].positive.Name;
		string readne = axes[axis].negative.Name;
		return positive ? string.IsNullOrEmpty(readpo) ? "-" : readpo : string.IsNullOrEmpty(readne) ? "-" : readne;
	}

	/// <summary>
	/// Order: every key binding, then every axis's negative binding, then every axis's positive
	/// binding.
	/// </summary>
	protected IEnumerable<BinaryBinding> AllBindings() {
		return EnumEnumerable<TKey>().Select(x => buttons[x].binding).Concat(EnumEnumerable<TAxis>().Select(x => axes[x].negative))
			.Concat(EnumEnumerable<TAxis>().Select(x => axes[x].positive));
	}

	/// <summary>
	/// The file is named from the scene name and the player's frame count. endTime is set 30 ticks
	/// past the current tick.
	/// </summary>
	public void SaveReplay() {
		var scene = SceneManager.GetActiveScene().name;
		Player player = MasterController.GetPlayer();
		ReplayData replay = new ReplayData((uint)LevelDataManager.LevelData);
		replay.startPosition = player.GetStartPos();
		SetBuffers(ref replay.buttonBuffers, ref replay.axisBuffers);
		replay.endTime = timeCount + 30;
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(GetReplayLocation(scene, player.framesInLevel));
		bf.Serialize(file, replay);
		file.Close();
	}

	/// <summary>
	/// Flattens each channel into a tick-to-state map keyed by ToInt of the key or axis. Null
	/// arguments get new dictionaries. Non-null ones must not already hold those keys, because Add
	/// throws.
	/// </summary>
	public void SetBuffers(ref Dictionary<int, Dictionary<uint, int>> buttonBuffer, ref Dictionary<int, Dictionary<uint, int>> axisBuffer) {
		List<TKey> keys = new List<TKey>(buttons.Keys);
		List<TAxis> axs = new List<TAxis>(axes.Keys);

		if (buttonBuffer == null)
			buttonBuffer = new Dictionary<int, Dictionary<uint, int>>();
		if (axisBuffer == null)
			axisBuffer = new Dictionary<int, Dictionary<uint, int>>();

		Dictionary<uint, int> intBuffer = new Dictionary<uint, int>();
		foreach (TKey key in keys) {
			List<Entry<ButtonChannel.State>> buffer = buttons[key].GetBuffer();
			for (int i = 0; i < buffer.Count; i++) {
				// When two entries share a tick, the error is logged and the later state wins.
				// Example: (0, Release), (0, Release), (12, Press) becomes {0: 0, 12: 1}.
				if (intBuffer.ContainsKey(buffer[i].Time)) {
					Debug.LogError("Replay buffer of key " + key.ToString() + " contains multiple entries with time: " + buffer[i].Time);
					intBuffer[buffer[i].Time] = (int)buffer[i].State;
				}
				else {
					intBuffer.Add(buffer[i].Time, (int)buffer[i].State);
				}
			}

			buttonBuffer.Add(ToInt(key), intBuffer);
			intBuffer = new Dictionary<uint, int>();
		}

		intBuffer = new Dictionary<uint, int>();
		
		foreach (TAxis axis in axs) {
			List<Entry<AxisChannel.State>> buffer = axes[axis].GetBuffer();
			for (int i = 0; i < buffer.Count; i++) {
				if (intBuffer.ContainsKey(buffer[i].Time)) {
					Debug.LogError("Replay buffer of axis " + axis.ToString() + " contains multiple entries with time: " + buffer[i].Time);
					intBuffer[buffer[i].Time] = (int)buffer[i].State;
				}
				else {
					intBuffer.Add(buffer[i].Time, (int)buffer[i].State);
				}
			}

			axisBuffer.Add(ToInt(axis), intBuffer);
			intBuffer = new Dictionary<uint, int>();
		}

	}
	
	static string GetReplayLocation(string sceneName, float time) {
		var saveDir = "Assets/Replays";
		if (!Directory.Exists(saveDir)) {
			Directory.CreateDirectory(saveDir);
		}
		return saveDir + "/" + sceneName + " Time-" + time  + ".replay";
	}

	/// <summary>
	/// Replaces each recorded channel with a replay channel built from its map. Channels missing
	/// from the replay keep their live bindings. Playback follows the order in which the dictionary
	/// enumerates the ticks.
	/// </summary>
	public void LoadReplayBuffers(ReplayData replay) {
		isReplay = true;
		foreach (int buttonKey in replay.buttonBuffers.Keys) {
			List<Entry<ButtonChannel.State>> replayBuffer = new List<Entry<ButtonChannel.State>>();
			foreach (uint time in replay.buttonBuffers[buttonKey].Keys) {
				Entry<ButtonChannel.State> entry =
					new Entry<ButtonChannel.State>((ButtonChannel.State)replay.buttonBuffers[buttonKey][time], time);
				replayBuffer.Add(entry);
			}

			buttons[ToKey(buttonKey)] = new ButtonReplay(replayBuffer);
		}

		foreach (int axisKey in replay.axisBuffers.Keys) {
			List<Entry<AxisChannel.State>> replayBuffer = new List<Entry<AxisChannel.State>>();
			foreach (uint time in replay.axisBuffers[axisKey].Keys) {
				Entry<AxisChannel.State> entry =
					new Entry<AxisChannel.State>((AxisChannel.State)replay.axisBuffers[axisKey][time], time);
				replayBuffer.Add(entry);
			}

			axes[ToAxis(axisKey)] = new AxisReplay(replayBuffer);
		}
	}

	public void ResetAfterReplay() {
		ReplayController.NoLongerReplay();
		SceneManager.LoadScene(0);
	}

	#region GIZMOS

	/// <summary>
	/// Draws one row of bars per key, followed by one row per axis. Each bar spans from a state's
	/// start tick to the next change. The last bar runs to the current tick.
	/// </summary>
	private void OnDrawGizmosSelected() {
		if (Application.isPlaying) {
			var keys = AllKeys.Cast<TKey>().ToArray();
			for (int i = 0; i < keys.Length; i++) {
				TKey key = keys[i];
				List<Entry<ButtonChannel.State>> buffer = buttons[key].GetBuffer();
				if (buffer.Count >= 2) {
					for (int j = 0; j < buffer.Count - 1; j++) {
						switch (buffer[j].State) {
							case ButtonChannel.State.Press:
								Gizmos.color = Color.red * 2;
								break;
							case ButtonChannel.State.Release:
								Gizmos.color = Color.white * 2;
								break;
						}

						// Row i sits at height i * 100. Colours: white for released, red for
						// pressed or negative, blue for positive.
						DrawBar(buffer[j].Time, buffer[j + 1].Time, i);
					}
				}

				switch (buffer[buffer.Count - 1].State) {
					case ButtonChannel.State.Press:
						Gizmos.color = Color.red * 2;
						break;
					case ButtonChannel.State.Release:
						Gizmos.color = Color.white * 2;
						break;
				}

				DrawBar(buffer[buffer.Count - 1].Time, timeCount, i);
			}
			var axs = AllAxes.Cast<TAxis>().ToArray();
			for (int i = 0; i < axs.Length; i++) {
				TAxis axis = axs[i];
				List<Entry<AxisChannel.State>> buffer = axes[axis].GetBuffer();
				if (buffer.Count >= 2) {
					for (int j = 0; j < buffer.Count - 1; j++) {
						switch (buffer[j].State) {
							case AxisChannel.State.Negative:
								Gizmos.color = Color.red * 2;
								break;
							case AxisChannel.State.Positive:
								Gizmos.color = Color.blue * 2;
								break;
							case AxisChannel.State.Release:
								Gizmos.color = Color.white * 2;
								break;
						}

						DrawBar(buffer[j].Time, buffer[j + 1].Time, i + keys.Length);
					}
				}

				switch (buffer[buffer.Count - 1].State) {
					case AxisChannel.State.Negative:
						Gizmos.color = Color.red * 2;
						break;
					case AxisChannel.State.Positive:
						Gizmos.color = Color.blue * 2;
						break;
					case AxisChannel.State.Release:
						Gizmos.color = Color.white * 2;
						break;
				}

				DrawBar(buffer[buffer.Count - 1].Time, timeCount, i + keys.Length);

			}
		}
	}

	/// <summary>
	/// Scales a unit cube offset by half its width, so the bar starts exactly at tick a. Its width
	/// of b - a - 0.2 leaves a small gap before the next bar. Example: a = 10, b = 15 covers x 10
	/// to 14.8, and is 80 high. The previous gizmo matrix is restored afterwards.
	/// </summary>
	private void DrawBar(uint a, uint b, int ypos) {
		Matrix4x4 gizmos = Gizmos.matrix;
		Gizmos.matrix = Matrix4x4.TRS(transform.position + new Vector3(a, ypos * 100, 0), Quaternion.identity, new Vector3(b - a - 0.2f, 80, 0));
		Gizmos.DrawCube(new Vector3(0.5f, 0, 0), new Vector3(1, 1, 1));
		Gizmos.matrix = gizmos;
	}

	#endregion
}
