public static class WorkshopSelector
{
    /// <summary>
    /// The workshop build the editor loads, -1 for none.
    /// </summary>
    public static int current = -1;
}
