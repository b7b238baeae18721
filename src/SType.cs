/// <summary>
/// Surface kinds a SurfaceType marks a collider with.
/// </summary>
public enum SType
{
    Default,
    Metal,
    Wood,
    Glass,
    Dirt,
    Flesh
}
