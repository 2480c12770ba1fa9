using System;

/// <summary>
/// A float whose bits are held xor'ed with its salt's bits, so the plain value is never in memory.
/// </summary>
[Serializable]
public class SaltedFloat
{
    private int salt;
    private int salted;

    public SaltedFloat(float value, float salt)
    {
        this.salt = BitConverter.SingleToInt32Bits(salt);
        Value = value;
    }

    public float Value
    {
        get { return BitConverter.Int32BitsToSingle(salted ^ salt); }
        set { salted = BitConverter.SingleToInt32Bits(value) ^ salt; }
    }

    public static implicit operator float(SaltedFloat salted)
    {
        return salted.Value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
