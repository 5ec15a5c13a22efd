/*
 * Which UPT is in use: none, active or backup, numbered 0 to 2.
 */
namespace Privito.Discovering.Hif;

public enum UptInUse : int
{
    None,
    Active,
    Backup
}
