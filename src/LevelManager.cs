#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

//The class that keeps track of and manages tree of level-nodes
//It also serves as an entry point to loading the tree in the game management scene
[AddComponentMenu("")]
public class LevelManager : MonoBehaviour {
	static LevelManager instance;
	//current scene
	Scene activeScene;
	//Node manipulation
	Dictionary<SceneReference, SceneNode> sceneDict;

	//Gets the current level node for the scene the player is currently in
	//This is used for respawning the player when the have been killed
	public static SceneNode CurrentSceneNode { get { return (Instance!=null)?Instance.GetNode(SceneManager.GetActiveScene()):null; } }

	//Gets all nodes of this level tree
	public IEnumerable<SceneNode> GetNodes { get { return this.GetComponentsInChildrenAlternate<SceneNode>
				(); } }
	//Provides this script as an instance
	public static LevelManager Instance { get {
			if(instance==null) {
				var scene = (Scene)ManagementScene;
				if(!scene.isLoaded)
					return null; //only the management scene contains the level manager
				foreach(var go in scene.GetRootGameObjects()) {
					if(go.HasComponent<LevelManager>()) {
						instance = go.GetComponent<LevelManager>();
						break;
					}
				}
			}
			return instance;
		}
	}
	//Some references to the management scene
	public static SceneReference ManagementScene { get { return GameManagementLoader.GameManagement; } }
	//Load the management scene. This will load the exact same management scene as the one currently loaded
	public static void LoadManagement() {
		if(((Scene)ManagementScene).IsSceneInHierarchy())
			return;
		SceneManager.LoadScene(ManagementScene.Name, LoadSceneMode.Additive);
	}
	//Entry for the management scene to refresh the level manager's information
	public static void RefreshScene(bool hardRefresh = false) {
		//Force management load
		LoadManagement();
		//Refresh management
		if(Instance!=null)
			Instance.Refresh(hardRefresh);
		//Set player as active and move to another scene, if needed
		PlayerPip.Instance.RefreshAndSave();
	}
	void Refresh(bool hardRefresh = false) {
		//Get active scene before refreshing
		activeScene = SceneManager.GetActiveScene();
		//init active scene's node's children
		(GetNode((SceneReference)activeScene, true)).Refresh(hardRefresh);
		Action re = null;
		//verify that references are up to date (if defined in the editor then this step is not needed)
		re = () => {
			var childCount = transform.childCount;
			foreach(var s in GetNodes) {
				if(!s.scene.IsValid)
					s.scene = SceneReference.Verify(s.scene);
				if(s.scene.IsValid)
					foreach(var sc in (GetNode(s.scene)).EndPoints.Values)
						GetNode(sc.scene, true);	//create new node if it exists in the scenefile
			}
			if(childCount!=transform.childCount)
				re();	//re-run verification if new children were added
		};
		re();

		/*
		FORMAT
		Level1
		|-Level11a
		|-Level11b
		Level2
		|-Level21a
		|-Level21b

		This will turn into:

		Level1
		|-Level11a
		|-Level11b
		|-Level2	[this was swapped]
		  |-Level21a
		  |-Level21b [and this]
		*/
		foreach(var node in GetNodes) {
			//if scene is not active scene/player's current scene, init node and its children
			if(activeScene!=(Scene)node.scene)
				node.Refresh(hardRefresh);
			//special condition for scaffolding between forest-water-sky scenes
			if(new [] {"Forest","Water","Flying"}.Contains(node.SplitName()[0])) {
				//Nest singleton hub scenes aggresively
				if(node.EndPoints.Count==1) {
					var sp = node.EndPoints.Values.First();
					if(sp.scene.IsValid) {
						if(GetNode(node.EndPoints.Values.First().scene).EndPoints.Values.Any(x => x.scene == node.scene)
						   && node.levelData.type == SceneNode.LevelType.Level) {
							if(GetNode(node.EndPoints.Values.First().scene).levelData.type == SceneNode.LevelType.Hub) {
								//add it as a child of the only scene it points to (id est nested singleton hub)
								node.transform.SetParent(GetNode(node.EndPoints.Values.First().scene).transform);
							}
						}
					}
				}
				//connect up hubs
				if(node.levelData.type==SceneNode.LevelType.Hub) {
					var count = node.EndPoints.Values.Sum(x => x.scene.IsValid ? (GetNode(x.scene).EndPoints.Count) : 1);
					//specify what spawns: locates scene pointed by this scene 
					foreach(var sc in node.EndPoints.Values.Select(x => x.scene))
						if(sc.IsValid && GetNode(sc).levelData.type==SceneNode.LevelType.Hub && GetNode(sc).EndPoints.Count==count-node.EndPoints.Count+1 && count>node.EndPoints.Count) {
							node.transform.SetParent(GetNode(sc).transform);
							break;
						}
				}
			}
		}
		SceneNode.VerifyReferences();

		//update dictionary
		RemakeDictionary();
		//if needed, run this a single more time
		if(hardRefresh)
			Refresh(false);
	}
	void RemakeDictionary() {
		if(sceneDict==null)
			sceneDict = new Dictionary<SceneReference, SceneNode>(new PlayerPip.SceneComparer());
		else
			sceneDict.Clear();
		foreach(var node in GetNodes)
			sceneDict.Add(node.scene, node);
	}
	public SceneNode GetNode(Scene scene) {
		//this is required because solo scenes have neither reliable identifier other than Scene.path and SceneReference
		foreach(var node in GetNodes)
			if(node.scene.Matches(scene))
				return node;
		return GetNode((SceneReference)scene, false);
	}
	//Attempts to acquire node. Creates node if it doesn't exist and scene is handed to it
	public SceneNode GetNode(SceneReference scene, bool verify = false) {
		//because of the way scriptable objects behave, arbitrary undesired data gets loaded into
		//the dictionary if left alone for long enough
		if(!Application.isPlaying)
			sceneDict = null;
		else if(sceneDict==null || sceneDict.Count==0)
			RemakeDictionary();
		//fast track
		if(sceneDict!=null && sceneDict.ContainsKey(scene)) {
			return sceneDict[scene];
		}
		//search
		foreach(var node in GetNodes)
			if(node.scene.Matches(scene))
				return node;
		//verification
		scene = SceneReference.Verify(scene);
		//reject invalid condition
		if(scene==ManagementScene)
			return null;
		if(verify) {
			if(!scene.IsValid) {
				return null;
			}
			foreach(var node in GetNodes) {
				if(node.scene.Matches(scene)) {
					return node;
				}
			}
			var newNode = new GameObject(scene.Name, typeof(SceneNode)).GetComponent<SceneNode>();
			newNode.scene = scene;
			newNode.transform.SetParent(transform);
			newNode.Refresh(scene.Matches(SceneManager.GetActiveScene()));
			RemakeDictionary();

			return newNode;
		}
		return null;
	}
}
