// Stand-in for the NativeShare plugin: records in UnityStandIn.Engine.Records and prints what
// would be shared (the text and the file's path); nothing leaves this machine.
using UnityStandIn;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Engine.Record("NativeShare", "share \"" + body + "\" with " + (string.IsNullOrEmpty(filePath) ? "no file" : filePath));
    }
}
