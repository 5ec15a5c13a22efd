namespace Privito.Discovering.Hif;

/// <summary>
/// The numeric values must match what the chip uses.
/// </summary>
public enum DscWorkingMode : int
{
    Disabled,
    ExtenderCrEnabled,
    Matrix,
    MatrixWithControl,
    Force,
    Customer,
}
