/*
 * Serializable two- and three-value structs with public fields. The pair also offers Item1 and
 * Item2, which read and write a and b directly.
 */
using System;

/// <summary>
/// Tuple struct.
/// </summary>
[Serializable]
public struct Tuple<T1,T2> {
    public T1 a;
    public T2 b;
    public T1 Item1 { get { return a; } set { a = value; } }
    public T2 Item2 { get { return b; } set { b = value; } }

    public Tuple(T1 a, T2 b) {
        this.a = a;
        this.b = b;
    }
}

/// <summary>
/// Tuple struct.
/// </summary>
[Serializable]
public struct Tuple<T1,T2,T3> {
    public T1 a;
    public T2 b;
    public T3 c;
    
    public Tuple(T1 a, T2 b, T3 c) {
        this.a = a;
        this.b = b;
        this.c = c;
    }
}
