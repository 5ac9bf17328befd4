/*
 * Shows a license page with a localized header and the text from LicenseViewModel.License, both
 * set once when the view is created.
 */
using AndroidX.Fragment.App;
using TelmeVo.android.Views.Base;

using TelmeVo.Core;
using TelmeVo.Core.ViewModels.SettingInfomation;

namespace TelmeVo.android.Views.SettingInfomation
{
	public class LicenseFragment : BaseFragment<LicenseViewModel>
	{
		public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.layout_setting_license, container, false);
			return view;
		}

		public override void OnViewCreated(View view, Bundle? savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			view!.FindViewById<TextView>(Resource.Id.multi_license_header)!.Text = I18N.LicenseHeader;
			// The text is read once, so later changes to License do not reach this view.
			view!.FindViewById<TextView>(Resource.Id.multi_license_content)!.Text = ViewModel.License;
		}
	}

}
