using Android.OS;

namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// The CREATOR of a parcelable type: rebuilds an instance from a parcel with the given function.
/// </summary>
public class ParcelableCreator<T> : Java.Lang.Object, IParcelableCreator where T : Java.Lang.Object
{
    private readonly Func<Parcel, T> create;

    public ParcelableCreator(Func<Parcel, T> create)
    {
        this.create = create;
    }

    public Java.Lang.Object? CreateFromParcel(Parcel? source) => create(source!);

    public Java.Lang.Object[]? NewArray(int size) => new T[size];
}
