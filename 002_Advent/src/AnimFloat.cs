/// <summary>
/// Wraps a float and records the Unity frame count of its last UpdateValue call; the constructors
/// set the value without touching that frame, which stays 0.
/// </summary>
public class AnimFloat 
{
    public float value
    {
        get;
        private set;
    }

    public int lastModifiedFrame
    {
        get;
        private set;
    }

    public AnimFloat(float value)
    {
        this.value = value;
    }

    public AnimFloat() {}

    public void UpdateValue(float newValue)
    {
        value = newValue;
        lastModifiedFrame = UnityEngine.Time.frameCount;
    }

    public static implicit operator float(AnimFloat f)
    {
        return f.value;
    }

    public static explicit operator AnimFloat(float f)
    {
        return new AnimFloat(f);
    }
}
