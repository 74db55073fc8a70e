public interface IDialogService
{
    /// <summary>
    /// Callers must handle a null result as well as true and false.
    /// </summary>
    bool? TryBind<TViewModel>(string title) where TViewModel : class;

    void Bind<TViewModel>(TViewModel viewModel) where TViewModel : class;
}
