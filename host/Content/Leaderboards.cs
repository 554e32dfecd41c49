using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The trace fields of the leaderboard and replay jobs: board= (while the Leaderboard is open,
    /// the board on screen, any or 100, and its Top10 rows), close= (its Close5 rows), each row
    /// "#rank,name,time" and the rows joined by ";"; replay= (whether the level's input plays a
    /// replay) and frames= (the bird's frames in the level). The panel itself is built with the
    /// persistent objects (Persistent.BuildLeaderboard).
    /// </summary>
    public static class Leaderboards
    {
        public static void Register()
        {
            Content.TraceFields.Add(("board", () => Open(board => (board.boardTypeAny.activeSelf ? "any:" : "100:") + Rows(board.top10))));
            Content.TraceFields.Add(("close", () => Open(board => Rows(board.close5))));
            Content.TraceFields.Add(("replay", () => {
                InputManager input = Object.FindObjectOfType<InputManager>();
                return input != null ? input.IsReplay.ToString() : "-";
            }));
            Content.TraceFields.Add(("frames", () => MasterController.GetPlayer() != null ? MasterController.GetPlayer().framesInLevel.ToString() : "-"));
        }

        static string Open(System.Func<LeaderBoard, string> show)
        {
            LeaderBoard board = LeaderBoard.Singleton;
            return board != null && (bool)Content.GetPrivate(board, "visible") ? show(board) : "-";
        }

        static string Rows(List<LeaderboardEntryUI> rows)
        {
            string[] shown = rows.Where(r => r.Entry.HasValue)
                .Select(r => r.position.text + "," + r.playerName.text + "," + r.time.text).ToArray();
            return shown.Length > 0 ? string.Join(";", shown) : "-";
        }
    }
}
