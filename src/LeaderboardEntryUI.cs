/*
 * Shows one leaderboard row and reacts to it. Setting Entry fills or blanks the texts and enables
 * or disables the button. A click queues the entry's replay, and move input switches boards or
 * pages the LeaderBoard singleton at the ends of the list.
 */
using UnityEngine;
using UnityEngine.Events; using UnityEngine.EventSystems; using UnityEngine.UI;

public class LeaderboardEntryUI : MonoBehaviour, IMoveHandler
{
	public Text position;
	public Text playerName;
	public Text time;

	Color yellow = new Color(1, 1, 0.416f);

	LeaderboardEntry? entry = null;
	public LeaderboardEntry? Entry
	{
		get { return entry; }
		set
		{
			entry = value;
			if (entry.HasValue)
			{
				position.enabled = true;
				playerName.text = entry.Value.playerName;
				time.text = entry.Value.displayValue;
				// A rank of zero or less shows as #--.
				if(entry.Value.rank > 0)
					position.text = "#" + entry.Value.rank;
				else
					position.text = "#--";

				// yours is always false, so every row is white.
				var yours = false;
				Color color = yours ? yellow : Color.white;
				position.color = color;
				playerName.color = color;
				time.color = color;

				GetComponent<Button>().interactable = true;
			}
			else
			{
				position.enabled = false;
				playerName.text = string.Empty;
				time.text = string.Empty;
				GetComponent<Button>().interactable = false;
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		Entry = null;

		GetComponent<Button>().onClick.AddListener(QueueReplay);
		GetComponent<Button>().targetGraphic = transform.Find("Name").GetComponent<Graphic>();
	}

	public void QueueReplay()
	{
		if (Entry.HasValue)
		{
			// Exit level when you get the replay
			EndPoint activeEndPoint = null;
			// Takes the first end point whose condition the player meets; with none, a click does
			// nothing.
			EndPoint[] endPoints = MasterController.GetObjects().GetObjects<EndPoint>();
			foreach (EndPoint endPoint in endPoints)
			{
				if (endPoint.CollisionCondition(MasterController.GetPlayer()))
				{
					activeEndPoint = endPoint;
					break;
				}
			}

			if (activeEndPoint != null)
			{
				if (Entry.HasValue)
				{
					PlayerPip.Instance.QueueReplay(Entry.Value.replay, Entry.Value.version);
				}
				activeEndPoint.GoToNext();
			}
		}
	}

	public void OnMove(AxisEventData eventData)
	{
		// Left and right switch boards from any row, even an empty one.
		if (eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right)
		{
			LeaderBoard.Singleton.ToggleBoardType();
			eventData.Use();
		}
		else if (entry.HasValue)
		{
			// Paging fires only on the last or first sibling under the parent; clearing moveDir
			// keeps the Up check below from firing as well.
			if (eventData.moveDir == MoveDirection.Down && transform.GetSiblingIndex() == transform.parent.childCount - 1)
			{
				LeaderBoard.Singleton.LoadLeaderboardPage(entry.Value, true);
				eventData.moveDir = MoveDirection.None;
				eventData.Use();
			}
			if (eventData.moveDir == MoveDirection.Up && transform.GetSiblingIndex() == 0)
			{
				LeaderBoard.Singleton.LoadLeaderboardPage(entry.Value, false);
				eventData.moveDir = MoveDirection.None;
				eventData.Use();
			}
		}
	}
}
