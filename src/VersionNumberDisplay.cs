using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays the version number on the main menu.
/// </summary>
public class VersionNumberDisplay : MonoBehaviour {
	public static string VersionString { get { return Application.version; } }

	public static int VersionInt { get {
			// Each part is weighted by 100^(3-i), so "1.2.3" gives 1020300. A non-numeric part
			// throws FormatException.
			return VersionString.Split('.').Select((x, i) => Int32.Parse(x) * (int)Math.Pow(100, 3 - i)).Sum();
		}
	}
	public static int VersionLeaderboard { get { return 381273;  } }

	// Use this for initialization
	void Start () {
		GetComponent<Text>().text = VersionString;
	}

	static void SubmitVersionNumber(Action<bool, string> callback) {
	}

	public static void QueryForVersion(Action<bool> callback) {
	}
}
