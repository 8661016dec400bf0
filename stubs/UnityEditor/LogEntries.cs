// Stand-in for the editor's console log (UnityEditor.LogEntries): not the editor; only the members this
// project calls. The stand-in console is standard output, which cannot be taken back.
namespace UnityEditor
{
    public static class LogEntries
    {
        public static void Clear() => System.Console.WriteLine("(console cleared)");
    }
}
