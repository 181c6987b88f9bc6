/*
 * Five Regex subclasses each fix one case-insensitive pattern whose first capture group pulls an
 * identifier from a URL or embed string.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary {
public class MySpaceTVFileViewer : Regex {

/// <summary>
/// Group 1 runs to the next ampersand, so "videoid=42&amp;x=1" yields "42".
/// </summary>
public MySpaceTVFileViewer()
: base("videoid[=/]([^&]*)", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
}
}
public class RevverFileViewer : Regex {

/// <summary>
/// Since \d* may match nothing, a match can succeed with an empty group 1.
/// </summary>
public RevverFileViewer()
: base("(?:video/|mediaId:|mediaId=)(\\d*)", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
}
}
public class SoapBoxFileViewer : Regex {

public SoapBoxFileViewer()
: base("vid[=/]([^&]*)", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
}
}
public class VeohFileViewer : Regex {

/// <summary>
/// Stops at &amp; or ?, so "videos/abc?x" yields "abc".
/// </summary>
public VeohFileViewer()
: base("(?:videos/|permalinkId=)([^&?]*)", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
}
}
public class VimeoFileViewer : Regex {

public VimeoFileViewer()
: base("(?:vimeo.com/|clip_id=)(\\d*)", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
}
}
}
