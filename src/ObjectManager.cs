using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The registry of live PlayObjects (MasterController.GetObjects()). Objects register in Awake and
/// leave in OnDestroy; ones already destroyed but not yet gone are skipped. Every query returns a
/// copy, so callers may destroy objects while they go through it.
/// </summary>
public class ObjectManager
{
    private readonly List<PlayObject> objects = new List<PlayObject>();

    public void Add(PlayObject o)
    {
        objects.Add(o);
    }

    public void Remove(PlayObject o)
    {
        objects.Remove(o);
    }

    public T[] GetObjects<T>()
    {
        return Live().OfType<T>().ToArray();
    }

    public List<T> ListOutAllObjects<T>()
    {
        return Live().OfType<T>().ToList();
    }

    public int ObjectCount<T>()
    {
        return Live().OfType<T>().Count();
    }

    public T GetAny<T>()
    {
        return Live().OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// Offers self to every other registered object that is active; the static type T picks the
    /// collision interfaces (PlayObject.Collide).
    /// </summary>
    public void CheckCollisions<T>(T self)
    {
        foreach (PlayObject o in objects.ToArray())
        {
            if (o != null && o.gameObject.activeInHierarchy && !ReferenceEquals(o, self))
            {
                o.Collide(self);
            }
        }
    }

    private IEnumerable<PlayObject> Live()
    {
        return objects.Where(o => o != null);
    }
}
