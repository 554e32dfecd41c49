/*
 * Keeps one editor-side record per scene: which scene and entrance each exit of the scene leads
 * to, and what entrances and collectibles the scene holds. LevelData.Pull rescans the active
 * scene's objects, keeps the destinations already chosen for exits that still exist, logs what was
 * added or removed, warns about objects that are switched off, and verifies scene references.
 * Refresh calls Pull only for the node whose scene is the active one, then runs
 * TryFindDefaultDestination on each exit. That fills an empty destination from the target node's
 * data, so nodes for both scenes should be pulled first. The static Verify methods rewrite stale
 * SceneReference values held by other components.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// ExecuteInEditMode lets this component's callbacks run in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class SceneNode : MonoBehaviour
{
    #region Legacy Support
    // Legacy, serialized data - do not use
    [Serializable]
    public class LegacyLists
    {
        public List<StringVector2Pair> keys;
        public List<SceneReference> values;
    }
    #endregion
    #region Serialized Data
    /// <summary>
    /// Maps each exit, keyed by its name and position together, to a destination scene and
    /// entrance. It adds lookups by position alone or by name alone, which compare against every
    /// key in turn.
    /// </summary>
    [Serializable]
    public class EndPointDictionary : SerializableDictionary<StringVector2Pair, EndPointDestination>
    {
        public EndPointDictionary(Dictionary<StringVector2Pair, EndPointDestination> dict) : base(dict) { }

        public EndPointDictionary()
        {
        }

        /// <summary>
        /// Reading returns the scene of the first key at this exact position, or a new
        /// SceneReference when none matches. Writing changes only that first entry.
        /// </summary>
        public SceneReference this[Vector2 val]
        {
            get
            {
                foreach(var pair in this)
                {
                    if (pair.Key.val == val) return pair.Value.scene;
                }
                return new SceneReference();
            }
            set
            {
                foreach (var pair in this)
                {
                    if (pair.Key.val == val)
                    {
                        // The write goes through the EndPointDestination + SceneReference
                        // operator, so the destination entrance is kept only if the scene stays
                        // the same. Returning straight away stops the loop from going on over a
                        // dictionary that has just been changed.
                        this[pair.Key] += value;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reading returns the scene of the first key with this name. Writing updates every key
        /// with this name, so exits that share a name all get the new scene.
        /// </summary>
        public SceneReference this[string str]
        {
            get
            {
                foreach (var pair in this)
                {
                    if (pair.Key.str == str) return pair.Value.scene;
                }
                return new SceneReference();
            }
            set
            {
                // Over a copy of the keys, since each write changes the dictionary.
                foreach (var key in Keys.ToArray())
                {
                    // Same merge rule as the position setter: a change of scene clears the stored
                    // entrance.
                    if (key.str == str) this[key] += value;
                }
            }
        }
    }

    /// <summary>
    /// Names a point in a scene by its object name and position. Default struct equality compares
    /// both fields, so Contains and ContainsKey need both to match exactly.
    /// </summary>
    [Serializable]
    public struct StringVector2Pair
    {
        public string str;
        public Vector2 val;
        public StringVector2Pair(string str, Vector2 val)
        {
            this.str = str;
            this.val = val;
        }

        /// <summary>
        /// The position is printed with no decimals, then the name, as in "(10, 4): Exit".
        /// </summary>
        public override string ToString()
        {
            return val.ToString("F0") + ": " + str;
        }
    }

    [Serializable]
    public struct EndPointDestination
    {
        public SceneReference scene;
        public StringVector2Pair destination;
        /// <summary>
        /// Sets a new scene while keeping the entrance only when the scene text is unchanged.
        /// Setting scene B on an entry aimed at A's "Gate" gives B with an empty entrance, while
        /// setting A again leaves "Gate" in place.
        /// </summary>
        public static EndPointDestination operator +(EndPointDestination left, SceneReference scene)
        {
            if ((string)left.scene != (string)scene)
            {
                left.scene = scene;
                left.destination = new StringVector2Pair();
            }
            return left;
        }
        /// <summary>
        /// Replaces only the entrance and leaves the scene as it is.
        /// </summary>
        public static EndPointDestination operator +(EndPointDestination left, StringVector2Pair pair)
        {
            left.destination = pair;
            return left;
        }
        /// <summary>
        /// Starts from a scene with no chosen entrance; Pull uses this for exits that are new.
        /// </summary>
        public static explicit operator EndPointDestination(SceneReference scene)
        {
            return new EndPointDestination() { scene = scene, destination = new StringVector2Pair() };
        }
    }

    [Serializable]
    public struct LevelData
    {
        public string name;
        public LevelType type;
        public int collectibirds;
        public int totems;
        public int cageZones;
        public StringVector2Pair exceptionSpawn;
        public int totemQuota;
        public EndPointDictionary endPoints;
        public List<StringVector2Pair> entrances;

        public bool hasValue;
        /// <summary>
        /// True only when the flag is set and there is at least one exit and at least one entrance.
        /// A pulled scene that has no exits therefore still reads as having no value.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return hasValue && endPoints != null && endPoints.Count > 0 && entrances != null && entrances.Count > 0;
            }
            set
            {
                hasValue = value;
            }
        }

        public int tableIDAnyPercent;
        public int tableID100Percent;

        /// <summary>
        /// Works on a copy of the given data and returns it; the caller stores the result. It reads
        /// the active scene only.
        /// </summary>
        public static LevelData Pull(LevelData original)
        {
            var scene = SceneManager.GetActiveScene();
            var ret = original;
            ret.name = ret.name ?? string.Empty;
            string debugString = string.Empty;

            // Collectibirds
            var collectibirds = Utils.FindObjectsOfTypeIncludingInactive<Collectibird>();
            var totems = Utils.FindObjectsOfTypeIncludingInactive<Totem>();
            var cageZones = Utils.FindObjectsOfTypeIncludingInactive<CageZone>();
            // The include-inactive search can return objects from other loaded scenes, so each
            // count keeps only objects in the active scene. The stored count and the fresh count
            // both go to Utils.DebugDifference, and its return value is what gets stored.
            ret.collectibirds = Utils.DebugDifference("Collectibirds in " + scene.name + ": from {0} to {1}", original.collectibirds, collectibirds.Where(x => x.gameObject.scene == scene).Count());
            ret.totems = Utils.DebugDifference("Totems in " + scene.name + ": from {0} to {1}", original.totems, totems.Where(x => x.gameObject.scene == scene).Count());
            ret.cageZones = Utils.DebugDifference("CageZones in " + scene.name + ": from {0} to {1}", original.cageZones, cageZones.Where(x => x.gameObject.scene == scene).Count());

            ret.HasValue = true;

            // With no exits stored yet, every live EndPoint becomes an entry aimed at its
            // nextLevel, with no entrance chosen.
            if (ret.endPoints == null || ret.endPoints.Count == 0)
            {
                var allEndPoints = LevelManager.Instance.GetNode(scene).GetEndPoints();
                ret.endPoints = new EndPointDictionary(allEndPoints.ToDictionary(x => x.Self, x => (EndPointDestination)(SceneReference)x.nextLevel));
            }
            else
            {
                var allEndPoints = LevelManager.Instance.GetNode(scene).GetEndPoints().Select(x => x.Self).ToList();
                var endPoints = new EndPointDictionary();
                // A working copy of the stored exits, so that matched entries can be taken out
                // without touching ret.endPoints, which the logging below still reads.
                foreach (var pair in ret.endPoints)
                {
                    endPoints.Add(pair.Key, pair.Value);
                }

                var newData = new EndPointDictionary();

                foreach (var pair in allEndPoints.ToList())
                {
                    // An exact key match keeps the stored destination and removes that entry from
                    // the working copy, so no later exit can claim it.
                    if (endPoints.ContainsKey(pair))
                    {
                        newData.Add(pair, endPoints[pair]);
                        endPoints.Remove(pair);
                        allEndPoints.Remove(pair);
                        continue;
                    }
                    else
                    {
                        bool match = false;

                        foreach(var stored in endPoints)
                        {
                            // A stored entry matches when either its name or its position equals
                            // the live exit's. An exit that moved but kept its name keeps its
                            // destination: stored ("Exit", (10,0)) carries over to live ("Exit",
                            // (12,0)).
                            if (stored.Key.str != pair.str && stored.Key.val != pair.val) continue;
                            allEndPoints.Remove(pair);
                            newData.Add(pair, stored.Value);
                            match = true;
                            break;
                        }

                        if (match) continue;
                        // With no match at all, the exit gets an empty destination for
                        // TryFindDefaultDestination to fill in later.
                        newData.Add(pair, new EndPointDestination());
                        continue;
                    }
                }

                debugString = string.Empty;
                foreach(var pair in ret.endPoints)
                {
                    // An old entry counts as removed unless the new data holds the same key with
                    // an equal value. A changed destination is therefore logged as both removed
                    // and added.
                    if(newData.ContainsKey(pair.Key) && newData[pair.Key].Equals(pair.Value)) continue;
                    debugString += pair.Key + ", " + (string)pair.Value.scene + ", " + pair.Value.destination + "; ";
                }
                if (debugString != string.Empty) Debug.Log("Destinations removed in " + scene.name + ": " + debugString);

                debugString = string.Empty;
                foreach (var pair in newData)
                {
                    if (ret.endPoints.ContainsKey(pair.Key))
                    {
                        if (ret.endPoints[pair.Key].Equals(pair.Value)) continue;
                    }
                    debugString += pair.Key + ", " + (string)pair.Value.scene + ", " + pair.Value.destination + "; ";
                }
                if (debugString != string.Empty) Debug.Log("Destinations added in " + scene.name + ": " + debugString);

                ret.endPoints = newData;
            }

            if (ret.entrances == null) ret.entrances = new List<StringVector2Pair>();
            // End points are counted even when inactive, but start points only when active,
            // because FindObjectsOfType skips inactive objects. Both lists are sorted by position
            // with Utils.Vector2Comparer.
            IOrderedEnumerable<EndPoint> orderedEndPoints = Utils.FindObjectsOfTypeIncludingInactive<EndPoint>().Where(x => x.gameObject.scene == scene).OrderBy(x => (Vector2)x.transform.position, new Utils.Vector2Comparer());
            var startPointsList = FindObjectsOfType<StartPoint>().Where(x => x.gameObject.scene == scene).OrderBy(x => (Vector2)x.transform.position, new Utils.Vector2Comparer());

            var entrancePoints = new List<MonoBehaviour>();
            // Start points go first. TryFindDefaultDestination depends on this order when it takes
            // entrances[0].
            entrancePoints.AddRange(startPointsList.Cast<MonoBehaviour>());
            entrancePoints.AddRange(orderedEndPoints.Cast<MonoBehaviour>());

            // Each entrance is keyed by its GameObject name and position, which is the same form
            // destinations are checked against.
            var newEntrances = entrancePoints.Select(x => new StringVector2Pair(x.name, x.transform.position)).ToList();

            debugString = string.Empty;
            foreach (var entrance in ret.entrances)
            {
                if (!newEntrances.Contains(entrance)) debugString += entrance + ", ";
            }

            if (debugString != string.Empty) Debug.Log("Entrances removed in " + scene.name + ": " + debugString);

            debugString = string.Empty;
            foreach (var entrance in newEntrances)
            {
                if (!ret.entrances.Contains(entrance)) debugString += entrance + ", ";
            }

            if (debugString != string.Empty) Debug.Log("Entrances added in " + scene.name + ": " + debugString);

            ret.entrances = newEntrances;

            var objects = Utils.FindObjectsOfTypeIncludingInactive<PlayObject>();

            debugString = string.Empty;
            foreach (var obj in objects)
            {
                if (!obj.isActiveAndEnabled)
                {
                    debugString += obj.GetType().Name + Environment.NewLine;
                }
            }

            if (debugString != string.Empty) Debug.LogWarning("Objects disabled in scene " + scene.name + ":" + Environment.NewLine + debugString);

            var layers = Utils.FindObjectsOfTypeIncludingInactive<Layer>();

            debugString = Utils.AggregateString(layers.Select(x => x.showPolygons ? string.Empty : x.name), ", ");
            if (debugString != string.Empty) Debug.LogWarning("Polygon layers disabled in scene " + scene.name + ": " + debugString);

            if (LevelManager.Instance.GetNode(scene).IsLevel)
            {
                debugString = Utils.AggregateString(Utils.FindObjectsOfTypeIncludingInactive<Checkpoint>().Select(x => x.doNotSpawnLantern ? x.name : string.Empty), ", ");
                if (debugString != string.Empty) Debug.LogWarning("Checkpoints without lanterns in scene: " + scene.name + ": " + debugString);
            }

            debugString = Utils.AggregateString(layers.Select(x => x.showArt ? string.Empty : x.name), ", ");
            if (debugString != string.Empty) Debug.LogWarning("Art layers disabled in scene " + scene.name + ": " + debugString);

            var doors = Utils.FindObjectsOfTypeIncludingInactive<EndDoor>();

            // ToList forces EndDoor.UpdateTarget to run on every door before Any reads the
            // results. The names are listed only if some door comes back Null.
            if(doors.Count() > 0 && doors.Select(EndDoor.UpdateTarget).ToList().Any(x => x == EndDoor.DoorType.Null)) 
            {
                debugString = Utils.AggregateString(doors.Select(x => x.type == EndDoor.DoorType.Null ? x.name : string.Empty), ", ");
                if (debugString != string.Empty) Debug.LogWarning("Null Doors in scene " + scene.name + ": " + debugString);
            }

            // layers.First() throws when the scene has no Layer, so Pull needs at least one. It
            // rebuilds corners on the LayerManager above that layer, then verifies scene
            // references in the loaded objects.
            LayerManager.RemakeVectorCorners(true, layers.First().GetComponentInParent<LayerManager>());
            VerifySceneReferences();

            return ret;
        }
    }
    #endregion

    public EndPointDictionary EndPoints
    {
        get
        {
            // Without a valid pull this hands out a fresh empty dictionary, so writes made through
            // it are not kept.
            return levelData.HasValue ? levelData.endPoints : new EndPointDictionary();
        }
    }
    public string LevelName
    {
        get
        {
            // An empty or null stored name falls back to the short name taken from the scene's
            // file name.
            return levelData.name == null || levelData.name == string.Empty ? ShortName() : levelData.name;
        }
    }
    public int NumberOfCollectibirds//Obsolete, for testing
    {
        get
        {
            return levelData.collectibirds;
        }
    }
    public bool IsLevel
    {
        get
        {
            return levelData.type == LevelType.Level;
        }
    }
    public bool IsHub
    {
        get
        {
            return levelData.type == LevelType.Hub;
        }
    }
    public bool HasLeaderboard
    {
        get
        {
            // A leaderboard needs a Level type and both table IDs above zero.
            return IsLevel && levelData.tableID100Percent > 0 && levelData.tableIDAnyPercent > 0;
        }
    }
    public SceneReference scene;
    public LevelData levelData;

    public enum LevelType
    {
        Null, Hub, Level
    }

    /// <summary>
    /// Verifies the scene reference and renames this GameObject after the scene. It then tries to
    /// fill a default entrance for each exit, looping over a copy of the keys because
    /// TryFindDefaultDestination writes into the dictionary.
    /// </summary>
    public void Refresh(bool hardRefresh = false)
    {
        scene = SceneReference.Verify(scene);
        name = scene.Name;

        foreach (var endPoint in EndPoints.Keys.ToArray())
        {
            TryFindDefaultDestination(endPoint);
        }

        if (!hardRefresh) return;

        // A hard refresh pulls new data only when this node's scene, compared as text, is the
        // active scene. For any other node it returns without changing anything.
        var localScene = (SceneReference)SceneManager.GetActiveScene();

        if((string)scene != (string)localScene && !hardRefresh)
        {
            Debug.LogWarning("Scene Node " + scene.Name + " out of date, needs hard refresh.");
            return;
        }
        else if ((string)scene != (string)localScene && hardRefresh)
        {
            return;
        }

        if (!hardRefresh)
        {
            Debug.LogWarning("Node more recent, hard refresh required.");
        }
        else
        {
            // Destinations are resolved again after the pull because the exit keys may have
            // changed.
            levelData = LevelData.Pull(levelData);
            foreach (var endPoint in EndPoints.Keys.ToArray())
            {
                TryFindDefaultDestination(endPoint);
            }
        }
    }

    /// <summary>
    /// Passes scene references held by three component types through SceneReference.Verify. Only
    /// active objects are found, because it uses FindObjectsOfType.
    /// </summary>
    public static void VerifySceneReferences()
    {
        MonoBehaviour[] array = FindObjectsOfType<MonoBehaviour>();
        foreach (CompletedLevelInvoker completedLevelInvoker in from x in array where x as CompletedLevelInvoker != null select x)
        {
            completedLevelInvoker.scene = SceneReference.Verify(completedLevelInvoker.scene);
        }
        foreach (DemoInput demoInput in from x in array where x as DemoInput != null select x)
        {
            demoInput.nextLevels = (from x in demoInput.nextLevels select SceneReference.Verify(x)).ToList<SceneReference>();
        }
        foreach (GameManagementLoader gameManagementLoader in from x in array where x as GameManagementLoader != null select x)
        {
            gameManagementLoader.gameManagement = SceneReference.Verify(gameManagementLoader.gameManagement);
        }
    }

    public static void VerifyReferences()
    {
        MonoBehaviour[] array = FindObjectsOfType<MonoBehaviour>();
        foreach (PlayerPip playerPip in from x in array where x as PlayerPip != null select x)
        {
            if (playerPip.data != null)
            {
                playerPip.data.savedResume.a = SceneReference.Verify(playerPip.data.savedResume.a);
                // Loops over a copy of the keys because entries may be re-keyed. An entry moves to
                // its verified key only when that key differs and is not in use yet; if it is
                // already used, the old entry is left as it is.
                foreach (SceneReference sceneReference in playerPip.data.perLevelData.Keys.ToArray<SceneReference>())
                {
                    SceneReference verified = SceneReference.Verify(sceneReference);
                    if (!verified.Matches(sceneReference) && !playerPip.data.perLevelData.ContainsKey(verified))
                    {
                        PlayerPip.LevelData value = playerPip.data.perLevelData[sceneReference];
                        playerPip.data.perLevelData.Remove(sceneReference);
                        playerPip.data.perLevelData.Add(verified, value);
                    }
                }
            }
        }
        foreach (SceneNode sceneNode in from x in array where x as SceneNode != null select x)
        {
            sceneNode.scene = SceneReference.Verify(sceneNode.scene);
            foreach (StringVector2Pair stringVector2Pair in sceneNode.levelData.endPoints.Keys.ToArray<StringVector2Pair>())
            {
                // Each exit's scene is verified, and the entry is rewritten only when the verified
                // reference no longer matches. The chosen entrance is kept.
                SceneReference verified = SceneReference.Verify(sceneNode.levelData.endPoints[stringVector2Pair].scene);
                EndPointDestination endPointDestination = sceneNode.levelData.endPoints[stringVector2Pair];
                if (!endPointDestination.scene.Matches(verified))
                {
                    Debug.Log("Replace in: " + sceneNode.name);
                    sceneNode.levelData.endPoints[stringVector2Pair] = new EndPointDestination
                    {
                        destination = sceneNode.levelData.endPoints[stringVector2Pair].destination,
                        scene = verified
                    };
                }
            }
        }
    }

    /// <summary>
    /// Picks the entrance in the target scene that this exit should lead to. First, a stored
    /// entrance that the target node no longer lists is cleared. Then, if forced or empty, it is
    /// filled. A target with one exit and two entrances gives its first entrance, which is a start
    /// point whenever it has one. Otherwise the target's exit that leads back to this node's scene
    /// is used. Returns true only when an entrance was set this way.
    /// </summary>
    public bool TryFindDefaultDestination(StringVector2Pair to, bool force = false)
    {
        if (EndPoints[to].scene.IsValid)
        {
            var reference = LevelManager.Instance.GetNode(EndPoints[to].scene, false);

            if (reference.levelData.HasValue)
            {
                if (!reference.levelData.entrances.Contains(EndPoints[to].destination))
                {
                    EndPoints[to] += new StringVector2Pair(); //set equal to start vector
                }

                if (force || EndPoints[to].destination.str == string.Empty || EndPoints[to].destination.str == null)
                {
                    if (reference.levelData.endPoints.Count == 1 && reference.levelData.entrances.Count == 2)
                    {
                        EndPoints[to] += reference.levelData.entrances[0];
                        return true;
                    }

                    foreach (var endPoint in reference.EndPoints)
                    {
                        if (endPoint.Value.scene.Matches(scene))
                        {
                            EndPoints[to] += endPoint.Key;
                            return true;
                        }
                    }
                }
            }
            else
            {
                // With no pulled data for the target scene, nothing can be checked, so the
                // entrance is cleared and false is returned.
                EndPoints[to] += new StringVector2Pair();
                return false;
            }
        }
        return false;
    }

    public List<EndPoint> GetEndPoints()
    {
        List<EndPoint> endPoints = new List<EndPoint>(Utils.FindObjectsOfTypeIncludingInactive<EndPoint>());
        // Keeps end points, including inactive ones, whose scene matches this node's scene as
        // text. They are sorted with the same Vector2Comparer as Pull, so both lists share one
        // order.
        endPoints = endPoints.FindAll(x => (string)(SceneReference)x.gameObject.scene == (string)scene);
        endPoints = endPoints.OrderBy(x => (Vector2)x.transform.position, new Utils.Vector2Comparer()).ToList();
        return endPoints;
    }

    public bool LoadSceneEditor(SceneReference? scene = null, bool closeOld = true, bool saveOld = true)
    {
        return false;
    }

    [SerializeField]
    private string[] _splitName;
    [SerializeField]
    private string _shortName;
    [SerializeField]
    private string _kingdom;

    public string[] SplitName()
    {
        // The cached split is rebuilt from the scene name, split on underscores, when it is null,
        // empty or holds a null part.
        if (_splitName == null || _splitName.Length == 0 || _splitName.Contains(null)) _splitName = scene.Name.Split('_');

        return _splitName;
    }

    public string ShortName()
    {
        if (_shortName == null)
        {
            var n = SplitName();
            // Takes index 2, passed through Calc.Clamp with the bounds 0 and the last index of the
            // parts. The result is cached only while the cache is null, so a stored empty string
            // stays.
            _shortName = n[Calc.Clamp(2, 0, n.Length - 1)];
        }
        return _shortName;
    }

    public string Kingdom()
    {
        // The first underscore-separated part of the scene name, cached after the first call.
        return (_kingdom ?? (_kingdom = SplitName()[0]));
    }

    private void OnDrawGizmos()
    {
        // The sphere's radius follows the vector editor's scale, so the marker keeps the same size
        // relative to the editor's drawing.
        Gizmos.DrawWireSphere(transform.position, VectorEditor.GetScale() * 4);
    }
}
