internal abstract class VersionInfoBase
{
}
