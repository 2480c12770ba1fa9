/// <summary>
/// A bool held as 0 or 1 xor'ed with its salt, so the plain value is never in memory.
/// </summary>
[System.Serializable]
public class SaltedBool
{
    private int salt;
    private int salted;

    public SaltedBool(bool value, int salt)
    {
        this.salt = salt;
        Value = value;
    }

    public bool Value
    {
        get { return (salted ^ salt) != 0; }
        set { salted = (value ? 1 : 0) ^ salt; }
    }

    public static implicit operator bool(SaltedBool salted)
    {
        return salted.Value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
