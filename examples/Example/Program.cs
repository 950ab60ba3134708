namespace Example
{
    /// <summary>
    /// Plays the hosts' part for each part in turn and prints what came back.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            ValidationExample.Run();
            AnalyticsExample.Run();
            SyncExample.Run();
            ViewExtensionExample.Run();
            GeometryExample.Run();
        }
    }
}
