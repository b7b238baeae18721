/// <summary>
/// One placed spawnable of a Level.
/// </summary>
[System.Serializable]
public class LevelPart
{
}
