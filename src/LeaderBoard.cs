/*
 * Drives a slide-in leaderboard panel for the current level, with an any-percent board and a
 * 100-percent board. Showing the panel asks ScoreManager, through callbacks, for each board's top
 * ten and for the rows around the player's own score. Each result is cached per board, so
 * switching boards repaints the rows without a new request. Rows are written only while the panel
 * is open on the matching board; the other board only fills its cache. UpdateLevel must set the
 * scene node before the panel is shown or paged. LeaderboardEntryUI rows call back into the
 * singleton to switch boards and to page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using RestSharp;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LeaderBoard : MonoBehaviour {
	public static LeaderBoard Singleton
	{
		get
		{
			// When no instance has been stored yet, this looks up the GameObject named
			// Leaderboard; the result stays null if that object does not exist.
			if (singleton == null) {
				var go = GameObject.Find ("Leaderboard");
				if (go != null) {
					singleton = go.GetComponent<LeaderBoard>();
				}
			}
			return singleton;
		}
		set
		{
			singleton = value;
		}
	}
	private static LeaderBoard singleton;

	/// <summary>
	/// While this is true, Update ignores the Leaderboard key.
	/// </summary>
	public static bool localReplayMode = true;

	/*** UI ***/

	public Text levelName;
	public List<LeaderboardEntryUI> top10;
	public List<LeaderboardEntryUI> close5;
	public GameObject boardType100;
	public GameObject boardTypeAny;
	public GameObject loadingTop10;
	public GameObject loadingClose5;

	/*** MOVING UI ***/

	const float moveSpeed = 20;

	/// <summary>
	/// Per-board caches filled by ShowTop10 and LoadClose5, which ToggleBoardType reads to repaint
	/// rows; each is null until its first load.
	/// </summary>
	LeaderboardEntry[] top10EntriesAny;
	LeaderboardEntry[] top10Entries100;
	LeaderboardEntry[] close5EntriesAny;
	LeaderboardEntry[] close5Entries100;

	float visibleX;
	float hiddenX;
	bool visible = false;
	float XPosition
	{
		get { return rectTransform.anchoredPosition.x; }
		set { rectTransform.anchoredPosition = new Vector2(value, rectTransform.anchoredPosition.y); }
	}

	RectTransform rectTransform;
	SceneNode currentSceneNode;

	void Start () {
		LeaderBoard.Singleton = this;

		rectTransform = GetComponent<RectTransform>();

		// The panel sits at minus half its width when shown and at plus half when hidden; a width
		// of 400 gives -200 and 200.
		var halfWidth = rectTransform.sizeDelta.x / 2;
		visibleX = -halfWidth;
		hiddenX = halfWidth;

		XPosition = hiddenX;
		visible = false;
	}

	void FixedUpdate() {
		// Each fixed step moves a tenth of the remaining distance, so going from 200 toward -200
		// the first step lands at 160 and the panel eases in.
		if (visible)
			XPosition += 0.1f * (visibleX - XPosition);
		else
			XPosition += 0.1f * (hiddenX - XPosition);
	}

	/// <summary>
	/// Fills the rows around the player's score by chaining callbacks: first the own score, then up
	/// to four scores on each side, then the rank of the first score kept. Each stage yields frames
	/// until its callback sets a flag.
	/// </summary>
	IEnumerator LoadClose5(int tableId, bool isAnyPercent)
	{
		LeaderboardEntry ownScore = default(LeaderboardEntry);
		var gotOwnScore = false;
		ScoreManager.LoadOwnScore(tableId, (LeaderboardEntry result) =>
		{
			gotOwnScore = true;
			ownScore = result;
		});
		while (!gotOwnScore)
			yield return null;

		// This is decided when the own score arrives: rows change only if the panel is open on
		// this board at that moment.
		var updateUI = visible && (isAnyPercent == boardTypeAny.activeInHierarchy);
		if (ownScore.value == 0)	// 0 will not have a rank
		{
			// A zero value empties this board's cache and rows and ends the coroutine.
			if (isAnyPercent)
				close5EntriesAny = new LeaderboardEntry[0];
			else
				close5Entries100 = new LeaderboardEntry[0];

			if (updateUI) foreach (var entry in close5)
					entry.Entry = null;

			loadingClose5.SetActive(false);
			yield break;
		}

		var hasScoresAbove = false;
		LeaderboardEntry[] scoresAbove = new LeaderboardEntry[0];
		// Fewer frames rank better: scores better than value + 1 end with the player's own score,
		// and scores worse than its value leave it out.
		ScoreManager.LoadScoresAbove(tableId, ownScore.value + 1, 4, (LeaderboardEntry[] results) =>
		{
			hasScoresAbove = true;
			scoresAbove = results;
		});
		var hasScoresBelow = false;
		LeaderboardEntry[] scoresBelow = new LeaderboardEntry[0];
		ScoreManager.LoadScoresBelow(tableId, ownScore.value, 4, (LeaderboardEntry[] results) =>
		{
			hasScoresBelow = true;
			scoresBelow = results;
		});
		while (!hasScoresAbove || !hasScoresBelow)
			yield return null;

		// Keeps three scores above and fills up to five from below; when fewer than two lie below,
		// more come from above. With 4 above and 1 below, aboveToAdd is 3 + 1 = 4, which keeps all
		// four plus the one below. With 4 and 4 it is 3, which keeps scoresAbove[1..3] and two
		// from below.
		int above = scoresAbove.Length;
		int below = scoresBelow.Length;
		var entries = new List<LeaderboardEntry>();
		int preferredAbove = 3;
		int aboveToAdd = preferredAbove;
		if (below < 2)
			aboveToAdd = preferredAbove + (2 - below);
		if (above < aboveToAdd)
			aboveToAdd = above;
		for (int i = 0; i < aboveToAdd; i++)
		{
			// The offset takes the last aboveToAdd entries of scoresAbove.
			entries.Add(scoresAbove[i + (above - aboveToAdd)]);
		}
		for (int i = 0; i < below && entries.Count < 5; i++)
			entries.Add(scoresBelow[i]);

		var hasRankForClose5 = false;
		var topRank = 0;
		if (entries.Count == 0)	// nothing above, nothing below, so Close5 is empty
			hasRankForClose5 = true;
		else
		ScoreManager.GetRank(tableId, entries[0].value, (int rank) =>
		{
			hasRankForClose5 = true;
			topRank = rank;
		});
		while (!hasRankForClose5)
			yield return null;

		loadingClose5.SetActive(false);

		// A rank of zero, which includes the empty case, ends here once the loader is hidden,
		// leaving the cache and rows unchanged.
		if (topRank == 0)	// nothing for us above or below
			yield break;

		var close5Entries = new List<LeaderboardEntry>();

		// The panel must still be open, but the board check is the one made earlier.
		updateUI = visible && updateUI;

		for (int i = 0; i < close5.Count; i++)
		{
			if (i < entries.Count)
			{
				var entry = entries[i];

				// Ranks count up from the first score kept, so a first rank of 42 numbers the rows
				// 42 to 46.
				entry.rank = topRank + i;
				close5Entries.Add(entry);

				if (updateUI)
					close5[i].Entry = entry;
			}
			else
			{
				if (updateUI)
					close5[i].Entry = null;
			}
		}

		if (isAnyPercent)
			close5EntriesAny = close5Entries.ToArray();
		else
			close5Entries100 = close5Entries.ToArray();
	}

	/// <summary>
	/// Loads the top 10 of one board, or the page of scores below or above the given value, into
	/// that board's cache, and into the rows when the panel is open on it; with close5 it also
	/// starts LoadClose5. The rows are ranked from the rank of the page's first score.
	/// </summary>
	public void UpdateScores(bool isAnyPercent, int? below = null, int? above = null, bool close5 = false)
	{
		// Relies on UpdateLevel having set currentSceneNode.
		var tableId = isAnyPercent ? currentSceneNode.levelData.tableIDAnyPercent : currentSceneNode.levelData.tableID100Percent;

		loadingTop10.SetActive(true);
		Action<LeaderboardEntry[]> loaded = (LeaderboardEntry[] results) =>
		{
			// A null or empty page clears the board instead of asking for a rank.
			if (results == null || results.Length == 0)
			{
				ShowTop10(isAnyPercent, new LeaderboardEntry[0]);
				return;
			}
			// Only the first score's rank is fetched and the rest follow by position, so rank 11
			// numbers a ten-row page 11 to 20.
			ScoreManager.GetRank(tableId, results[0].value, (int rank) =>
			{
				for (int i = 0; i < results.Length; i++)
					results[i].rank = rank + i;
				ShowTop10(isAnyPercent, results);
			});
		};
		// A page holds as many scores as there are top10 rows; below wins over above when both are
		// given.
		if (below.HasValue)
			ScoreManager.LoadScoresBelow(tableId, below.Value, top10.Count, loaded);
		else if (above.HasValue)
			ScoreManager.LoadScoresAbove(tableId, above.Value, top10.Count, loaded);
		else
			ScoreManager.LoadTop10(tableId, loaded);

		if (close5)
		{
			loadingClose5.SetActive(true);
			StartCoroutine(LoadClose5(tableId, isAnyPercent));
		}
	}

	/// <summary>
	/// Always stores the page in the board's cache, but writes rows and hides the loader only when
	/// the panel is open on that board. Rows past the end of the page are emptied.
	/// </summary>
	void ShowTop10(bool isAnyPercent, LeaderboardEntry[] entries)
	{
		if (isAnyPercent)
			top10EntriesAny = entries;
		else
			top10Entries100 = entries;

		if (!visible || isAnyPercent != boardTypeAny.activeInHierarchy)
			return;
		loadingTop10.SetActive(false);
		for (int i = 0; i < top10.Count; i++)
			top10[i].Entry = i < entries.Length ? entries[i] : (LeaderboardEntry?)null;
	}

	/// <summary>
	/// Opens the panel when it is hidden; when it is shown, both branches close it.
	/// </summary>
	public void ToggleVisible()
	{
		if(!visible)
		{
			ToggleVisible(true);
		}
		else
		{
			if (EventSystem.current.currentSelectedGameObject.transform.parent == transform.Find("Top10"))
				ToggleVisible(false);
			else
				ToggleVisible(false);
		}
	}

	/// <summary>
	/// A level has a 100-percent board only when it has collectibirds.
	/// </summary>
	bool Has100Leaderboard()
	{
		return currentSceneNode.levelData.collectibirds > 0;
	}

	public void ToggleVisible(bool show)
	{
		// Showing also shows the cursor, locks the player, turns on menu input and makes the
		// canvas group interactable; hiding reverses each of these.
		visible = show;
		Cursor.visible = show;
		MasterController.GetPlayer().TogglePlayerLock(show);
		MenuInputModuleUpdater.Enabled = show;
		GetComponentInParent<CanvasGroup>().interactable = show;
		LevelInfoPanel.Singleton.UpdateButtons(show);

		if (visible)
		{
			// Falls back to the any-percent board when the 100-percent one is active but the level
			// has none.
			if (!boardTypeAny.activeInHierarchy && !Has100Leaderboard())
			{
				ToggleBoardType(true);
			}
			// Both boards are requested, so the inactive board's cache is ready when
			// ToggleBoardType switches to it.
			singleton.UpdateScores(true, null, null, true);
			singleton.UpdateScores(false, null, null, true);
			EventSystem.current.SetSelectedGameObject(top10[0].gameObject);
		}
		else
		{
			loadingTop10.SetActive(false);
			loadingClose5.SetActive(false);
			// Only the top ten rows are cleared; close-five rows keep their entries until the next
			// load.
			ClearAll();
		}
	}

	public static void UpdateLevel(SceneNode node)
	{
		// Reads the stored singleton field, so an instance must have run Start or been found
		// through Singleton first. The node is stored even when it has no leaderboard, and the
		// title is set only when its text changes.
		singleton.currentSceneNode = node;

		if (!node.HasLeaderboard)
			return;

		var text = node.LevelName;

		if (singleton.levelName.text == text)
			return;

		LocalizationManager.Singleton.SetText(singleton.levelName, text);
	}

	public void ToggleBoardType()
	{
		ToggleBoardType(!boardTypeAny.activeInHierarchy);
	}

	public void ToggleBoardType(bool anyPercent)
	{
		// Switching to the 100-percent board is refused when the level has none.
		if (anyPercent == false && !Has100Leaderboard())
		{
			//Any% leaderboard, no 100% towns (ie ugloople)
			return;
		}

		boardTypeAny.SetActive(anyPercent);
		boardType100.SetActive(!anyPercent);

		// Repaints both row sets from the chosen board's caches; a null cache leaves the rows
		// empty.
		LeaderboardEntry[] entries;
		if (anyPercent)
			entries = top10EntriesAny;
		else
			entries = top10Entries100;

		for (int i = 0; i < top10.Count; i++)
		{
			if (entries != null && i < entries.Length)
				top10[i].Entry = entries[i];
			else
				top10[i].Entry = null;
		}

		if (anyPercent)
			entries = close5EntriesAny;
		else
			entries = close5Entries100;

		for (int i = 0; i < close5.Count; i++)
		{
			if (entries != null && i < entries.Length)
				close5[i].Entry = entries[i];
			else
				close5[i].Entry = null;
		}
	}

	/// <summary>
	/// Pages the top ten of both boards at once, then selects the row holding the score the user
	/// moved from. If no row holds it, the first row is selected when paging down and the last row
	/// when paging up.
	/// </summary>
	public void LoadLeaderboardPage(LeaderboardEntry score, bool below)
	{
		if (below)
		{
			// Asks for scores below the last row of each board. A board whose top10 cache is null
			// or empty has no page to go on from and is left as it is.
			if (top10EntriesAny != null && top10EntriesAny.Length > 0)
				UpdateScores(true, top10EntriesAny.Last().value - 1);
			if (top10Entries100 != null && top10Entries100.Length > 0)
				UpdateScores(false, top10Entries100.Last().value - 1);
			// Scores arrive through callbacks, so at this point the rows may still show the old
			// page.
			var newTop10Entry = top10.FirstOrDefault((x) => x.Entry.HasValue && x.Entry.Value.Equals(score) && !close5.Contains(x));
			if (newTop10Entry == null)
				newTop10Entry = top10[0];
			EventSystem.current.SetSelectedGameObject(newTop10Entry.gameObject);
		}
		else
		{
			// Paging up stops at the top of the board.
			if (top10[0].Entry.Value.rank == 1)
				return;
			// A score within the top ten reloads the top ten itself instead of a page above it.
			if (score.rank <= 10)
			{
				UpdateScores(true);
				UpdateScores(false);
			}
			else
			{
				if (top10EntriesAny != null && top10EntriesAny.Length > 0)
					UpdateScores(true, above: top10EntriesAny.First().value + 1);
				if (top10Entries100 != null && top10Entries100.Length > 0)
					UpdateScores(false, above: top10Entries100.First().value + 1);
			}
			var newTop10Entry = top10.FirstOrDefault((x) => x.Entry.HasValue && x.Entry.Value.Equals(score) && !close5.Contains(x));
			if (newTop10Entry == null)
				newTop10Entry = top10[top10.Count - 1];
			EventSystem.current.SetSelectedGameObject(newTop10Entry.gameObject);
		}
	}

	void ClearAll(bool clearClose5 = false)
	{
		foreach (var entryUI in top10)
			entryUI.Entry = null;
		if (clearClose5)
			foreach (var entryUI in close5)
				entryUI.Entry = null;
	}

	// Update is called once per frame
	void Update() {
		// Runs only while the level info display is up for a level that has a leaderboard.
		if (LevelInfoDisplay.uiDisplay == null || !LevelInfoDisplay.uiDisplay.activeInHierarchy || currentSceneNode == null || !currentSceneNode.HasLeaderboard)
			return;

		if (!localReplayMode && MenuInputManager.Instance.IsPressedRecent(MenuInputManager.Key.Leaderboard) && MenuInputManager.Instance.Catch(MenuInputManager.Key.Leaderboard))
			ToggleVisible();

		if (visible)
		{
			if (EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.HasComponent<LeaderboardEntryUI>())
				EventSystem.current.SetSelectedGameObject(top10[0].gameObject);

			if (top10.Any((x) => x.Entry.HasValue))
			{
				// Mouse wheel movement is sent as an Up or Down move to the selected row, so
				// LeaderboardEntryUI.OnMove pages the board when that row is at either end.
				if (Input.mouseScrollDelta.y > 0)
				{
					ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, new AxisEventData(EventSystem.current) { moveDir = MoveDirection.Up }, ExecuteEvents.moveHandler);
				}
				else if (Input.mouseScrollDelta.y < 0)
				{
					ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, new AxisEventData(EventSystem.current) { moveDir = MoveDirection.Down }, ExecuteEvents.moveHandler);
				}
			}
		}
	}
}
