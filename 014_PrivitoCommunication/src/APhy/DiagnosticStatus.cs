/*
 * Int status codes with explicit values 0 to 8, so inserting a member renumbers nothing; 0 is the
 * one success code.
 */
namespace Privito.Communication.APhy;

public enum DiagnosticStatus
{
    DIAG_STATUS_OK = 0,
    DIAG_STATUS_INVALID_INPUT = 1,
    DIAG_STATUS_FAILED_PARSING_RECORD = 2,
    DIAG_STATUS_FAILED_ALLOCATE_MEMORY = 3,
    DIAG_STATUS_WRONG_RECORDS_SIZE = 4,
    DIAG_STATUS_ALIGNMENT_FAILED = 5,
    DIAG_STATUS_FAILED_CALC_COEFS = 6,
    DIAG_STATUS_NOT_FOUND_FIRST_INDEX = 7,
    DIAG_STATUS_WRONG_SIZE_FOR_CALCULATIONS = 8,
}
