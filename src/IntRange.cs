/// <summary>
/// A serializable pair of integer bounds, min and max, set together.
/// </summary>
[System.Serializable]
public class IntRange
{
    public int min;
    public int max;

    public IntRange(int min, int max)
    {
        this.min = min;
        this.max = max;
    }
}
