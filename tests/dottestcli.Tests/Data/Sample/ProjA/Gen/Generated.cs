namespace ProjA.Gen
{
    // TODO: generated code, left out by the scope pattern
    public static class Generated
    {
    }
}
