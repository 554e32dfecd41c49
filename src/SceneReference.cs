/*
 * Holds a scene's name, path and guid as serializable strings and converts between them, Unity
 * Scene values and plain strings. Every public getter and string conversion goes through Verify,
 * which turns null fields into empty strings, so callers get no nulls even from a default struct.
 * Matching and hashing use name and path only, while converting back to a Scene searches the
 * loaded scenes by path, then by name, and requires the other field to agree.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public struct SceneReference
{
	[SerializeField] private string name;
	[SerializeField] private string path;
	[SerializeField] private string guid;

	public string Name => Verify(this).name;
	public string Path => Verify(this).path;
	public string GUID => Verify(this).guid;

	public override string ToString()
	{
		return $"Scene ({name ?? "NULL"}, {path ?? "NULL"}, {guid ?? "NULL"})";
	}

	public static SceneReference Null => new SceneReference()
	{
		name = string.Empty,
		path = string.Empty,
		guid = string.Empty
	};

	public static SceneReference Verify(SceneReference source)
	{
		var output = Null;
		output.name = source.name ?? string.Empty;
		output.path = source.path ?? string.Empty;
		output.guid = source.guid ?? string.Empty;
		return output;
	}

	/// <summary>
	/// Only the name is checked, so an empty path or guid still counts as valid.
	/// </summary>
	public bool IsValid => name != null && name != string.Empty;

	public bool Matches(SceneReference other)
	{
		// Raw fields are compared, so a null name does not match an empty one.
		return name == other.name && path == other.path;
	}

	public bool Matches(Scene other)
	{
		return name == other.name && path == other.path;
	}

	public int FastHash() => (name ?? string.Empty).GetHashCode() ^ (path ?? string.Empty).GetHashCode();

	private static string TryParseGUID(string str)
	{
		return null;
	}

	private static string TryGetGUIDFromPath(string path)
	{
		return null;
	}

	public static implicit operator SceneReference(Scene scene)
	{
		var self = new SceneReference { name = scene.name, path = scene.path, guid = TryGetGUIDFromPath(scene.path) };
		return Verify(self);
	}

	public static implicit operator Scene(SceneReference scene)
	{
		scene = Verify(scene);

		var found = SceneManager.GetSceneByPath(scene.path);
		if (found.IsValid() && found.name == scene.name)
			return found;

		found = SceneManager.GetSceneByName(scene.name);
		if (found.IsValid() && found.path == scene.path)
			return found;

		// Falls back to the default Scene, whose IsValid is false, when neither lookup agrees on
		// both name and path.
		return new Scene();
	}

	public static implicit operator string(SceneReference scene)
	{
		return Verify(scene).name;
	}

	public static implicit operator SceneReference(string str)
	{
		var self = new SceneReference
		{
			guid = str,
			name = str,
			path = str
		};

		return Verify(self);
	}
}
