/// <summary>
/// An empty abstract base class that declares no members of its own.
/// </summary>
internal abstract class VersionInfoBase
{
}
