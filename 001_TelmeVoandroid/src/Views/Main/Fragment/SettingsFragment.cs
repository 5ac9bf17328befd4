/*
 * Settings screen with three localized entries: machine search and information open further
 * activities through the host UICompatActivity, and support opens the view model's AppSupport
 * address with an ACTION_VIEW intent. All labels and click handlers are wired once in
 * OnViewCreated, after the view has been inflated.
 */
using TelmeVo.android.Views.Base;
using TelmeVo.Core;
using TelmeVo.Core.ViewModels;
using Google.Android.Material.BottomNavigation;

namespace TelmeVo.android.Views.Main.Fragment
{
	public class SettingsFragment : BaseFragment<SettingsViewModel>
	{
		public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.layout_fragment_settings, container, false);
			return view;
		}

		public override void OnViewCreated(View view, Bundle? savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			view!.FindViewById<TextView>(Resource.Id.settings_machine_name)!.Text = I18N.SearchMachineTitle;
			view!.FindViewById<LinearLayout>(Resource.Id.settings_machine_linear)!.Click += ClickSettingMachine;
			view!.FindViewById<TextView>(Resource.Id.settings_support_name)!.Text = I18N.SupportTitle;
			view!.FindViewById<LinearLayout>(Resource.Id.settings_support_linear)!.Click += (_, _) =>
			{
				// The support address is parsed as given; if the fragment has no Context, nothing
				// is started.
				var uri = Android.Net.Uri.Parse(ViewModel.AppSupport);
				var intent = new Intent(Intent.ActionView, uri);
				Context?.StartActivity(intent);
			};
			view!.FindViewById<TextView>(Resource.Id.settings_information_name)!.Text = I18N.InformationTitle;
			view!.FindViewById<LinearLayout>(Resource.Id.settings_information_linear)!.Click += ClickSettingInfomation;
		}

		private void ClickSettingInfomation(object? sender, EventArgs e)
		{
			// Navigation happens only when the host is a UICompatActivity; any other host ignores
			// the tap without a message.
			if (RequireActivity() as UICompatActivity is UICompatActivity activity && activity is not null)
				activity?.PushActivity(typeof(InformationActivity), null);
		}

		private void ClickSettingMachine(object? sender, EventArgs e)
		{
			// The second argument passes no extra data to the machine search screen.
			if (RequireActivity() as UICompatActivity is UICompatActivity activity && activity is not null)
				activity?.PushActivity(typeof(MachineSearchActivity), null);
		}
	}
}
