/*
 * Wraps objects whose teardown is explicit. Destroy runs the subclass cleanup once and clears the
 * exists flag. After that, Verify throws, and Exists reports false or clears a stale reference.
 */
using System;

[Serializable]
public abstract class Destroyable
{
    private bool exists = true;

    public void Verify()
    {
        if (!exists)
        {
            throw new NullReferenceException("Attempted to access destroyed object.");
        }
    }

    public static void Verify<T>(T obj) where T : Destroyable
    {
        if (obj == null || !obj.exists)
        {
            throw new NullReferenceException("Attempted to access destroyed object.");
        }
    }

    protected abstract void Destroy();

    public static void Destroy<T>(ref T obj) where T : Destroyable
    {
        // A second Destroy on the same object is skipped because exists is already false.
        if (obj != null && obj.exists)
        {
            obj.Destroy();
            obj.exists = false;
            // The ref overload also nulls the caller's variable; the other overload only flags the
            // object.
            obj = null;
        }
    }

    public static void Destroy<T>(T obj) where T : Destroyable
    {
        if (obj != null && obj.exists)
        {
            obj.Destroy();
            obj.exists = false;
        }
    }

    public static bool Exists<T>(ref T obj) where T : Destroyable
    {
        if (obj != null)
        {
            if (obj != null && obj.exists)
            {
                return true;
            }
            // The object was found but already destroyed, so the caller's reference is cleared
            // before returning false.
            obj = null;
        }
        return false;
    }

    public static bool Exists<T>(T obj) where T : Destroyable
    {
        if (obj != null && obj.exists)
        {
            return true;
        }
        return false;
    }
}
