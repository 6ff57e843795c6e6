/*
 * Opens the device mail client with a bug report already addressed and filled with app type, app
 * version, device model and OS, leaving the bug text for the user.
 */
using UnityEngine;

public class BugReport : MonoBehaviour
{
	const string AppType = "Code";
	public void Report()
    {
		string email = "bugs@toyrobot.example";
        string subject = "BUG REPORT";
        string body = string.Empty;
		body += "App Type: " + AppType + "\r\n";
        body += "App Version: " + Application.version + "\r\n";
        body += "\r\n";
        body += "Device Type: " + SystemInfo.deviceModel + "\r\n";
        body += "Operating System: " + SystemInfo.operatingSystem + "\r\n";
        body += "\r\n";
        body += "Bug: ";

        string mailto = "mailto:" + email + "?subject=" + MyEscapeURL(subject) + "&body=" + MyEscapeURL(body);

        Application.OpenURL(mailto);
	}
	
    static string MyEscapeURL(string url)
    {
        // EscapeURL encodes spaces as '+', which a mailto URI does not read as a space, so they
        // are rewritten as %20.
        return WWW.EscapeURL(url).Replace("+","%20");
    }
}
