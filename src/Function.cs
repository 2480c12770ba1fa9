using UnityEngine;

/// <summary>
/// A spawn delay as a function of how many have spawned: it falls from startDelay by step per
/// spawn, down to minDelay.
/// </summary>
[System.Serializable]
public class Function
{
    [System.Serializable]
    public class Parameters
    {
        public float startDelay = 5f;
        public float minDelay = 1f;
        public float step = 0.25f;
    }

    private Parameters parameters;

    public static Function GetFunction(Parameters parameters)
    {
        Function function = new Function();
        function.parameters = parameters;
        return function;
    }

    public float Value(float x)
    {
        return Mathf.Max(parameters.minDelay, parameters.startDelay - parameters.step * x);
    }
}
