/*
 * Six working modes numbered 0 to 5. The second group only aliases them, each matching the mode in
 * the same position.
 */
namespace Privito.Discovering.Hif;

public enum DscWorkingMode : int
{
    Disabled,
    ExtenderCrEnabled,
    Matrix,
    MatrixWithControl,
    Force,
    Customer,

    // The names ValUE shows them under.
    Inactive = Disabled,
    ExtenderOnly = ExtenderCrEnabled,
    SwitchOnly = Matrix,
    MixMode = MatrixWithControl,
    FixedCompressionFactor = Force,
    ControlledCompressionFactor = Customer,
}
