/*
 * Hosts the image picker screen. On resume it checks or requests storage permission, and once
 * access is granted an AlbumCollection loads the device albums, which are listed in an
 * AlbumsSpinner. When albums arrive through the LoadAlbum callback, or the user picks one in the
 * spinner, the child ImagesFragment in the grid container is replaced by one bound to that album.
 * An optional camera button asks for camera permission and launches a capture app that writes into
 * a URI prepared by GetCameraImageUri. That URI is kept in static properties for the code that
 * handles the capture result.
 */
using System;
using System.Collections.Generic;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.ApplicationModel;
using TelmeVo.Core;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.ViewModels;
using TelmeVo.android.Utils;
using TelmeVo.android.Views.Base;
using TelmeVo.Core.Messages;
using System.ComponentModel;
using Android.OS.Storage;
using System.Globalization;
using AndroidX.Core.App;
using Android.Net.Wifi;
using AndroidX.ExifInterface.Media;

namespace TelmeVo.android.Views.ImagePicker
{
    /// <summary>
    /// Acts as the album callback for AlbumCollection through LoadAlbum and ResetAlbum, as the
    /// spinner's selection listener, and as a touch listener on its own root view.
    /// </summary>
    public class ImagePickerFragment : BaseFragment<ImagePatternViewModel>,AlbumCollection.IAlbumCallback,
        AdapterView.IOnItemSelectedListener,
         View.IOnTouchListener
    {

        /// <summary>
        /// The capture intent is started through the host activity, so the activity's result
        /// handler, not this fragment, receives this code and must compare against it.
        /// </summary>
        public const int ImageCaptureRequestCode = 2213;

        AlbumsSpinner albumsSpinner;

        AlbumsAdapter albumsAdapter;

        FrameLayout imageContentLayout;
        FrameLayout imageEmptyContent;

        AppCompatImageButton cameraBnt;

        /// <summary>
        /// Static so that the code handling the capture result can read the target after the camera
        /// app returns; each call to GetCameraImageUri overwrites it.
        /// </summary>
        public static Android.Net.Uri PhotoUri{get;private set;}
        /// <summary>
        /// Set only on devices below Android 10; on newer devices GetCameraImageUri leaves whatever
        /// value an earlier call stored here.
        /// </summary>
        public static string PhotoPath {get;private set;}

        private readonly AlbumCollection albumCollection = new AlbumCollection();
        /// <summary>
        /// Both flags are read only in InitView, which runs from OnViewCreated, so they must be set
        /// before the view is created to have any effect.
        /// </summary>
        public bool CameraShow;
        public bool NavigationIconShow;

        public Action ClickCloseBtn;

		public Action AfterDestroyAction;

		public static ImagePickerFragment NewInstance()
		{
			ImagePickerFragment fragment = new ImagePickerFragment();
            fragment.Arguments = new Bundle();
			return fragment;
		}
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// SelectionCreater.Create runs only when the selection spec already reports HasInited;
			// otherwise OnCreate stops after the base call.
			if (!SelectionSpec.Instance.HasInited)
			{
				return;
			}
			SelectionCreater.Create(MediaType.OfImage(), false);
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.picker_fragment ,container,false);
		}

        /// <summary>
        /// Static and shared with ImagesFragment, which reads and decodes a tapped image only when
        /// this is Normal.
        /// </summary>
        public static ImagePickMode PickModel =ImagePickMode.Normal;
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var activity = this.Activity;
            if (activity != null)
            {
                StatusBarUtil.SetStatusBarEditColor(activity, Resource.Color.edit_tool_color);
            }
            InitView();
        }

        /// <summary>
        /// On the first resume the permission is requested; every later resume goes through
        /// CheckStoragePermission, which also updates the camera button and the error view.
        /// </summary>
        bool IsPermissionChecked = false;

        public override void OnResume()
        {
            base.OnResume();
            if (!IsPermissionChecked)
            {
                RequestStoragePermission();
                IsPermissionChecked = true;
                return;
            }
            CheckStoragePermission();
        }


        public override void OnDetach()
        {
            base.OnDetach();
            FragmentActivity fragmentActivity = Activity;
            if (fragmentActivity == null)
            {
                return;
            }
            StatusBarUtil.SetStatusBarEditColor(fragmentActivity, Resource.Color.tool_bg_color);
        }

        /// <summary>
        /// Permission set for MAUI Essentials: below Android 13 it needs runtime read and write
        /// external storage, and from Android 13 on it needs only ReadMediaImages.
        /// </summary>
        public class StorageReadAndWrite :Permissions.BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions
            {
                get
                {
                    if(Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
                    {
                        return new List<(string androidPermission, bool isRuntime)>
                        {
                            (Android.Manifest.Permission.ReadExternalStorage, true),
                            (Android.Manifest.Permission.WriteExternalStorage, true)
                        }.ToArray();
                    }
                    return new List<(string androidPermission, bool isRuntime)>
                    {
                        (Android.Manifest.Permission.ReadMediaImages, true)
                    }.ToArray();
                }
            }
        }

        /// <summary>
        /// Android 13 and later and versions below Android 10 use StorageReadAndWrite, while
        /// Android 10 to 12 use the built-in StorageRead. Albums load here only if access is
        /// already granted. After a request the result is not used, so albums from a fresh grant
        /// load in CheckStoragePermission on a later resume.
        /// </summary>
        async void RequestStoragePermission()
        {
           var status = PermissionStatus.Unknown;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                status = await Permissions.CheckStatusAsync<StorageReadAndWrite>();
            }
            else if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                status =await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            }
            else
            {
                status = await Permissions.CheckStatusAsync<StorageReadAndWrite>();
            }
            if (status == PermissionStatus.Granted)
            {
                albumCollection.LoadAlbums();
            }
            else
            {
                if(Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                     var result = await Permissions.RequestAsync<StorageReadAndWrite>();
                     
                }
                else if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    var result = await Permissions.RequestAsync<Permissions.StorageRead>();
                }
                else
                {
                     await Permissions.RequestAsync<StorageReadAndWrite>();
                }
            }
        }

        /// <summary>
        /// Uses the same version split as RequestStoragePermission. A granted status loads albums,
        /// enables the camera button and tints it black. Any other status leaves it disabled with
        /// the normal bottom-icon tint, and the error view is toggled by the same flag.
        /// </summary>
        async void CheckStoragePermission()
        {
           var status = PermissionStatus.Unknown;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                 status = await Permissions.CheckStatusAsync<StorageReadAndWrite>();
            }
            else if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                 status =await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            }
            else
            {
                 status = await Permissions.CheckStatusAsync<StorageReadAndWrite>();
            }
            if(status == PermissionStatus.Granted)
            {
                albumCollection.LoadAlbums();
            }
            bool isAuthorizationed = status == PermissionStatus.Granted;
            cameraBnt.Enabled = isAuthorizationed;
            cameraBnt.ImageTintList = ContextCompat.GetColorStateList(Context, isAuthorizationed ? Resource.Color.black : Resource.Color.bottom_icon_color_normal);
            AppGlobal.IsHide(View.FindViewById(Resource.Id.error_view), isAuthorizationed);
        }

        void InitView() {
            // OnTouch always returns true, so touches that reach the root are consumed there
            // instead of passing on to whatever lies behind this fragment.
            View.SetOnTouchListener(this);
            cameraBnt =View.FindViewById<AppCompatImageButton>(Resource.Id.bnt_camera);
            if(NavigationIconShow)
            {
                var navigationIconBtn = View.FindViewById<AppCompatImageButton>(Resource.Id.navigation_icon);
                navigationIconBtn.Visibility = ViewStates.Visible;
                navigationIconBtn.Click += (sender,e) =>{
                    ClickCloseBtn?.Invoke();
                };
            }
            if(CameraShow)
            {
                cameraBnt.Visibility = ViewStates.Visible;
                // Camera permission is requested on every tap. The capture intent is sent only
                // when some activity can resolve it. ExtraOutput tells the camera app to write the
                // full image into the prepared URI.
                cameraBnt.Click += async (sender,e) =>{
                    var status = await Permissions.RequestAsync<Permissions.Camera>();
                    if(status == PermissionStatus.Granted)
                    {
                        var photoImageIntent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                        if (photoImageIntent.ResolveActivity(Context.PackageManager) != null)
                        {
                          photoImageIntent.PutExtra(MediaStore.ExtraOutput, GetCameraImageUri());
                          Activity.StartActivityForResult(photoImageIntent ,ImageCaptureRequestCode);
                        }
                    }
                    else
                    {
                       // Only a callback value of -1 opens the system details screen for this app.
                       // The NewTask flag starts it as a separate task.
                       DialogUtil.ShowConfirmDialog(Context,string.Empty,I18N.CameraPermissionDeniedMessage,(i)=>{
                            if(i == -1)
                            {
                                var intent = new Intent();
                                intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
                                Android.Net.Uri u = Android.Net.Uri.FromParts("package", Context.PackageName, null);
                                intent.SetData(u);
                                intent.SetFlags(ActivityFlags.NewTask);
                                StartActivity(intent);
                            }
                        },I18N.OKButton,I18N.CancelButton);
                    }
         
                };
            }

            imageContentLayout = View.FindViewById<FrameLayout>(Resource.Id.grid_container);
            imageEmptyContent = View.FindViewById<FrameLayout>(Resource.Id.error_view);

            TextView bucketSpinner = View.FindViewById<TextView>(Resource.Id.button_preview);
            // The adapter starts with no cursor; LoadAlbum later swaps in the album cursor.
            albumsAdapter = new AlbumsAdapter(Context, null, false);
            albumsSpinner = new AlbumsSpinner(Context);
            albumsSpinner.SetOnItemSelectedListener(this);
            // The same TextView shows the selected album name and anchors the popup list.
            albumsSpinner.SetSelectedTextView(bucketSpinner);
            albumsSpinner.SetPopupAnchorView(bucketSpinner);
            albumsSpinner.SetAdapter(albumsAdapter);
            // Registers this fragment as the callback before any LoadAlbums call. The permission
            // methods that load albums run from OnResume, which comes after OnViewCreated.
            albumCollection.OnCreate(RequireActivity(), this);



            TextView settingTextView = View.FindViewById<TextView>(Resource.Id.open_settings);
            // The clickable span covers only the OpenSettings part appended after the message. For
            // example, a 20-character message followed by an 8-character link text gives a span
            // from 20 to 28.
            var content = I18N.ErrorPhotoPermissionText+I18N.OpenSettings;
            SpannableString spannableString = new SpannableString(content);
            var startSpanIndex = I18N.ErrorPhotoPermissionText.Length;
            var endSpanIndex = content.Length;
            spannableString.SetSpan(new Cspan(), startSpanIndex, endSpanIndex, SpanTypes.ExclusiveExclusive);
            settingTextView.SetText(spannableString, TextView.BufferType.Spannable);
            // LinkMovementMethod is what routes taps on the text to the ClickableSpan.
            settingTextView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;  
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The album collection is released before the host's AfterDestroyAction callback runs.
            albumCollection.OnDestroy();
            AfterDestroyAction?.Invoke();
        }

        /// <summary>
        /// Stores the position so a later LoadAlbum restores the same album, then reads the album
        /// from the adapter's cursor row at that position.
        /// </summary>
        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            albumCollection.CurrentSelection = position;
            albumsAdapter.Cursor.MoveToPosition(position);
            Album album = Album.ValueOf(albumsAdapter.Cursor);
            OnAlbumSelected(album);
        }

        /// <summary>
        /// Builds a new ImagesFragment for the album and carries over this view model's
        /// IsCompressImage. It then replaces the content of grid_container under the tag
        /// "ImagePickerFragment". CommitAllowingStateLoss lets the replacement go through even
        /// after the activity state was saved.
        /// </summary>
        void OnAlbumSelected(Album album)
        {
            //每次进来先移除 ImagePickerFragment Fragment
			var currentFragment = ChildFragmentManager.FindFragmentByTag("ImagePickerFragment");
			if (currentFragment!=null)
			ChildFragmentManager.BeginTransaction().Remove(currentFragment);

            var fragment = ImagesFragment.NewInstance(album);
            fragment.ViewModel.IsCompressImage =ViewModel.IsCompressImage;
            ChildFragmentManager.BeginTransaction()
            .Replace(Resource.Id.grid_container, fragment,"ImagePickerFragment")
            .CommitAllowingStateLoss();
        }

        /// <summary>
        /// The adapter gets the cursor at once. Moving the cursor, syncing the spinner and opening
        /// the album are queued on the main thread and not awaited. CurrentSelection starts from
        /// the stored value, so a reload reopens the album chosen last.
        /// </summary>
        public void LoadAlbum(ICursor cursor)
        {
            albumsAdapter.SwapCursor(cursor);
            MainThread.InvokeOnMainThreadAsync(()=>{
                cursor.MoveToPosition(albumCollection.CurrentSelection);
                albumsSpinner.SetSelection(Context, albumCollection.CurrentSelection);
                Album album = Album.ValueOf(cursor);
                OnAlbumSelected(album);
            });
           
        }

        /// <summary>
        /// Detaches the album cursor from the spinner adapter when the collection resets.
        /// </summary>
        public void ResetAlbum()
        {
            albumsAdapter.SwapCursor(null);
        }

        public void OnNothingSelected(AdapterView parent)
        {

        }

        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }


        /// <summary>
        /// The file name is the current local time in year-month-day underscore hour-minute-second
        /// form with the invariant culture, plus ".jpg". From Android 10 on, a MediaStore image row
        /// is inserted under DCIM/Camera/ and its content URI is returned. Below that, a file in
        /// the public Pictures directory is shared through FileProvider, whose authority is the
        /// package name plus ".fileprovider" and must match a provider declared by the app.
        /// </summary>
        Android.Net.Uri GetCameraImageUri()
        {
            var fileName = $"{DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture)}.jpg";
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                var contentValues = new ContentValues();
                contentValues.Put(MediaStore.IMediaColumns.DisplayName, fileName);
                contentValues.Put(MediaStore.IMediaColumns.RelativePath, "DCIM/Camera/");
                contentValues.Put(MediaStore.IMediaColumns.MimeType, "image/JPEG");
                PhotoUri = Platform.AppContext.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues); 
            }
            else
            {
                var file = new Java.IO.File(System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath,fileName));
                PhotoPath = file.AbsolutePath;
                PhotoUri = FileProvider.GetUriForFile(Context,AppInfo.PackageName + ".fileprovider",file);
            }
           return PhotoUri;
        }

        /// <summary>
        /// Clickable span for the settings link; it opens the system details screen for this app
        /// using the context of the tapped view.
        /// </summary>
        internal class Cspan : ClickableSpan
        {
            public override void OnClick(View widget)
            {
                var intent = new Intent();
                intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
                Android.Net.Uri uri = Android.Net.Uri.FromParts("package", widget.Context.PackageName, null);
                intent.SetData(uri);
                widget.Context.StartActivity(intent);
            }
        }

        /// <summary>
        /// Picking modes for PickModel; among the code here only Normal is checked, in
        /// ImagesFragment.
        /// </summary>
        public enum ImagePickMode
        {
            Normal,
            EmbroideryDraw,
            ImageTrace,
            PrintImport
        }

    }
}
