/// <summary>
/// Encapsulates a method that has seven parameters and does not return a value.
/// </summary>
internal delegate void RefAction7<T1, T2, T3, T4, T5, T6, T7>(T1 p0, T2 p1, T3 p2, T4 p3, ref T5 p4, T6 p5, T7 p6);

/// <summary>
/// Encapsulates a method that has eight parameters and does not return a value.
/// </summary>
internal delegate void RefAction8<T1, T2, T3, T4, T5, T6, T7, T8>(T1 p0, T2 p1, T3 p2, T4 p3, ref T5 p4, T6 p5, T7 p6, T8 p7);
