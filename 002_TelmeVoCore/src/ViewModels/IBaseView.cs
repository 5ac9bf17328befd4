/*
 * View contract that creates its BaseViewModel and handles property-change notifications.
 */
using System.ComponentModel;

namespace TelmeVo.Core.ViewModels;
public interface IBaseView<TViewModel>
where TViewModel : BaseViewModel
{
    TViewModel CreateViewModel();

    void OnPropertyChanged(object sender, PropertyChangedEventArgs e);
}
