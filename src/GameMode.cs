/// <summary>
/// The two game modes, each selecting its own GameParams.
/// </summary>
public enum GameMode
{
    Normal,
    Fast
}
