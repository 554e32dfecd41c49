/*
 * Resolves and caches the management scene reference through a static loader, falling back to a
 * prefab from Resources before any instance wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("")]
public class GameManagementLoader : MonoBehaviour {
	public SceneReference gameManagement;
	public static GameManagementLoader loader;

	public static SceneReference GameManagement { get {
			if(loader == null)
				loader = Resources.Load<GameObject>("DontDestroyOnLoadObjects").GetComponent<GameManagementLoader>();
			// An invalid reference is replaced by looking up the scene at its fixed asset path.
			if(!loader.gameManagement.IsValid)
				loader.gameManagement = SceneReference.Verify((SceneReference)SceneManager.GetSceneByPath("Assets/Scenes/GameManagement.unity"));
			return loader.gameManagement;
		} set { }
	}

	void Awake() {
		loader = this;
		gameManagement = GameManagement;
	}
}
