/*
 * Byte constants 0 to 4 naming the list and range read/write modes.
 */
namespace Privito.Discovering.Hif;

static class Mode
{
    public const byte RESERVER = 0;
    public const byte READ_LIST = 1;
    public const byte READ_RANGE = 2;
    public const byte WRITE_LIST = 3;
    public const byte WRITE_RANGE = 4;
}
