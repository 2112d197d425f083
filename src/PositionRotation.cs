using UnityEngine;

/// <summary>
/// A point on a surface and the surface's normal there.
/// </summary>
public struct PositionRotation
{
    public Vector3 position;
    public Vector3 normal;
}
