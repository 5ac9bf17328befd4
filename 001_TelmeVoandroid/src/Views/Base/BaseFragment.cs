using System.ComponentModel;
using TelmeVo.Core.ViewModels;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TelmeVo.android.Views.Base;

/// <summary>
/// A fragment with its own view model, created with the fragment so callers can set it up before the
/// fragment is added. The layout's toolbar (id toolbar) becomes AppToolbar, titled by the view model's ViewTitle; its navigation button
/// calls NavigationClick.
/// </summary>
public class BaseFragment<TViewModel> : AndroidX.Fragment.App.Fragment, IBaseView<TViewModel>
    where TViewModel : BaseViewModel, new()
{
    public TViewModel ViewModel { get; }

    public Toolbar? AppToolbar { get; private set; }

    private Action? navigationClick;
    private bool navigationBound;

    public Action? NavigationClick
    {
        get => navigationClick;
        set
        {
            navigationClick = value;
            if (navigationBound || AppToolbar == null)
                return;
            navigationBound = true;
            AppToolbar.NavigationClick += (_, _) => navigationClick?.Invoke();
        }
    }

    public BaseFragment()
    {
        ViewModel = CreateViewModel();
    }

    public virtual TViewModel CreateViewModel()
    {
        var model = new TViewModel();
        model.PropertyChanged += OnPropertyChanged;
        return model;
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        AppToolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
        if (AppToolbar != null && ViewModel.ViewTitle.Length > 0)
            AppToolbar.Title = ViewModel.ViewTitle;
        ViewModel.OnCreateView();
    }

    public override void OnResume()
    {
        base.OnResume();
        ViewModel.OnResume();
    }

    public override void OnDestroy()
    {
        ViewModel.PropertyChanged -= OnPropertyChanged;
        ViewModel.Dispose();
        base.OnDestroy();
    }

    public virtual void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
    }
}
