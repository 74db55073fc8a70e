/// <summary>
/// Contract for opening a dialog by view model type with a title, getting a nullable bool result,
/// and closing it by passing the view model instance.
/// </summary>
public interface IDialogService
{
    bool? OpenDialog<TViewModel>(string title) where TViewModel : class;

    void CloseDialog<TViewModel>(TViewModel viewModel) where TViewModel : class;
}
