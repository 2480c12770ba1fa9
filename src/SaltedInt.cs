/// <summary>
/// An int held xor'ed with its salt, so the plain value is never in memory.
/// </summary>
[System.Serializable]
public class SaltedInt
{
    private int salt;
    private int salted;

    public SaltedInt(int value, int salt)
    {
        this.salt = salt;
        Value = value;
    }

    public int Value
    {
        get { return salted ^ salt; }
        set { salted = value ^ salt; }
    }

    public static implicit operator int(SaltedInt salted)
    {
        return salted.Value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
