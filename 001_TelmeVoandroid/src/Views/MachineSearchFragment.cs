/*
 * Lists machines found by MachineSearchViewModel and lets the user pick one. Searching starts when
 * the view is created and again from either refresh button; the view model pushes each found
 * machine through SearchedMachineAction, and its IsSearching changes decide which of list,
 * progress indicator, refresh icon and empty layout are visible. Picking a row selects the machine
 * by MAC address and closes the hosting activity.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using TelmeVo.Core;
using TelmeVo.Core.ViewModels;
using TelmeVo.android.Views.Widget;
using Google.Android.Material.ProgressIndicator;
using Google.Android.Material.Button;
using Microsoft.Maui.ApplicationModel;
using View = Android.Views.View;
using TelmeVo.android.Views.Base;
using EmbMachineSDK.Core;
using System.ComponentModel;

namespace TelmeVo.android.Views;

public class MachineSearchFragment : BaseFragment<MachineSearchViewModel>
{
    private TitleWithDetailAdapter listAdapter;
    private CircularProgressIndicator indicator;
    private RecyclerView listView;
    private AppCompatImageView refreshButton;
    private LinearLayout emptyLayout;

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        return inflater.Inflate(Resource.Layout.fragment_machine_search, container, false);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        NavigationClick = () =>
        {
            RequireActivity().Finish();
        };

        listView = view.FindViewById<RecyclerView>(Resource.Id.searchMachineList);
        listView?.SetLayoutManager(new LinearLayoutManager(Context));
        listAdapter = new TitleWithDetailAdapter(new List<TitleWithDetailAdapter.TitleWithDetail>(), string.Empty);
        // The key passed back is the row's MacAddress, set in ConvertToTitleDetail.
        listAdapter.ItemClicked = key =>
        {
            ViewModel.Select(key);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                RequireActivity().Finish();
            });
        };
        listView?.SetAdapter(listAdapter);

        indicator = view.FindViewById<CircularProgressIndicator>(Resource.Id.searchMachineIndicator);
        refreshButton = view.FindViewById<AppCompatImageView>(Resource.Id.refreshButton);
        refreshButton.Click += (_, _) =>
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The top refresh icon clears the rows before searching again, so rows from the
                // last search are not kept.
                listAdapter?.ResetData();
                StartSearch();
            });
        };

        emptyLayout = view.FindViewById<LinearLayout>(Resource.Id.emptyLayout);
        var emptyView = view.FindViewById<AbnormalDataView>(Resource.Id.searchMachineEmptyView);
        var heightPixel = Resources.DisplayMetrics?.HeightPixels;
        var existing = emptyView.LayoutParameters;
        if (existing != null && heightPixel != null)
        {
            // The empty view takes 60% of the screen height; for example, 2000 px gives 1200 px.
            existing.Height = (int)(heightPixel * 0.6);
            emptyView.LayoutParameters = existing;
        }
        emptyView.SetOption(AbnormalDataView.SearchMachineEmptyDataOption, Resource.Color.primary_dark);

        var refreshSearchButton = view.FindViewById<MaterialButton>(Resource.Id.refreshSearchButton);
        refreshSearchButton.Text = I18N.RefreshButton;
        refreshSearchButton.Click += (_, _) =>
        {
            // This button restarts the search without clearing the adapter.
            StartSearch();
        };
        StartSearch();
        ViewModel.SearchedMachineAction = receivedMachineInfo =>
        {
            // The adapter data is updated and redrawn together on the main thread, so the list
            // never sees rows it was not told of.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Each found machine is passed to Update together with the selected machine's MAC
                // address, or an empty string when none is selected.
                listAdapter?.Update(ConvertToTitleDetail(receivedMachineInfo), ViewModel.SelectedMachine?.MacAddress ?? string.Empty);
                listAdapter?.NotifyDataSetChanged(); 
            });
        };
    }

    public override void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(sender, e);
        // Only IsSearching changes are handled. While searching, the list and indicator show and
        // the refresh icon and empty layout hide; once done, either the list or the empty layout
        // shows, depending on whether MachineList has entries.
        if (e.PropertyName == nameof(ViewModel.IsSearching))
        {
            if (ViewModel.IsSearching)
            {
                listView?.IsHide(false);
                indicator?.IsHide(false);
                refreshButton?.IsHide(true);
                emptyLayout?.IsHide(true);
            }
            else
            {
                indicator?.IsHide(true);
                refreshButton?.IsHide(false);
                emptyLayout?.IsHide(ViewModel.MachineList.Any());
                listView?.IsHide(!ViewModel.MachineList.Any());
            }
        }
    }

    private void StartSearch()
    {
        ViewModel.Search();
    }

    /// <summary>
    /// Maps a machine to a row titled by its device name and keyed by its MAC address.
    /// </summary>
    private TitleWithDetailAdapter.TitleWithDetail ConvertToTitleDetail(MachineInfo data)
    {
        return new TitleWithDetailAdapter.TitleWithDetail
        {
            Title = data.DeviceName,
            Key = data.MacAddress
        };
    }
}
