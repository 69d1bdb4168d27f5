/// <summary>
/// Serializable holder for one lerp's flag, elapsed time, duration and percent.
/// </summary>
[System.Serializable]
public class Lerp
{
    public bool useLerp;
    public float currentLerpTime;
    public float lerpTime;

    public float percent;
}
