namespace Privito.Communication.APhy;

/// <summary>
/// Int-sized; NONE is zero.
/// </summary>
public enum msio_matrix_type
{
    MSIO_MATRIX_TYPE_NONE_E = 0,    /** None value */
    MSIO_MATRIX_TYPE_PWM_E,         /** PWM - MSIO in OUTPUT */
    MSIO_MATRIX_TYPE_GPIO_E,        /** GPIO - MSIO in OUTPUT or INPUT */
    msio_matrix_type_d2m,           /** D2M matrix */
    msio_matrix_type_bist           /** BIST matrix */
}
