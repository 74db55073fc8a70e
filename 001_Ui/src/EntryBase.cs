internal abstract class EntryBase
{
}
