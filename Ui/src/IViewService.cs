/// <summary>
/// Marks the service that opens the program's windows; DialogService fills it.
/// </summary>
public interface IViewService
{
}
