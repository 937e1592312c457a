// Stand-in: hidden strings are not decoded.
/// <summary>
/// Hidden strings are not decoded here: the argument is returned unchanged.
/// </summary>
internal static class PrivateImplementationDetails1
{
    public static string CS_0_0005(string text)
    {
        return text;
    }
}
