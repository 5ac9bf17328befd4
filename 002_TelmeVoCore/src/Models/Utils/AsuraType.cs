/*
 * Tags objects and layers with an int-backed kind: the low byte holds the base kind, bits 16 and
 * up hold a cut-only index, and bit 24 and bit 25 mark removed objects and empty text. Implicit
 * int conversions let callers combine these values with bitwise operators. Parse turns layer-name
 * strings into kinds, and ToLayerName turns kinds back into names.
 */
using System;
using System.Globalization;

namespace TelmeVo.Core.Models.Utils;

public struct AsuraType
{
    /// <summary>
    /// Every check masks the low byte or shifts out the high bits, so the flag bits and the index
    /// can sit beside a base kind.
    /// </summary>
    readonly int Value;
    public static AsuraType Normal = 0;
    public static AsuraType NotEdit = 1;
    public static AsuraType CutOnly = 2;
    public static AsuraType FinishedLine = 3;
    public static AsuraType Cut = 4;
    public static AsuraType DirectCut = 5;
    public static AsuraType Effectonly = 6;
    public static AsuraType Base = 7;
    public static AsuraType PrintObj = 8;
    public static AsuraType PrintSeamObj = 9; 
    public static AsuraType PrintBackgroundObj = 10;
    public static AsuraType PrintSumblimationBackgroundObj = 11;
    public static AsuraType PrintObjImage = 12;
    public static AsuraType PrintObjIcon = 13;
    public static AsuraType PrintObjText = 14;
    public static AsuraType Drawing = 15;
    /// <summary>
    /// These flags sit above the low byte, so they combine with a base kind without changing the
    /// kind checks.
    /// </summary>
    public static AsuraType RemovedObject = 0x1000000;
    public static AsuraType EmptyText = 0x2000000;
    const string cutonlybase = "cutonlybase";
    const string noteditbase = "noteditbase";
    const string finishedline = "finishedline";
    const string cut = "cut";
    const string directcut = "directcut";
    const string effectonlybase = "effectonlybase";
    const string baselayer = "base";

    public AsuraType(int val)
    {
        this.Value = val;
    }

    /// <summary>
    /// Together with the int conversion below, this allows expressions such as CutOnly | (num
    /// &lt;&lt; 16) to produce an AsuraType.
    /// </summary>
    public static implicit operator AsuraType(int val)
    {
        return new AsuraType(val);
    }

    public static implicit operator int(AsuraType val)
    {
        return val.Value;
    }

    public static bool operator ==(int value, AsuraType type)
    {
        return value == type.Value;
    }

    public static bool operator !=(int value, AsuraType type)
    {
        return value != type.Value;
    }

    public override bool Equals(object obj)
    {
        if (obj is AsuraType)
        {
            var type = (AsuraType)obj;
            return this.Value == type.Value;
        }

        // A boxed int also compares by value, so FinishedLine.Equals(3) is true.
        return this.Value.Equals(obj);
    }

    public override int GetHashCode()
    {
        return this.Value.GetHashCode();
    }

    public static AsuraType Parse(string str)
    {
        // Lowercasing makes the match case-insensitive; a null string throws
        // NullReferenceException.
        str = str.ToLowerInvariant();
        if (str.StartsWith(cutonlybase))
        {
            // e.g. "CutOnlyBase3" becomes "cutonlybase3", the digit 3 parses, and the result is 2
            // | (3 << 16) = 196610. Without a number, plain CutOnly is returned.
            if (!Int32.TryParse(str.Replace(cutonlybase, ""), NumberStyles.Number, CultureInfo.InvariantCulture, out int num))
            {
                return AsuraType.CutOnly;
            }
            return AsuraType.CutOnly | (num << 16);
        }

        // Only exact names match here; unknown or empty strings become Normal.
        switch (str)
        {
            case noteditbase:
                return AsuraType.NotEdit;
            case finishedline:
                return AsuraType.FinishedLine;
            case cut:
                return AsuraType.Cut;
            case directcut:
                return AsuraType.DirectCut;
            case effectonlybase:
                return AsuraType.Effectonly;
            case baselayer:
                return AsuraType.Base;
            default:
                return AsuraType.Normal;
        }
    }

    /// <summary>
    /// Cutonlyか
    /// </summary>
    public bool IsCutOnly()
    {
        // Only the low byte is compared, so 196610 (0x30002) still counts as cut-only.
        return ((int)this & 0xff) == AsuraType.CutOnly;
    }
    /// <summary>
    /// Cutonly　static版
    /// </summary>
    public static bool IsCutOnly(AsuraType type)
    {
        return type.IsCutOnly();
    }

    public bool IsRemoved()
    {
        var value = (int)this;
        // Any bit from 24 upward counts, so EmptyText (bit 25) also reads as removed.
        return ((value >> 24)) != 0;
    }


    public static bool IsRemoved(AsuraType type)
    {
        return type.IsRemoved();
    }

    public static bool IsPrintBackgroundObj(AsuraType type)
    {
        // Both ordinary and sublimation background kinds count.
        return (type.Value & 0xff) == PrintBackgroundObj || (type.Value & 0xff) == PrintSumblimationBackgroundObj;
    }

    public static bool IsPrintSeamObj(AsuraType type)
    {
        return (type.Value & 0xff) == PrintSeamObj;
    }

    public static bool IsPrintObj(AsuraType type)
    {
        // Plain print objects and their icon, image and text variants all count.
        return (type.Value & 0xff) == PrintObj || (type.Value & 0xff) == PrintObjIcon || (type.Value & 0xff) == PrintObjImage || (type.Value & 0xff) == PrintObjText;
    }

    public static bool IsSumblimationPrintBackgroundObj(AsuraType type)
    {
        return (type.Value & 0xff) == PrintSumblimationBackgroundObj;
    }

    public static bool IsPrintObjIcon(AsuraType type)
    {
        return (type.Value & 0xff) == PrintObjIcon;
    }

    public static bool IsPrintObjImage(AsuraType type)
    {
        return (type.Value & 0xff) == PrintObjImage;
    }

    public static bool IsPrintObjText(AsuraType type)
    {
        return (type.Value & 0xff) == PrintObjText;
    }

    /// <summary>
    /// レイヤー用の文字列変換
    /// </summary>
    public string ToLayerName()
    {
        // Reverses Parse: 196610 gives "cutonlybase" + 3. Other kinds match on the whole value, so
        // a kind with a flag set, as well as Normal and the print kinds, gives "".
        var value = (int)this;

        if (IsCutOnly())
        {
            return cutonlybase + (value >> 16);
        }
        switch (value)
        {
            case 1:
                return noteditbase;
            case 3:
                return finishedline;
            case 4:
                return cut;
            case 5:
                return directcut;
            case 6:
                return effectonlybase;
            case 7:
                return baselayer;
            default:
                return "";
        }
    }
}
