/*
 * Triggers for a local-detector state machine: Start, then a yes or no answer with Ayalon and Dan
 * variants.
 */
namespace Privito.Discovering;

public enum LocalDetectorFsmTrigger
{
    Start,
    Yes,
    YesAyalon,
    YesDan,
    No,
}
