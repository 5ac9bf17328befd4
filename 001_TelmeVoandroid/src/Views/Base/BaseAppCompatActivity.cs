using System.ComponentModel;
using TelmeVo.Core.ViewModels;

namespace TelmeVo.android.Views.Base;

/// <summary>
/// An activity with its own view model: the model exists from construction on (subclasses fill it
/// before base.OnCreate), its changes reach OnPropertyChanged, and it is disposed with the activity.
/// </summary>
public class BaseAppCompatActivity<TViewModel> : UICompatActivity, IBaseView<TViewModel>
    where TViewModel : BaseViewModel, new()
{
    private TViewModel? viewModel;

    public TViewModel ViewModel => viewModel ??= CreateViewModel();

    public virtual TViewModel CreateViewModel()
    {
        var model = new TViewModel();
        model.PropertyChanged += OnPropertyChanged;
        return model;
    }

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ViewModel.OnCreateView();
    }

    protected override void OnResume()
    {
        base.OnResume();
        ViewModel.OnResume();
    }

    protected override void OnDestroy()
    {
        ViewModel.PropertyChanged -= OnPropertyChanged;
        ViewModel.Dispose();
        base.OnDestroy();
    }

    public virtual void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
    }
}
