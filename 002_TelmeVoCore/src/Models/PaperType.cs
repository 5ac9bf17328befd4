/*
 * Named paper sizes and their variants, plus a Custom entry.
 */
namespace TelmeVo.Core.Models;

/// <summary>
/// Paper Type
/// </summary>
public enum PaperType
{
    A4,
    A4L,
    A3,
    Letter,
    LetterL,
    Ledger,
    LedgerP,
    Legal,
    LegalP,
    Inch12P,
    Inch24P,
    Custom
}
