// Stand-in only: Instantiate's deep copy. A game object tree is rebuilt with a new instance of each
// component and its serialised fields copied: in stand-in types every field not [NonSerialized]; in game
// types the public or [SerializeField] ones that are neither static, readonly nor [NonSerialized].
// References into the copied tree point to the copy's counterparts.
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
  internal static class EngineCloner {
    static readonly Assembly engine = typeof(Object).Assembly;
    static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
    static readonly Dictionary<Type, bool> copyable = new Dictionary<Type, bool>(), plain = new Dictionary<Type, bool>();

    internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool posed, Vector3 position, Quaternion rotation) {
      if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
      var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
      var src = original as GameObject ?? (original as Component)?.go;
      if (src == null) return CloneAsset(original, map);

      var comps = new List<Component>();
      var root = CopyTree(src, null, map, comps);
      foreach (var c in comps) {
        (c as ISerializationCallbackReceiver)?.OnBeforeSerialize();
        CopyFields(c, map[c], c.GetType(), map, 0);
        (map[c] as ISerializationCallbackReceiver)?.OnAfterDeserialize();
      }
      root.name = src.name + "(Clone)";

      Transform from = src.tr, t = root.tr;
      if (parent != null) { t.par = parent; parent.kids.Add(t); }
      else Engine.PlaceRoot(root);
      if (posed) { t.position = position; t.rotation = rotation; }
      else if (worldStays) { t.position = from.position; t.rotation = from.rotation; if (parent != null) t.SetLossyScale(from.lossyScale); }
      Engine.Created(root);
      return (Object)map[original];
    }

    static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> comps) {
      var g = new GameObject(src.name, true) { hideFlags = src.hideFlags, layer = src.layer, tag = src.tag };
      g.active = src.active;
      map[src] = g;
      foreach (var c in src.comps) {
        var d = (Component)Create(c.GetType());
        g.Attach(d);
        map[c] = d;
        comps.Add(c);
      }
      if (parent != null) { g.tr.par = parent; parent.kids.Add(g.tr); }
      foreach (var k in src.tr.kids) CopyTree(k.go, g.tr, map, comps);
      return g;
    }

    // An asset such as a Material: its copy constructor when it has one, else the field rules.
    static Object CloneAsset(Object original, Dictionary<object, object> map) {
      var type = original.GetType();
      var copy = type.GetConstructor(new[] { type });
      Object o;
      if (copy != null) o = (Object)copy.Invoke(new object[] { original });
      else {
        (original as ISerializationCallbackReceiver)?.OnBeforeSerialize();
        o = (Object)Create(type);
        CopyFields(original, o, type, map, 0);
        (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
      }
      o.name = original.name + "(Clone)";
      return o;
    }

    // A new instance through the parameterless constructor (so field initialisers run), if there is one.
    static object Create(Type type) {
      var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      if (ctor != null) return ctor.Invoke(null);
      var o = RuntimeHelpers.GetUninitializedObject(type);
      if (o is Object u) u.id = ++Engine.LastId;
      return o;
    }

    // A serialised array or list is never null after deserialisation: a null one comes out empty.
    static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth) {
      foreach (var f in Fields(type)) {
        var value = f.GetValue(src);
        if (value == null && f.FieldType.IsArray) value = Array.CreateInstance(f.FieldType.GetElementType(), 0);
        else if (value == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(f.FieldType);
        if (TryCopy(value, map, depth, out var v)) f.SetValue(dst, v);
      }
    }

    static FieldInfo[] Fields(Type type) {
      if (fields.TryGetValue(type, out var r)) return r;
      var list = new List<FieldInfo>();
      for (var t = type; t != null && t != typeof(object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          if (f.IsNotSerialized || !Copyable(f.FieldType)) continue;
          if (t.Assembly != engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
          list.Add(f);
        }
      return fields[type] = list.ToArray();
    }

    // Types whose values are copied: engine objects (by reference, remapped), primitives, strings, enums,
    // one-dimensional arrays and List<T> of those, structs, and [Serializable] classes (stand-in classes
    // count as serialisable). Not: interfaces, abstract classes, delegates, System collections.
    static bool Copyable(Type t) {
      if (copyable.TryGetValue(t, out var r)) return r;
      if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) r = true;
      else if (t.IsArray) r = t.GetArrayRank() == 1 && Copyable(t.GetElementType());
      else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) r = Copyable(t.GetGenericArguments()[0]);
      else if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) r = false;
      else r = t.Assembly == engine || t.IsSerializable;
      return copyable[t] = r;
    }

    // A struct of numbers only: its boxed value is already a copy.
    static bool Plain(Type t) {
      if (plain.TryGetValue(t, out var r)) return r;
      plain[t] = false;
      r = true;
      foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        if (!(f.FieldType.IsPrimitive || f.FieldType.IsEnum || (f.FieldType.IsValueType && Plain(f.FieldType)))) r = false;
      return plain[t] = r;
    }

    static bool TryCopy(object v, Dictionary<object, object> map, int depth, out object r) {
      r = v;
      if (v == null) return true;
      if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
      var t = v.GetType();
      if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
      if (!Copyable(t)) return false;
      if (t.IsArray) {
        var a = (Array)v;
        var n = Array.CreateInstance(t.GetElementType(), a.Length);
        for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, depth, out var e)) n.SetValue(e, i);
        r = n;
        return true;
      }
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
        var n = (IList)Activator.CreateInstance(t);
        foreach (var e in (IList)v) n.Add(TryCopy(e, map, depth, out var x) ? x : null);
        r = n;
        return true;
      }
      if (t.IsValueType && Plain(t)) return true;
      if (depth > 10) return false;
      (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
      var c = t.IsValueType ? Activator.CreateInstance(t) : Create(t);
      CopyFields(v, c, t, map, depth + 1);
      (c as ISerializationCallbackReceiver)?.OnAfterDeserialize();
      r = c;
      return true;
    }
  }
}
