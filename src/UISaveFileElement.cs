/*
 * Exposes a save entry's child "Name" text and its "Load" and "Delete" buttons, found by child
 * name on each access.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISaveFileElement : MonoBehaviour {
	public string Name {
		set {
			transform.Find("Name").GetComponent<Text>().text = value;
		}
	}
	public Button Load {
		get {
			return transform.Find("Load").GetComponent<Button>();
		}
	}
	public Button Delete {
		get {
			return transform.Find("Delete").GetComponent<Button>();
		}
	}
}
