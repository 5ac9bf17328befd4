/*
 * Runs one AndroidX cursor loader for album data and passes the resulting cursor to an
 * IAlbumCallback. OnCreate must run before LoadAlbums or OnDestroy, because it sets the callback,
 * the loader manager and the loader id. The activity is held only through a weak reference, and
 * the loader callbacks return early once it has been collected.
 */
using Java.Lang;
using Android.Database;
using Android.Runtime;
using AndroidX.Loader.App;
using AndroidX.Loader.Content;
using AndroidX.Fragment.App;
using Java.Lang.Ref;
using Android.Content;
using Loader = AndroidX.Loader.Content.Loader;
using LoaderManager = AndroidX.Loader.App.LoaderManager;
using WeakReference = Java.Lang.Ref.WeakReference;

namespace TelmeVo.android.Views.ImagePicker
{
	public class AlbumCollection : Java.Lang.Object, LoaderManager.ILoaderCallbacks
	{
		WeakReference content;
		LoaderManager loaderManager;
		bool isLoadFinished = false;

		private int loaderRandomId = 0x0001;
		public int CurrentSelection { get; set; }

		IAlbumCallback callback;

		public void OnCreate(FragmentActivity activity, IAlbumCallback callback)
		{
			this.callback = callback;
			content = new WeakReference(activity);
			loaderManager = LoaderManager.GetInstance(activity);
			// Millisecond is always 0 to 999, so the id that LoadAlbums and OnDestroy use replaces
			// the 0x0001 default with the current millisecond; for example, 12:00:00.347 gives
			// 347.
			loaderRandomId = DateTime.Now.Millisecond;
		}

		public void LoadAlbums()
		{
			// Asking for an existing loader first means repeated calls never start a second one
			// under the same id.
			if (loaderManager.GetLoader(loaderRandomId) == null)
				loaderManager.InitLoader(loaderRandomId, null, this);
		}

		public void OnDestroy()
		{
			if (loaderManager != null)
				loaderManager.DestroyLoader(loaderRandomId);
			callback = null;
		}

		Loader LoaderManager.ILoaderCallbacks.OnCreateLoader(int p0, Android.OS.Bundle p1)
		{
			if (content.Get() is not Context context)
				return null;
			// The flag is cleared for each new loader so that its first result can reach the
			// callback.
			isLoadFinished = false;
			return AlbumLoader.CreateCusorLoader(context);
		}

		public void OnLoadFinished(Loader p0, Java.Lang.Object p1)
		{
			if (content.Get() == null || p1 == null) return;
			// Only the first result after OnCreateLoader is forwarded; later deliveries from the
			// same loader are dropped until a new loader is created.
			if (!isLoadFinished)
			{
				isLoadFinished = true;
				callback.LoadAlbum(p1.JavaCast<ICursor>());
			}
		}

		public void OnLoaderReset(Loader p0)
		{
			if (content.Get() == null) return;
			callback.ResetAlbum();
		}

		public interface IAlbumCallback
		{
			void LoadAlbum(ICursor cursor);
			void ResetAlbum();
		}
	}
}
